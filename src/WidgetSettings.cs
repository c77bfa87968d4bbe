/*
 * Holds one module's widget settings (module ID, portal ID and control type) as a serializable
 * object.
 */
using System;

namespace EvriRen.Modules.LanraVexNews.Widgets
{
    [Serializable]
    public class WidgetSettings
    {
        public int ModuleID { get; set; }
        public int PortalID { get; set; }
        public ControlType ControlType { get; set; }
    }
}
