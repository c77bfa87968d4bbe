namespace EvriRen.Modules.LanraVexNews.Widgets.ContentBlocks
{
    public class ContentBlocksController
    {
        /// <summary>
        /// Writes the widget's row for its module.
        /// </summary>
        public void SaveSettings(int portalId, ContentBlockSettings settings)
        {
            SettingsController.SaveObjectToTable("LanraVexNews_Widget_ContentBlocks", settings);
        }
    }
}
