/*
 * The entity a log entry is about: id, display value and type; VPLogger uses EntityTypeName as the
 * type name only when EntityType is Others.
 */
using PelveTix.Auth.Client.Models.Logging;

namespace LanviTro.Auth.Client.Web.Code.Logging.VPLogs.Models
{
    public class LogItemEntity
    {
        public string EntityId { get; set; }
        public string EntityValueName { get; set; }
        public LoggingMessageEntityType EntityType { get; set; }
        public string EntityTypeName { get; set; }



        public override string ToString() {
            var logItemText =
                $"EntityId: '{EntityId}', EntityValueName: '{EntityValueName}', EntityType: '{EntityType.ToString()}', EntityTypeName: '{EntityTypeName}'";

            return logItemText;
        }
    }
}
