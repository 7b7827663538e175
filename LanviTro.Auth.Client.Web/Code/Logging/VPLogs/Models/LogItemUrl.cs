/*
 * Request URL pair that VPLogger sends as RAWURL and ABSOLUTEURI when each one is non-empty.
 */
namespace LanviTro.Auth.Client.Web.Code.Logging.VPLogs.Models
{
    public class LogItemUrl
    {
        public string RawUrl { get; set; }
        public string AbsoluteUri { get; set; }
    }
}
