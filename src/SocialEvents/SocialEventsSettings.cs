/*
 * Settings row of the social events widget, keyed by ModuleID when saved.
 */
using System;

namespace EvriRen.Modules.LanraVexNews.Widgets.SocialEvents
{
    [Serializable]
    public class SocialEventsSettings
    {
        public int ModuleID { get; set; }
        public bool Imported { get; set; }
    }
}
