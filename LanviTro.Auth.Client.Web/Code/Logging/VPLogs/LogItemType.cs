// ReSharper disable once CheckNamespace
namespace LanviTro.Auth.Client.Web.Code.Logging.VPLogs
{
    /// <summary>
    /// Level of an entry, from lowest to highest.
    /// </summary>
    public enum LogItemType
    {
        Debug,
        Info,
        Warn,
        Error,
        Fatal
    }
}
