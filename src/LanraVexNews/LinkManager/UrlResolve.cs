using System.Collections.Generic;
using DotNetNuke.Common;

namespace EvriRen.Modules.LanraVexNews.LinkManager
{
    public class UrlResolve
    {
        /// <summary>
        /// The URL of a control of the module on a page, for example "/Default.aspx?tabid=5&amp;ctl=edit&amp;mid=10"
        /// followed by each parameter ("name=value").
        /// </summary>
        public static string GetUrl(int tabId, int moduleId, string controlKey, bool addModuleId, List<string> parameters)
        {
            string url = Globals.ApplicationPath + "/Default.aspx?tabid=" + tabId + "&ctl=" + controlKey;
            if (addModuleId)
                url += "&mid=" + moduleId;
            foreach (string parameter in parameters)
                url += "&" + parameter;
            return url;
        }
    }
}
