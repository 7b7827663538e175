/*
 * Contract for sending a heartbeat signal, with optional extra info, an identifier and an
 * interval.
 */
namespace LanviTro.Auth.Client.Web.Code.Logging
{
    public interface IHeartbeatClient
    {
        void Heartbeat();
        void Heartbeat(string additionalInfo, string identifier = null, int? intervalInSeconds = null);
    }
}
