/*
 * Forwards the contract's debug, warning and error messages to one log4net logger named after this
 * class, so the log4net configuration decides filtering and destination. LogError passes the
 * exception to log4net as its own argument rather than folding it into the message.
 */
using System;
using log4net;
using PelveTix.Auth.Contract.SharedInterfaces;

namespace LanviTro.Auth.Shared.SharedImplementations.AuthContract
{
    /// <summary>
    /// Writes the auth contract's log lines through log4net.
    /// </summary>
    public class AuthContractLogger : IAuthContractLogger
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(AuthContractLogger));

        public void LogDebug(string message)
        {
            Log.Debug(message);
        }

        public void LogWarning(string message)
        {
            Log.Warn(message);
        }

        public void LogError(string message, Exception exception)
        {
            Log.Error(message, exception);
        }
    }
}
