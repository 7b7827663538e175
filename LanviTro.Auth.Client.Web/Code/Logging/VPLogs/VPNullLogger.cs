/*
 * IVPLog that writes nothing and is handed out by VPLogManager while the null-logger switch is on.
 * Every level, Log, vendor and customer call only increments a counter. Heartbeat and the
 * debug-list methods do not count, and GetLogItems returns a new empty list each time instead of
 * throwing. Logger is null, so callers can test IsNullLogger before reaching for it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using LanviTro.Auth.Client.Web.Code.Logging.VPLogs.Models;

// ReSharper disable once CheckNamespace
namespace LanviTro.Auth.Client.Web.Code.Logging.VPLogs
{
    public class VPNullLogger : IVPLog
    {
        /// <summary>
        /// Shared by all VPNullLogger instances and kept apart from VPLogger's counter;
        /// VPLogManager creates a new instance for each GetLogger call, and this count still covers
        /// all of them.
        /// </summary>
        private static int _logCount = 0;

        /// <summary>
        /// These values only answer IVPLog consumers; changing them later has no effect on any
        /// method here.
        /// </summary>
        public VPNullLogger() {
            EnableLogToLog4Net = false;
            UseDebugLogList = false;
            IsDebugEnabled = false;
        }

        public bool IsDebugEnabled { get; }
        public bool UseDebugLogList { get; set; }
        public bool EnableLogToLog4Net { get; set; }

        public log4net.Core.ILogger Logger => null;

        public long LogCount {
            get { return _logCount; }
        }

        public void Fatal(LogItemParam logItemParam, Exception exception = null) {
            Log();
        }

        public void Fatal(object message, Exception exception = null) {
            Log();
        }




        public void Error(LogItemParam logItemParam, Exception exception = null) {
            Log();
        }

        public void Error(object message, Exception exception = null) {
            Log();
        }




        public void Warn(LogItemParam logItemParam, Exception exception = null) {
            Log();
        }

        public void Warn(object message, Exception exception = null) {
            Log();
        }



        public void Info(LogItemParam logItemParam, Exception exception = null) {
            Log();
        }

        public void Info(object message, Exception exception = null) {
            Log();
        }




        public void Debug(LogItemParam logItemParam, Exception exception = null) {
            Log();
        }

        public void Debug(object message, Exception exception = null) {
            Log();
        }



        public void Log(LogItemType logType, LogItemParam logItemParam, Exception exception = null) {
            Log();
        }




        public void LogVendor(LogItemType logType, string message, string userId, string vendorId, string vendorName, Exception exception = null) {
            Log();
        }

        public void LogCustomer(LogItemType logType, string message, string userId, string customerId, string customerName, Exception exception = null) {
            Log();
        }



        public void Heartbeat(string heartbeatMessage, string identifier = null, int? intervalInSeconds = null) {
            // nothing
        }


        public List<VPLogItem> GetLogItems() {
            return new List<VPLogItem>();
        }

        public void ClearLogItems() {
            // nothing
        }

        public bool IsNullLogger {
            get { return true; }
        }




        /// <summary>
        /// Interlocked keeps the count exact when several threads log at once.
        /// </summary>
        private void Log() {
            Interlocked.Increment(ref _logCount);
        }
    }
}
