// Stand-in for SQL Server: runs T-SQL on SQLite (Mono.Data.Sqlite), rewriting only the T-SQL forms that the
// project's SQL uses: dbo., SELECT TOP n, MERGE, DELETE alias FROM, FOR XML RAW (TYPE, ELEMENTS), EXEC, CREATE PROCEDURE, DATEADD.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServer
{
    public enum ColumnType { Int, TinyInt, BigInt, Bit, NVarChar }

    public class ResultSet
    {
        public string[] Names;
        public ColumnType[] Types;
        public List<object[]> Rows = new List<object[]>();
    }

    /// <summary>What one statement answers: its rows, or only the count of the rows it changed.</summary>
    public class Result
    {
        public ResultSet Rows;
        public long Count;
    }

    /// <summary>An error SQL Server would answer with.</summary>
    public class SqlError : Exception
    {
        public SqlError(string message) : base(message) { }
    }

    public class SqlEngine
    {
        private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Singleline;
        private static readonly Regex MergePattern = new Regex(@"^\s*MERGE\s+(INTO\s+)?(?<table>\S+)\s+AS\s+(?<target>\w+)\s+USING\s*\(\s*SELECT\s+(?<source>.+?)\)\s*AS\s+(?<alias>\w+)\s+ON\s*\((?<on>.+?)\)\s*WHEN\s+MATCHED\s+THEN\s+UPDATE\s+SET\s+(?<set>.+?)\s+WHEN\s+NOT\s+MATCHED\s+THEN\s+INSERT\s*\((?<columns>.+?)\)\s*VALUES\s*\((?<values>.+)\)\s*$", Options);
        private readonly SqliteConnection connection;

        private class Procedure
        {
            public string Name;
            public string Body;
            public List<KeyValuePair<string, string>> Parameters = new List<KeyValuePair<string, string>>(); // name, default (null: none)
        }

        public SqlEngine(string databaseFile)
        {
            SqliteFunction.RegisterFunction(typeof(DateAdd));
            connection = new SqliteConnection("Data Source=" + (databaseFile ?? ":memory:"));
            connection.Open();
            // SQL Server keeps procedures in its system catalog; here each definition is a row of
            // this ordinary table, kept in the SQLite file when one is given.
            using (var command = new SqliteCommand("CREATE TABLE IF NOT EXISTS sys_procedures (name TEXT PRIMARY KEY COLLATE NOCASE, definition TEXT NOT NULL)", connection))
                command.ExecuteNonQuery();
        }

        /// <summary>Runs a batch, or sp_executesql's statement with its parameters, adding what each statement answers.</summary>
        public void ExecuteBatch(string sql, Dictionary<string, object> parameters, List<Result> results)
        {
            // All clients share this one SQLite connection, and the lock runs their statements one
            // at a time, with no session of their own, unlike SQL Server's concurrent sessions.
            lock (connection)
                foreach (string statement in Split(sql))
                    ExecuteStatement(statement, parameters, results);
        }

        /// <summary>Calls a procedure with named parameters; those left out take the procedure's defaults.</summary>
        public void ExecuteProcedure(string name, Dictionary<string, object> parameters, List<Result> results)
        {
            lock (connection)
                CallProcedure(name, parameters, null, results);
        }

        private void ExecuteStatement(string sql, Dictionary<string, object> scope, List<Result> results)
        {
            sql = Regex.Replace(sql, @"(\[dbo\]|\bdbo)\.", "", RegexOptions.IgnoreCase);
            Match match = Regex.Match(Mask(sql), @"^\s*CREATE\s+PROC(EDURE)?\s", Options);
            if (match.Success)
            {
                Procedure procedure = ParseProcedure(sql);
                using (var command = new SqliteCommand("INSERT INTO sys_procedures (name, definition) VALUES (@name, @definition)", connection))
                {
                    command.Parameters.Add(new SqliteParameter("@name", procedure.Name));
                    command.Parameters.Add(new SqliteParameter("@definition", sql));
                    command.ExecuteNonQuery();
                }
                results.Add(new Result());
                return;
            }
            match = Regex.Match(Mask(sql), @"^\s*EXEC(UTE)?\s+(?<name>[^\s,]+)(?<arguments>.*)$", Options);
            if (match.Success)
            {
                // EXEC in a batch takes only positional arguments, each a parameter or a literal;
                // SQL Server also accepts @name = value arguments and OUTPUT.
                List<object> arguments = SplitList(sql.Substring(match.Groups["arguments"].Index)).Select(argument => Value(argument, scope)).ToList();
                CallProcedure(match.Groups["name"].Value, null, arguments, results);
                return;
            }
            sql = RewriteMerge(sql);
            string xmlRow = null;
            bool xmlElements = false;
            match = Regex.Match(Mask(sql), @"\s+FOR\s+XML\s+RAW\s*\(\s*'(?<row>[^']*)'\s*\)(\s*,\s*(?<option>\w+))*\s*$", Options);
            if (match.Success)
            {
                foreach (Capture option in match.Groups["option"].Captures)
                {
                    if (option.Value.Equals("ELEMENTS", StringComparison.OrdinalIgnoreCase))
                        xmlElements = true;
                    else if (!option.Value.Equals("TYPE", StringComparison.OrdinalIgnoreCase))
                        throw new SqlError("Incorrect syntax near '" + option.Value + "'.");
                }
                xmlRow = sql.Substring(match.Groups["row"].Index, match.Groups["row"].Length);
                sql = sql.Substring(0, match.Index);
            }
            match = Regex.Match(Mask(sql), @"^\s*SELECT\s+TOP\s*\(?\s*(?<count>\d+)\s*\)?\s", Options);
            if (match.Success)
                sql = "SELECT " + sql.Substring(match.Length) + " LIMIT " + match.Groups["count"].Value;
            sql = Regex.Replace(sql, @"^\s*DELETE\s+(\w+)\s+FROM\s+(\S+)\s+\1\b", "DELETE FROM $2 AS $1", Options);
            // Only the day part works here (see DateAdd), and the result is text, whereas SQL
            // Server's DATEADD takes every datepart and keeps the date's type.
            sql = Regex.Replace(sql, @"\bDATEADD\s*\(\s*(\w+)\s*,", "DATEADD('$1',", RegexOptions.IgnoreCase);
            Run(sql, scope, results, xmlRow, xmlElements);
        }

        /// <summary>MERGE ... WHEN MATCHED THEN UPDATE ... WHEN NOT MATCHED THEN INSERT ... as an UPDATE and an INSERT.</summary>
        private static string RewriteMerge(string sql)
        {
            Match match = MergePattern.Match(Mask(sql));
            if (!match.Success)
                return sql;
            Func<string, string> part = group => sql.Substring(match.Groups[group].Index, match.Groups[group].Length);
            string table = part("table");
            Func<string, string> resolve = text =>
            {
                text = Regex.Replace(text, @"\b" + match.Groups["target"].Value + @"\.", table + ".", RegexOptions.IgnoreCase);
                foreach (string column in SplitList(part("source")))
                {
                    Match source = Regex.Match(column, @"^(?<expression>.+?)\s+AS\s+\[?(?<name>\w+)\]?$", Options);
                    text = Regex.Replace(text, @"\b" + match.Groups["alias"].Value + @"\.\[?" + source.Groups["name"].Value + @"\]?", source.Groups["expression"].Value.Replace("$", "$$"), RegexOptions.IgnoreCase);
                }
                return text;
            };
            string on = resolve(part("on"));
            return "UPDATE " + table + " SET " + resolve(part("set")) + " WHERE " + on + ";" +
                   " INSERT INTO " + table + " (" + part("columns") + ") SELECT " + resolve(part("values")) +
                   " WHERE NOT EXISTS (SELECT 1 FROM " + table + " WHERE " + on + ")";
        }

        private void Run(string sql, Dictionary<string, object> scope, List<Result> results, string xmlRow, bool xmlElements)
        {
            using (var command = new SqliteCommand(sql, connection))
            {
                foreach (string name in Regex.Matches(Mask(sql), @"@\w+").Cast<Match>().Select(m => m.Value).Distinct())
                    command.Parameters.Add(new SqliteParameter(name, Value(name, scope) ?? DBNull.Value));
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    if (reader.FieldCount == 0)
                    {
                        reader.Close();
                        results.Add(new Result { Count = reader.RecordsAffected });
                        return;
                    }
                    var set = new ResultSet { Names = new string[reader.FieldCount], Types = new ColumnType[reader.FieldCount] };
                    while (reader.Read())
                    {
                        var row = new object[reader.FieldCount];
                        for (int i = 0; i < row.Length; i++)
                            row[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                        set.Rows.Add(row);
                    }
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        set.Names[i] = reader.GetName(i);
                        Type declared = reader.GetDataTypeName(i) == "" ? null : reader.GetFieldType(i);
                        set.Types[i] = TypeOf(declared, set.Rows.Select(row => row[i]).Where(value => value != null).ToList());
                    }
                    results.Add(new Result { Rows = xmlRow == null ? set : ToXml(set, xmlRow, xmlElements) });
                }
            }
        }

        /// <summary>A declared column keeps its type; an expression takes the type of its values (INT where they fit).</summary>
        private static ColumnType TypeOf(Type declared, List<object> values)
        {
            // SQLite keeps no type for an expression, so one is guessed from the first non-NULL
            // value, and a column with none becomes NVarChar. Dates and decimals also come back as
            // NVarChar, where SQL Server sends datetime or decimal.
            Type type = declared ?? (values.Count > 0 ? values[0].GetType() : typeof(string));
            if (type == typeof(byte))
                return ColumnType.TinyInt;
            if (type == typeof(bool))
                return ColumnType.Bit;
            if (type == typeof(short) || type == typeof(int))
                return ColumnType.Int;
            if (type == typeof(long))
                return declared == null && values.All(value => Convert.ToInt64(value) >= int.MinValue && Convert.ToInt64(value) <= int.MaxValue) ? ColumnType.Int : ColumnType.BigInt;
            return ColumnType.NVarChar;
        }

        /// <summary>
        /// FOR XML RAW('row'): one element a row, each non-NULL column an attribute of it (with ELEMENTS, a child
        /// element), as one xml value.
        /// </summary>
        private static ResultSet ToXml(ResultSet set, string rowName, bool elements)
        {
            var xml = new StringBuilder();
            foreach (object[] row in set.Rows)
            {
                var attributes = new StringBuilder();
                var children = new StringBuilder();
                for (int i = 0; i < row.Length; i++)
                {
                    if (row[i] == null)
                        continue;
                    string value = SecurityElement.Escape(Text(row[i]));
                    if (elements)
                        children.Append("<" + set.Names[i] + ">" + value + "</" + set.Names[i] + ">");
                    else
                        attributes.Append(" " + set.Names[i] + "=\"" + value + "\"");
                }
                xml.Append("<" + rowName + attributes + ">" + children + "</" + rowName + ">");
            }
            // With TYPE, SQL Server answers with an xml column; here the answer is always
            // nvarchar.
            var result = new ResultSet { Names = new[] { "XML_F52E2B61-18A1-11d1-B105-00805F49916B" }, Types = new[] { ColumnType.NVarChar } };
            if (xml.Length > 0)
                result.Rows.Add(new object[] { xml.ToString() });
            return result;
        }

        public static string Text(object value)
        {
            if (value is bool)
                return (bool)value ? "1" : "0";
            if (value is DateTime)
                return ((DateTime)value).ToString("s", CultureInfo.InvariantCulture);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private void CallProcedure(string name, Dictionary<string, object> named, List<object> positional, List<Result> results)
        {
            string definition;
            using (var command = new SqliteCommand("SELECT definition FROM sys_procedures WHERE name = @name", connection))
            {
                command.Parameters.Add(new SqliteParameter("@name", Name(name)));
                definition = command.ExecuteScalar() as string;
            }
            if (definition == null)
                throw new SqlError("Could not find stored procedure '" + name + "'.");
            Procedure procedure = ParseProcedure(definition);
            if (positional != null && positional.Count > procedure.Parameters.Count)
                throw new SqlError("Procedure or function " + procedure.Name + " has too many arguments specified.");
            foreach (string key in (named ?? new Dictionary<string, object>()).Keys)
                if (!procedure.Parameters.Any(parameter => parameter.Key.Equals(key, StringComparison.OrdinalIgnoreCase)))
                    throw new SqlError(key + " is not a parameter for procedure " + procedure.Name + ".");
            var scope = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < procedure.Parameters.Count; i++)
            {
                string parameter = procedure.Parameters[i].Key;
                object value;
                if (positional != null && i < positional.Count)
                    value = positional[i];
                else if (named == null || !named.TryGetValue(parameter, out value))
                {
                    if (procedure.Parameters[i].Value == null)
                        throw new SqlError("Procedure or function '" + procedure.Name + "' expects parameter '" + parameter + "', which was not supplied.");
                    value = Value(procedure.Parameters[i].Value, null);
                }
                scope[parameter] = value;
            }
            foreach (string statement in Split(procedure.Body))
                ExecuteStatement(statement, scope, results);
        }

        /// <summary>CREATE PROCEDURE name @p type [= default], ... AS body.</summary>
        private static Procedure ParseProcedure(string sql)
        {
            Match match = Regex.Match(Mask(sql), @"^\s*CREATE\s+PROC(EDURE)?\s+(?<name>\S+)(?<parameters>.*?)\bAS\b(?<body>.*)$", Options);
            if (!match.Success)
                throw new SqlError("Incorrect syntax near 'CREATE PROCEDURE'.");
            var procedure = new Procedure { Name = Name(match.Groups["name"].Value), Body = sql.Substring(match.Groups["body"].Index) };
            foreach (string parameter in SplitList(sql.Substring(match.Groups["parameters"].Index, match.Groups["parameters"].Length)))
            {
                Match declaration = Regex.Match(parameter, @"^(?<name>@\w+)\s+[^=]+?(\s*=\s*(?<default>.+))?$", Options);
                if (!declaration.Success)
                    throw new SqlError("Incorrect syntax near '" + parameter + "'.");
                // The declared type is dropped, so a value keeps the type it arrived with; SQL
                // Server converts each argument to the parameter's declared type.
                procedure.Parameters.Add(new KeyValuePair<string, string>(declaration.Groups["name"].Value, declaration.Groups["default"].Success ? declaration.Groups["default"].Value : null));
            }
            return procedure;
        }

        private static string Name(string name)
        {
            return Regex.Replace(name, @"^(\[dbo\]|dbo)\.|[\[\]]", "", RegexOptions.IgnoreCase);
        }

        /// <summary>A parameter's value from the scope, or a literal's (NULL, a number, a string).</summary>
        private static object Value(string expression, Dictionary<string, object> scope)
        {
            expression = expression.Trim();
            object value;
            if (expression.StartsWith("@"))
            {
                if (scope == null || !scope.TryGetValue(expression, out value))
                    throw new SqlError("Must declare the scalar variable \"" + expression + "\".");
                return value;
            }
            if (expression.Equals("NULL", StringComparison.OrdinalIgnoreCase))
                return null;
            // Only NULL, integers and plain quoted strings are read; N'...' literals, decimals and
            // expressions, which SQL Server accepts, end in an error.
            if (expression.Length > 1 && expression.StartsWith("'") && expression.EndsWith("'"))
                return expression.Substring(1, expression.Length - 2).Replace("''", "'");
            long number;
            if (long.TryParse(expression, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
                return number;
            throw new SqlError("Incorrect syntax near '" + expression + "'.");
        }

        /// <summary>The text with the inside of each string literal masked, so that patterns match only the SQL.</summary>
        private static string Mask(string sql)
        {
            return Regex.Replace(sql, "'(?:[^']|'')*'", m => "'" + new string('_', m.Length - 2) + "'");
        }

        /// <summary>A batch's statements, comments dropped: split on ';', but a CREATE PROCEDURE takes the whole batch.</summary>
        private static List<string> Split(string sql)
        {
            var text = new StringBuilder();
            char quote = '\0';
            for (int i = 0; i < sql.Length; i++)
            {
                char c = sql[i];
                if (quote == '\0' && c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
                {
                    int end = sql.IndexOf('\n', i);
                    i = end < 0 ? sql.Length : end;
                    c = '\n';
                }
                else if (quote == '\0' && c == '/' && i + 1 < sql.Length && sql[i + 1] == '*')
                {
                    int end = sql.IndexOf("*/", i + 2);
                    i = end < 0 ? sql.Length : end + 1;
                    c = ' ';
                }
                else if (quote != '\0')
                {
                    if (c == quote)
                        quote = '\0';
                }
                else if (c == '\'')
                    quote = '\'';
                else if (c == '[')
                    quote = ']';
                text.Append(c);
            }
            sql = text.ToString();
            if (Regex.IsMatch(sql, @"^\s*CREATE\s+PROC", Options))
                return new List<string> { sql };
            return SplitOn(sql, ';');
        }

        /// <summary>A list's items, split on the commas outside parentheses and strings.</summary>
        private static List<string> SplitList(string text)
        {
            return SplitOn(text, ',');
        }

        private static List<string> SplitOn(string text, char separator)
        {
            string masked = Mask(text);
            var items = new List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i <= text.Length; i++)
            {
                char c = i < text.Length ? masked[i] : separator;
                if (c == '(')
                    depth++;
                else if (c == ')')
                    depth--;
                else if (c == separator && depth <= 0)
                {
                    items.Add(text.Substring(start, i - start).Trim());
                    start = i + 1;
                }
            }
            return items.Where(item => item.Length > 0).ToList();
        }

        /// <summary>DATEADD(day, n, date) on SQLite's text dates.</summary>
        [SqliteFunction(Name = "DATEADD", Arguments = 3, FuncType = FunctionType.Scalar)]
        public class DateAdd : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                if (args[1] is DBNull || args[2] is DBNull)
                    return null;
                if (!"day".Equals(Convert.ToString(args[0]), StringComparison.OrdinalIgnoreCase))
                    throw new ArgumentException("DATEADD: only the day part is supported");
                DateTime date = DateTime.Parse(Convert.ToString(args[2], CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                return date.AddDays(Convert.ToDouble(args[1], CultureInfo.InvariantCulture)).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
        }
    }
}
