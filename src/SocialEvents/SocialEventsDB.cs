namespace EvriRen.Modules.LanraVexNews.Widgets.SocialEvents
{
    public class SocialEventsDB
    {
        /// <summary>
        /// Writes the social events widget's row for its module.
        /// </summary>
        public static void SaveSocialEventsSettings(SocialEventsSettings settings)
        {
            SettingsController.SaveObjectToTable("LanraVexNews_Widget_SocialEvents", settings);
        }
    }
}
