/*
 * One entry in VPLogger's in-memory debug list, holding the UTC creation time, level, built
 * LogItem and exception; ToString separates milliseconds from seconds with a colon.
 */
using System; 

namespace LanviTro.Auth.Client.Web.Code.Logging.VPLogs
{
    public class VPLogItem
    {
        public DateTime CreateDateUtc { get; set; }
        public LogItemType LogType { get; set; }
        public LanviTro.Auth.Client.Web.Code.Logging.VPLogs.Models.LogItem LogItem { get; set; }
        public Exception Exception { get;  set; }



        public override string ToString() {
            string logItemText = $"CreatedDateUtc: {CreateDateUtc.ToString("yyyy-MM-dd HH:mm:ss:fff")}, Type:{LogType}, LogItem: '{LogItem}'";

            return logItemText;
        }
    }
}
