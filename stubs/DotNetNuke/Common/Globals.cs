// Stand-in for DNN (DotNetNuke), the host program: its global helpers and utilities.
using System.Collections.Generic;
using System.Xml;

namespace DotNetNuke.Common
{
    public class Globals
    {
        /// <summary>The site's virtual root: "" for a site at the root of its host name.</summary>
        public static string ApplicationPath { get; set; } = "";

        /// <summary>The node of that name in an exported content document.</summary>
        public static XmlNode GetContent(string content, string contentType)
        {
            var document = new XmlDocument();
            document.LoadXml(content);
            return document.SelectSingleNode(contentType);
        }
    }
}

namespace DotNetNuke.Common.Utilities
{
    public class Null
    {
        public const int NullInteger = -1;
    }

    /// <summary>The host's in-process cache.</summary>
    public class DataCache
    {
        private static readonly Dictionary<string, object> Cache = new Dictionary<string, object>();

        public static object GetCache(string cacheKey)
        {
            lock (Cache)
            {
                object value;
                return Cache.TryGetValue(cacheKey, out value) ? value : null;
            }
        }

        public static void SetCache(string cacheKey, object value)
        {
            lock (Cache) Cache[cacheKey] = value;
        }

        public static void RemoveCache(string cacheKey)
        {
            lock (Cache) Cache.Remove(cacheKey);
        }
    }
}
