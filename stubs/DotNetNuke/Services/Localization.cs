// Stand-in for DNN (DotNetNuke), the host program: its locales and resource files.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Xml;
using DotNetNuke.Common;
using DotNetNuke.Entities.Portals;

namespace DotNetNuke.Services.Localization
{
    public class LocaleController
    {
        /// <summary>The locales enabled on a portal: this host has its default language alone.</summary>
        public Dictionary<string, CultureInfo> GetLocales(int portalID)
        {
            string language = new PortalSettings().DefaultLanguage;
            return new Dictionary<string, CultureInfo> { { language, new CultureInfo(language) } };
        }
    }

    public class Localization
    {
        public static CultureInfo GetPageLocale(PortalSettings portalSettings)
        {
            return Thread.CurrentThread.CurrentCulture;
        }

        /// <summary>
        /// The value of the key in the resource file of the root: a root ending in neither .resx nor .ascx is
        /// followed by ".ascx.resx". The virtual path is mapped onto the site's folder; null where nothing is found.
        /// </summary>
        public static string GetString(string key, string resourceFileRoot)
        {
            string file = resourceFileRoot;
            if (file.EndsWith(".ascx"))
                file += ".resx";
            else if (!file.EndsWith(".resx"))
                file += ".ascx.resx";
            if (file.StartsWith("~/"))
                file = file.Substring(1);
            else if (file.StartsWith(Globals.ApplicationPath + "/"))
                file = file.Substring(Globals.ApplicationPath.Length);
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file.TrimStart('/'));
            if (!File.Exists(path))
                return null;
            var resources = new XmlDocument();
            resources.Load(path);
            XmlNode value = resources.SelectSingleNode("/root/data[@name='" + key + "']/value");
            return value == null ? null : value.InnerText;
        }
    }
}
