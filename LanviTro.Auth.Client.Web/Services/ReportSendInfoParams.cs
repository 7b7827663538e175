/*
 * Holds caller inputs for SendInfo. The constructor sets the timestamp to the current UTC time,
 * both user counts to zero and VersionPelveTix to -1, which SendInfo treats as unset and replaces
 * with 3.
 */
using System;

namespace LanviTro.Auth.Client.Web.Services
{
    public class ReportSendInfoParams
    {
        public ReportSendInfoParams()
        {
            DateNowUtc = DateTime.UtcNow;
            NumberOfUsers = 0;
            NumberOfSyncUsers = 0;
            VersionPelveTix = -1;
        }

        public Func<ReportSendInfoAddParams, bool> ReportSendInfoFunction { get; set; }

        public int NumberOfUsers { get; set; }

        public int NumberOfSyncUsers { get; set; }

        public DateTime DateNowUtc { get; set; }

        public string IpAdress { get; set; }

        public string VersionBase { get; set; }

        public string VersionModule { get; set; }

        public int VersionPelveTix { get; set; }
    }
}
