/*
 * Stores each message as a level-prefixed string, in call order, so tests can compare the exact
 * logged text.
 */
using System;
using System.Collections.Generic;
using PelveTix.Auth.Contract.SharedInterfaces;

namespace LanviTro.Auth.Shared.SharedImplementations.AuthContract
{
    /// <summary>
    /// Test double that keeps every logged line in LogItems.
    /// </summary>
    public class TestAuthContractLogger : IAuthContractLogger
    {
        public List<string> LogItems { get; } = new List<string>();

        public void LogDebug(string message)
        {
            LogItems.Add("DEBUG: " + message);
        }

        public void LogWarning(string message)
        {
            LogItems.Add("WARN: " + message);
        }

        public void LogError(string message, Exception exception)
        {
            // With a null exception, ?. yields null and the concatenation adds nothing for it, so
            // LogError("x", null) stores "ERROR: x " with a trailing space.
            LogItems.Add("ERROR: " + message + " " + exception?.Message);
        }
    }
}
