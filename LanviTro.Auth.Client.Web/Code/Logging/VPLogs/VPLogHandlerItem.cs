/*
 * Cache entry in VPLogManager: the key fields used to create a logger (name, type, repository or
 * assembly), together with the logger itself.
 */
using System; 
using System.Reflection;

namespace LanviTro.Auth.Client.Web.Code.Logging.VPLogs
{
    public class VPLogHandlerItem
    {
        public string Name { get; set; }
        public Type Type { get; set; }
        public string Repository { get; set; }
        public Assembly Assembly { get; set; }
        public IVPLog Logger { get; set; }
    }
}
