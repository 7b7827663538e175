/*
 * Implements IHeartbeatClient with two empty Heartbeat overloads, so callers run without sending
 * any heartbeat.
 */
namespace LanviTro.Auth.Client.Web.Code.Logging
{
    /// <summary>
    /// No-op heartbeat client for tests.
    /// </summary>
    public class HeartbeatTestClient : IHeartbeatClient
    {
        public void  Heartbeat()
        {
            
        }
        
        /// <summary>
        /// All arguments are ignored.
        /// </summary>
        public void Heartbeat(string additionalInfo, string identifier = null, int? intervalInSeconds = null)
        {
           
        }
    }
}
