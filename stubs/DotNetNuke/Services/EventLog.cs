// Stand-in for DNN (DotNetNuke), the host program: its event log, written to standard error.
using System;
using DotNetNuke.Entities.Portals;

namespace DotNetNuke.Services.Log.EventLog
{
    public class EventLogController
    {
        public void AddLog(string propertyName, string propertyValue, PortalSettings portalSettings, int userID, string logType)
        {
            string portal = portalSettings == null ? "no portal" : "portal " + portalSettings.PortalId;
            Console.Error.WriteLine("[" + logType + "] (" + portal + ") " + propertyName + ": " + propertyValue);
        }
    }
}
