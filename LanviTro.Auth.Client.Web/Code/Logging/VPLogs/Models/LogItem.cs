/*
 * The record VPLogger.Log builds from a LogItemParam: the message, context objects, heartbeat data
 * and properties, plus the runtime type names of the message and of each property value. It is
 * what the debug list stores, and its parts become log4net thread-context properties.
 */
using System.Collections.Generic;

namespace LanviTro.Auth.Client.Web.Code.Logging.VPLogs.Models
{
    public class LogItem
    {
        /// <summary>
        /// Both dictionaries start empty so Log can add to them directly; they are filled together,
        /// key for key.
        /// </summary>
        public LogItem() {
            Properties = new Dictionary<string, object>();
            PropertyValueTypes = new Dictionary<string, string>();

            User = new LogItemUser();
            Entity = new LogItemEntity();
            Entity2 = new LogItemEntity();
            Url = new LogItemUrl();
        }

        public object Message { get; set; }
        public string MessageValueType { get; set; }

        public LogItemUser User { get; set; }
        public LogItemEntity Entity { get; set; }
        public LogItemEntity Entity2 { get; set; }
        public LogItemUrl Url { get; set; }
        public IDictionary<string, object> Properties { get; set; }
        public IDictionary<string, string> PropertyValueTypes { get; set; }
        public string AdditionalInformation { get; set; }

        public string HearbeatMessage { get; set; }
        public string HearbeatIdentifier { get; set; }
        public int? HearbeatIntervalInSeconds { get; set; }

        /// <summary>
        /// Joins properties as "key - value" with ", " between them, and a null value prints as
        /// empty: {a: 1, b: null} gives "a - 1, b - ". Entity2, Url and the heartbeat fields are
        /// left out.
        /// </summary>
        public override string ToString() {
            var propertyString = string.Empty;
            foreach (var logProperty in Properties) {
                if (!string.IsNullOrEmpty(propertyString)) {
                    propertyString += ", ";
                }

                propertyString += logProperty.Key + " - " + (logProperty.Value == null ? "" : logProperty.Value.ToString());
            }

            var logItemText =
                $"Message: '{Message}', User: '{User}', Entity: '{Entity}', Properties: '{propertyString}'";

            return logItemText;
        }
    }
}
