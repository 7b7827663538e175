/*
 * Carries the report contract and the service that built it to the caller's callback, so the
 * callback can append extra system info items.
 */
using PelveTix.Auth.Client.Code.Services;
using PelveTix.Auth.Client.Models.ReportInfos;

namespace LanviTro.Auth.Client.Web.Services
{
    public class ReportSendInfoAddParams
    {
        public ReportSystemInfoService ReportSystemInfoService { get; set; }

        public ReportSystemInfoContract ReportSystemInfoContract { get; set; }
    }
}
