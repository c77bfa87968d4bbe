namespace EvriRen.Modules.LanraVexNews
{
    public class LanraVexLogInfo
    {
        /// <summary>
        /// The event log types the module writes; the name is the log type key.
        /// </summary>
        public enum LogTypeKey
        {
            ERROR_EXCEPTION = 1
        }
    }
}
