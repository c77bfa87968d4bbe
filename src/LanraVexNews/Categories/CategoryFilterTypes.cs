namespace EvriRen.Modules.LanraVexNews.Categories
{
    /// <summary>
    /// Which categories a widget shows: None (0) all of them, the procedures' default.
    /// </summary>
    public class CategoryFilterTypes
    {
        public const int None = 0;
    }

    /// <summary>
    /// Where a widget's permissions come from: OwnModuleSettings (1) is the procedures' default.
    /// </summary>
    public class PermissionSettingsSourceType
    {
        public const int OwnModuleSettings = 1;
    }
}
