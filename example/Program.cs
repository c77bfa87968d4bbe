// The host example: each command does what DNN (or the module's other parts) would do, and no more.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using DotNetNuke.Common.Utilities;
using DotNetNuke.Data;
using DotNetNuke.Entities.Modules;
using DotNetNuke.Entities.Portals;
using DotNetNuke.Entities.Users;
using EvriRen.Modules.LanraVexNews.Categories;
using EvriRen.Modules.LanraVexNews.Widgets;
using EvriRen.Modules.LanraVexNews.Widgets.TreeView;

namespace Example
{
    public static class Program
    {
        /// <summary>
        /// The module's install folder under the program's base folder; the manifest and the
        /// install scripts named in it are read from here.
        /// </summary>
        private static readonly string ModuleFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DesktopModules", "LanraVexnewsWidgets");
        /// <summary>
        /// Loaded once at the start of Main, then read by install, import and BusinessController.
        /// </summary>
        private static readonly XmlDocument Manifest = new XmlDocument();

        /// <summary>
        /// The first argument picks the command. Returns 0 on success, 1 when Settings or Tree
        /// finds nothing for the module, and 2 after printing usage for an unknown or missing
        /// command. The manifest loads before the switch, so every command, usage included, needs
        /// the manifest file to exist.
        /// </summary>
        public static int Main(string[] args)
        {
            Manifest.Load(Path.Combine(ModuleFolder, "LanraVexnewsWidgets.dnn"));
            // With no arguments the switch sees "", matches no case and falls through to usage.
            switch (args.Length > 0 ? args[0] : "")
            {
                case "sql":
                    // The script's {databaseOwner} and {objectQualifier} tokens are replaced, and
                    // each batch between GO lines runs on its own.
                    DataProvider.Instance().ExecuteScript(File.ReadAllText(args[1]));
                    return 0;
                case "install":
                    // The host tables are created first, then each Install script the manifest
                    // names, in the order the manifest lists them.
                    DataProvider.Instance().ExecuteScript(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HostTables.SqlDataProvider")));
                    foreach (XmlNode script in Manifest.SelectNodes("//script[@type='Install']/name"))
                        DataProvider.Instance().ExecuteScript(File.ReadAllText(Path.Combine(ModuleFolder, script.InnerText)));
                    return 0;
                case "export":
                    // The one module id both picks the portal of the request and names the module
                    // exported; the exported XML goes to standard output.
                    Console.WriteLine(BusinessController(int.Parse(args[1])).ExportModule(int.Parse(args[1])));
                    return 0;
                case "import":
                    // The content comes from the file, the version from the manifest's package
                    // version attribute, and the user is Null.NullInteger (-1).
                    BusinessController(int.Parse(args[1])).ImportModule(int.Parse(args[1]), File.ReadAllText(args[2]), Manifest.SelectSingleNode("//package/@version").Value, Null.NullInteger);
                    return 0;
                case "settings":
                    return Settings(int.Parse(args[1]));
                case "tree":
                    return Tree(int.Parse(args[1]), int.Parse(args[2]));
                case "menu":
                    // The optional fourth argument becomes the query "controltype=VALUE"; the
                    // request has no portal settings.
                    Host.BeginRequest(args.Length > 3 ? "controltype=" + args[3] : "", null);
                    var admin = new WidgetsAdminBase { TabId = int.Parse(args[1]), ModuleId = int.Parse(args[2]) };
                    // The menu HTML is read inside the page's load, after the admin control has
                    // been added to the page.
                    Host.Show(admin, () => Console.Write(admin.WidgetTypeMenuHtml));
                    return 0;
            }
            Console.Error.WriteLine("usage: Example.exe sql FILE | install | export MODULEID | import MODULEID FILE | settings MODULEID | tree MODULEID USERID | menu TABID MODULEID [CONTROLTYPE]");
            return 2;
        }

        /// <summary>
        /// Looks the module up with Null.NullInteger as the tab id. Returns null for an unknown
        /// module, otherwise settings that carry only the module's portal id.
        /// </summary>
        private static PortalSettings PortalOf(int moduleId)
        {
            ModuleInfo module = new ModuleController().GetModule(moduleId, Null.NullInteger);
            return module == null ? null : new PortalSettings { PortalId = module.PortalID };
        }

        /// <summary>The business controller the manifest names, created as DNN creates it, in a request on the module's portal.</summary>
        private static IPortable BusinessController(int moduleId)
        {
            // The request starts before the controller is created, so its portal settings are
            // already in the context's items.
            Host.BeginRequest("", PortalOf(moduleId));
            string type = Manifest.SelectSingleNode("//businessControllerClass").InnerText;
            // With throwOnError true, a class name that doesn't resolve throws instead of giving
            // null.
            return (IPortable)Activator.CreateInstance(Type.GetType(type, true));
        }

        private static int Settings(int moduleId)
        {
            WidgetSettings widget = new WidgetsController().GetSettings(moduleId);
            if (widget == null)
            {
                Console.WriteLine("module " + moduleId + " has no widget settings");
                return 1;
            }
            Console.WriteLine("ModuleID=" + widget.ModuleID + " PortalID=" + widget.PortalID + " ControlType=" + widget.ControlType);
            if (widget.ControlType == ControlType.TreeViewMenu)
            {
                // Tree view settings are looked up only for a TreeViewMenu widget, by the widget's
                // own portal id.
                TreeViewController.TreeViewSettings treeView = new TreeViewController().GetSettings(widget.PortalID, moduleId);
                if (treeView == null)
                    Console.WriteLine("no tree view settings");
                else
                    foreach (var property in treeView.GetType().GetProperties())
                    {
                        object value = property.GetValue(treeView);
                        // A List<int> prints joined by commas, so [3, 7] gives "3,7"; any other
                        // value goes through string concatenation, which prints null as empty.
                        Console.WriteLine("  " + property.Name + "=" + (value is List<int> ? string.Join(",", (List<int>)value) : value));
                    }
            }
            return 0;
        }

        private static int Tree(int moduleId, int userId)
        {
            PortalSettings portalSettings = PortalOf(moduleId);
            // An unknown module has no portal, so the settings lookup is skipped and the command
            // returns 1.
            TreeViewController.TreeViewSettings settings = portalSettings == null ? null : new TreeViewController().GetSettings(portalSettings.PortalId, moduleId);
            if (settings == null)
            {
                Console.WriteLine("module " + moduleId + " is not a tree view widget");
                return 1;
            }
            // The user carries only its id.
            var user = new UserInfo { UserID = userId };
            var controller = new TreeViewController();
            Console.WriteLine("Categories:");
            // The categories alone come first, then the categories with their content; both calls
            // take the same settings and the settings' OpenInModuleID.
            List<Category> categories = controller.GetCategoriesTreeView(portalSettings, user, settings, Null.NullInteger, settings.OpenInModuleID, true, 0, 0);
            Print(categories, category => category.CategoryName + " (" + category.Count + ")", null);
            Console.WriteLine("Categories and content:");
            TreeViewWithArticles tree = controller.GetCategoriesAndArticlesTreeView(portalSettings, user, settings, Null.NullInteger, settings.OpenInModuleID, 0, 0);
            // Content is placed under a category by matching CategoryID and shown by title.
            Print(tree.categoryList, category => category.CategoryName + " (" + category.Count + ")",
                category => tree.articlesList.Where(article => article.CategoryID == category.CategoryID).Select(article => article.Title));
            return 0;
        }

        /// <summary>One line a category, indented by its level, under its parent; then its content, if any, one level deeper.</summary>
        private static void Print(List<Category> categories, Func<Category, string> line, Func<Category, IEnumerable<string>> content)
        {
            // A category is a root when its parent isn't in the list. For example, in {5 with
            // parent -1, 8 with parent 5, 9 with parent 4}, categories 5 and 9 are roots and 8
            // prints under 5.
            var shown = new HashSet<int>(categories.Select(category => category.CategoryID));
            // Declared as null first so the lambda can call itself for each child.
            Action<Category> print = null;
            print = category =>
            {
                // The indent is two spaces per the category's own Level, not per depth of
                // recursion.
                Console.WriteLine(new string(' ', 2 * category.Level) + line(category));
                foreach (string item in content == null ? Enumerable.Empty<string>() : content(category))
                    Console.WriteLine(new string(' ', 2 * category.Level + 2) + "- " + item);
                // Children print in list order, each found by a scan of the whole list.
                foreach (Category child in categories.Where(c => c.ParentCategoryID == category.CategoryID))
                    print(child);
            };
            foreach (Category root in categories.Where(c => !shown.Contains(c.ParentCategoryID)))
                print(root);
        }
    }
}
