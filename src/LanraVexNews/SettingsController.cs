using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Data;
using System.Data.SqlClient;
using System.Xml;

namespace EvriRen.Modules.LanraVexNews
{
    /// <summary>
    /// Moves widget settings between settings objects, exported XML and the widget tables.
    /// </summary>
    public class SettingsController
    {
        /// <summary>
        /// Sets each public settable property of the object from the child element of its name: bits as 1/0,
        /// numbers, strings and enums (names or numbers). A missing element leaves the property as it is.
        /// </summary>
        public static object FillObjectFromXML(object settings, XmlNode node)
        {
            foreach (PropertyInfo property in settings.GetType().GetProperties())
            {
                XmlNode element = node.SelectSingleNode(property.Name);
                if (element == null || !property.CanWrite)
                    continue;
                Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                string text = element.InnerText;
                object value;
                if (type == typeof(bool))
                    value = text == "1" || text.Equals(bool.TrueString, StringComparison.OrdinalIgnoreCase);
                else if (type.IsEnum)
                    value = Enum.Parse(type, text);
                else
                    value = Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
                property.SetValue(settings, value);
            }
            return settings;
        }

        /// <summary>
        /// Inserts the exported category filter rows for the module: the node and the other rows exported beside
        /// it under the same name.
        /// </summary>
        public static void FillCategoryFilter(int moduleId, XmlNode node)
        {
            FillFilter("LanraVexNews_Widget_CategoryFilter", "CategoryID", moduleId, node);
        }

        public static void FillAuthorFilter(int moduleId, XmlNode node)
        {
            FillFilter("LanraVexNews_Widget_AuthorFilter", "UserID", moduleId, node);
        }

        public static void FillGroupFilter(int moduleId, XmlNode node)
        {
            FillFilter("LanraVexNews_Widget_GroupFilter", "GroupID", moduleId, node);
        }

        private static void FillFilter(string table, string column, int moduleId, XmlNode node)
        {
            using (SqlConnection connection = EDNNewsConnectionManager.GetDBConnection())
            {
                foreach (XmlNode row in node.ParentNode.SelectNodes(node.Name))
                {
                    using (SqlCommand command = new SqlCommand("INSERT INTO [" + EDNNewsConnectionManager.GetOwnerAndQualifier() + table + "] ([ModuleID], [" + column + "]) VALUES (@ModuleID, @" + column + ")", connection))
                    {
                        command.Parameters.Add("@ModuleID", SqlDbType.Int).Value = moduleId;
                        command.Parameters.Add("@" + column, SqlDbType.Int).Value = int.Parse(row.SelectSingleNode(column).InnerText, CultureInfo.InvariantCulture);
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Writes the object's public settable properties to the columns of the same names in its module's row
        /// of the table, inserting the row or updating it.
        /// </summary>
        public static void SaveObjectToTable(string table, object settings)
        {
            PropertyInfo[] properties = settings.GetType().GetProperties().Where(p => p.CanWrite).ToArray();
            string key = properties.First(p => p.Name.Equals("ModuleID", StringComparison.OrdinalIgnoreCase)).Name;
            string sql = "MERGE [" + EDNNewsConnectionManager.GetOwnerAndQualifier() + table + "] AS TARGET" +
                         " USING (SELECT @" + key + " AS " + key + ") AS SOURCE" +
                         " ON (TARGET.[" + key + "] = SOURCE.[" + key + "])" +
                         " WHEN MATCHED THEN UPDATE SET " + string.Join(", ", properties.Where(p => p.Name != key).Select(p => "[" + p.Name + "] = @" + p.Name)) +
                         " WHEN NOT MATCHED THEN INSERT (" + string.Join(", ", properties.Select(p => "[" + p.Name + "]")) + ")" +
                         " VALUES (" + string.Join(", ", properties.Select(p => "@" + p.Name)) + ");";
            using (SqlConnection connection = EDNNewsConnectionManager.GetDBConnection())
            using (SqlCommand command = new SqlCommand(sql, connection))
            {
                foreach (PropertyInfo property in properties)
                    command.Parameters.AddWithValue("@" + property.Name, property.GetValue(settings) ?? DBNull.Value);
                command.ExecuteNonQuery();
            }
        }
    }
}
