/*
 * Caller-side input to IVPLog calls. When VPLogManager.RegisterCurrentUserApplyFunc is set, the
 * constructor seeds the context from it, so each log call picks up the current user and related
 * data unless the caller overrides them; VPLogger.Log then turns the param into a LogItem.
 */
using System.Collections.Generic;

namespace LanviTro.Auth.Client.Web.Code.Logging.VPLogs.Models
{
    public class LogItemParam
    {
        public LogItemParam() {
            // The function runs on every construction, and its objects are taken by reference, so
            // changes made through this param reach the objects the function returned; the
            // heartbeat identifier and interval never come from it.
            if (VPLogManager.RegisterCurrentUserApplyFunc != null) {
                var customParams = VPLogManager.RegisterCurrentUserApplyFunc();
                User = customParams.User;
                Entity = customParams.Entity;
                Entity2 = customParams.Entity2;
                Url = customParams.Url;
                Properties = customParams.Properties;
                AdditionalInformation = customParams.AdditionalInformation;
                HeartbeatMessage = customParams.HearbeatMessage;
            }
            else {
                User = new LogItemUser();
                Entity = new LogItemEntity();
                Entity2 = new LogItemEntity();
                Url = new LogItemUrl();

                Properties = new Dictionary<string, object>();
            }
        }

        public object Message { get; set; }
        public LogItemUser User { get; set; }
        public LogItemEntity Entity { get; set; }
        public LogItemEntity Entity2 { get; set; }
        public LogItemUrl Url { get; set; }
        public IDictionary<string, object> Properties { get; set; }
        public string AdditionalInformation { get; set; }

        public string HeartbeatMessage { get; set; }
        public string HearbeatIdentifier { get; set; }
        public int? HearbeatIntervalInSeconds { get; set; }

        public override string ToString() {
            var logItemText =
                $"Message: '{Message}', User: '{User}', Entity: '{Entity}', Entity2: '{Entity2}', Url: '{Url}'";

            return logItemText;
        }
    }
}
