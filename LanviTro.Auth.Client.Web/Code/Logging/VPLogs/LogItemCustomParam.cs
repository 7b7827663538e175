/*
 * Per-call context (user, entities, URL, extra properties) returned by
 * VPLogManager.RegisterCurrentUserApplyFunc; each LogItemParam constructor takes these references
 * as its defaults.
 */
using System.Collections.Generic;
using LanviTro.Auth.Client.Web.Code.Logging.VPLogs.Models;

// ReSharper disable once CheckNamespace
namespace LanviTro.Auth.Client.Web.Code.Logging.VPLogs
{
    public class LogItemCustomParam
    {
        /// <summary>
        /// Every part starts as an empty object, so a fresh instance never yields a null User or
        /// Entity; AdditionalInformation and HearbeatMessage start null.
        /// </summary>
        public LogItemCustomParam() {
            User = new LogItemUser();
            Entity = new LogItemEntity();
            Entity2 = new LogItemEntity();
            Url = new LogItemUrl();
            Properties = new Dictionary<string, object>();
        }

        public LogItemUser User { get; set; }
        public LogItemEntity Entity { get; set; }
        public LogItemEntity Entity2 { get; set; }
        public LogItemUrl Url { get; set; }
        public Dictionary<string, object> Properties { get; set; }
        public string AdditionalInformation { get; set; }

        public string HearbeatMessage { get; set; }
    }
}
