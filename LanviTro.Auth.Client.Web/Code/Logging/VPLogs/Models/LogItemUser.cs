/*
 * User identity on a log entry; VPLogger sends UserName only when UserId is non-empty, and
 * ToString quotes both values.
 */
namespace LanviTro.Auth.Client.Web.Code.Logging.VPLogs.Models
{
    public class LogItemUser
    {
        public string UserId { get; set; }
        public string UserName { get; set; }



        public override string ToString() {
            var logItemText =
                $"UserId: '{UserId}', UserName: '{UserName}'";

            return logItemText;
        }
    }
}
