// Stand-in for DNN (DotNetNuke), the host program: the user of a request.
using System;

namespace DotNetNuke.Entities.Users
{
    public class UserInfo
    {
        public int UserID { get; set; }
        public bool IsSuperUser { get; set; }
        public string[] Roles { get; set; } = new string[0];

        public bool IsInRole(string role)
        {
            return Array.IndexOf(Roles, role) >= 0;
        }
    }
}
