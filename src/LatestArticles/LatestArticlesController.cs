namespace EvriRen.Modules.LanraVexNews.Widgets.LatestArticles
{
    public class LatestArticlesController
    {
        /// <summary>
        /// Writes the widget's row for its module.
        /// </summary>
        public void SaveSettings(int portalId, LatestArticlesSettings settings)
        {
            SettingsController.SaveObjectToTable("LanraVexNews_Widget_LatestArticles", settings);
        }
    }
}
