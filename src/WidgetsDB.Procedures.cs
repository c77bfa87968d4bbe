namespace EvriRen.Modules.LanraVexNews.Widgets
{
    public partial class WidgetsDB
    {
        /// <summary>
        /// What a text command puts before a widget procedure's qualified name to call it.
        /// </summary>
        private static string GetProcedureQualifier(Constants.ProcedureEnumeration procedure)
        {
            return "EXEC ";
        }
    }
}
