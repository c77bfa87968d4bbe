using System;

namespace EvriRen.Modules.LanraVexNews
{
    public class StringHelpers
    {
        /// <summary>
        /// Parses a member's name or its number, as enums come back from the database and from exported XML.
        /// Anything else, a number that names no member included, fails.
        /// </summary>
        public static bool TryParseEnum<T>(string value, out T result) where T : struct
        {
            return Enum.TryParse(value, out result) && Enum.IsDefined(typeof(T), result);
        }
    }
}
