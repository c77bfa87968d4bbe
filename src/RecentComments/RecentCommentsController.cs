namespace EvriRen.Modules.LanraVexNews.Widgets.RecentComments
{
    public class RecentCommentsController
    {
        /// <summary>
        /// Writes the widget's row for its module.
        /// </summary>
        public void SaveSettings(int portalId, RecentCommentsSettings settings)
        {
            SettingsController.SaveObjectToTable("LanraVexNews_Widget_RecentComments", settings);
        }
    }
}
