/*
 * Logging contract handed out by VPLogManager: VPLogger builds a LogItem from a LogItemParam and
 * writes it to log4net, while VPNullLogger only counts calls. Each level has two overloads, one
 * taking a full LogItemParam and one taking a bare message that the implementation wraps into
 * default params.
 */
using System;
using System.Collections.Generic;
using LanviTro.Auth.Client.Web.Code.Logging.VPLogs.Models;

namespace LanviTro.Auth.Client.Web.Code.Logging.VPLogs
{
    public interface IVPLog
    {
        bool IsDebugEnabled { get; }
        /// <summary>
        /// When true, VPLogger keeps every logged item in memory for GetLogItems; while it is
        /// false, GetLogItems and ClearLogItems throw in VPLogger.
        /// </summary>
        bool UseDebugLogList { get; set; }

        bool EnableLogToLog4Net { get; set; }
        bool IsNullLogger { get; }
        log4net.Core.ILogger Logger { get; }
        /// <summary>
        /// Counts logging calls across all instances of the implementing class, not per logger.
        /// </summary>
        long LogCount { get; }

        void Fatal(LogItemParam logItemParam, Exception exception = null);
        void Fatal(object message, Exception exception = null);

        void Error(LogItemParam logItemParam, Exception exception = null);
        void Error(object message, Exception exception = null);

        void Warn(LogItemParam logItemParam, Exception exception = null);
        void Warn(object message, Exception exception = null);

        void Info(LogItemParam logItemParam, Exception exception = null);
        void Info(object message, Exception exception = null);

        void Debug(LogItemParam logItemParam, Exception exception = null);
        void Debug(object message, Exception exception = null);

        void Log(LogItemType logType, LogItemParam logItemParam, Exception exception = null);

        void LogVendor(LogItemType logType, string message, string userId, string vendorId, string vendorName, Exception exception = null);
        void LogCustomer(LogItemType logType, string message, string userId, string customerId, string customerName, Exception exception = null);

        void Heartbeat(string heartbeatMessage, string identifier = null, int? intervalInSeconds = null);

        List<VPLogItem> GetLogItems();
        void ClearLogItems();
    }
}
