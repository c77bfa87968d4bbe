using System;

namespace EvriRen.Modules.LanraVexNews.Categories
{
    /// <summary>
    /// A news category as a menu shows it, with the count of its content.
    /// </summary>
    [Serializable]
    public class Category
    {
        public int CategoryID { get; set; }
        public int PortalID { get; set; }
        public string CategoryName { get; set; }
        public int Position { get; set; }
        public int ParentCategoryID { get; set; }
        public int Level { get; set; }
        public string CategoryURL { get; set; }
        public string CategoryImage { get; set; }
        public string CategoryText { get; set; }
        public bool Show { get; set; }
        public int NewsModuleID { get; set; }
        public int TabID { get; set; }
        public int Count { get; set; }
    }
}
