/*
 * Turns IVPLog calls into log4net writes. Every level method and the vendor, customer and
 * heartbeat helpers end in Log. Log copies a LogItemParam into a LogItem and keeps it in an
 * in-memory list if that is on. It then publishes the user, entity, URL, heartbeat and custom
 * properties as log4net thread-context properties and writes the message at the chosen level. The
 * message-only overloads get their context from VPLogManager.CreateParams, so a registered
 * current-user function fills it. Failures inside Log are caught and reported as a log4net warning
 * instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using PelveTix.Auth.Client.Models.Logging;
using LanviTro.Auth.Client.Web.Code.Logging.VPLogs.Models;

namespace LanviTro.Auth.Client.Web.Code.Logging.VPLogs
{
    public class VPLogger : IVPLog
    {
        /// <summary>
        /// Resolved once in each constructor; all writes, IsDebugEnabled and Logger go through it.
        /// </summary>
        private readonly log4net.ILog _logger;
        /// <summary>
        /// Static, so the count is shared by every VPLogger instance rather than kept per logger.
        /// </summary>
        private static int _logCount = 0;

        /// <summary>
        /// Filled only while UseDebugLogList is true, and it keeps growing until ClearLogItems is
        /// called.
        /// </summary>
        private readonly List<VPLogItem> _logItems = new List<VPLogItem>();

        public VPLogger(string name) {
            Init();
            _logger = log4net.LogManager.GetLogger(name);
        }

        public VPLogger(Type type) {
            Init();
            _logger = log4net.LogManager.GetLogger(type);
        }

        public VPLogger(string repository, Type type) {
            Init();
            _logger = log4net.LogManager.GetLogger(repository, type);
        }

        public VPLogger(string repository, string name) {
            Init();
            _logger = log4net.LogManager.GetLogger(repository, name);
        }

        public VPLogger(System.Reflection.Assembly repositoryAssembly, Type type) {
            Init();
            _logger = log4net.LogManager.GetLogger(repositoryAssembly, type);
        }




        /// <summary>
        /// Each constructor runs this first, so a new logger writes to log4net and keeps no debug
        /// list until a caller changes the flags.
        /// </summary>
        private void Init() {
            this.EnableLogToLog4Net = true;
            this.UseDebugLogList = false;
        }

        /// <summary>
        /// Reflects log4net's level configuration for this logger; it is unrelated to
        /// UseDebugLogList.
        /// </summary>
        public bool IsDebugEnabled => _logger.IsDebugEnabled;

        public bool EnableLogToLog4Net { get; set; }

        public bool UseDebugLogList { get; set; }

        public bool IsNullLogger {
            get { return false; }
        }

        public long LogCount {
            get { return _logCount; }
        }



        /// <summary>
        /// This overload declares no default for exception: calls made through IVPLog take the
        /// interface's null default, while calls on a VPLogger reference must pass it.
        /// </summary>
        public void Fatal(LogItemParam logItemParam, Exception exception) {
            Log(LogItemType.Fatal, logItemParam, exception);
        }

        /// <summary>
        /// Builds params that carry the registered context, sets only the message, and leaves the
        /// rest to the level overload.
        /// </summary>
        public void Fatal(object message, Exception exception = null) {
            var logParams = VPLogManager.CreateParams();
            logParams.Message = message;
            Fatal(logParams, exception);
        }



        public void Error(LogItemParam logItemParam, Exception exception) {
            Log(LogItemType.Error, logItemParam, exception);
        }

        public void Error(object message, Exception exception = null) {
            var logParams = VPLogManager.CreateParams();
            logParams.Message = message;

            Error(logParams, exception);
        }



        public void Warn(LogItemParam logItemParam, Exception exception) {
            Log(LogItemType.Warn, logItemParam, exception);
        }

        public void Warn(object message, Exception exception = null) {
            var logParams = VPLogManager.CreateParams();
            logParams.Message = message;

            Warn(logParams, exception);
        }



        public void Info(LogItemParam logItemParam, Exception exception = null) {
            Log(LogItemType.Info, logItemParam, exception);
        }

        public void Info(object message, Exception exception = null) {
            var logParams = VPLogManager.CreateParams();
            logParams.Message = message;

            Info(logParams, exception);
        }



        public void Debug(LogItemParam logItemParam, Exception exception) {
            Log(LogItemType.Debug, logItemParam, exception);
        }

        public void Debug(object message, Exception exception = null) {
            var logParams = VPLogManager.CreateParams();
            logParams.Message = message;

            Debug(logParams, exception);
        }



        public void LogVendor(LogItemType logType, string message, string userId, string vendorId, string vendorName,
            Exception exception = null)
            {
            // Entity type Vendor is fixed, so ENTITYTYPENAME becomes the enum name and vendorName
            // goes to ENTITYVALUENAME; both are sent only when vendorId is non-empty.
            var logParams = GetEntityParams(message, userId, vendorId, LoggingMessageEntityType.Vendor, vendorName);
            Log(logType, logParams, exception);
        }

        public void LogCustomer(LogItemType logType, string message, string userId, string customerId, string customerName, Exception exception = null) {
            var logParams = GetEntityParams(message, userId, customerId, LoggingMessageEntityType.Customer, customerName);
            Log(logType, logParams, exception);
        }



        /// <summary>
        /// Logged at Info with no message, so Log makes the heartbeat text the log4net message. The
        /// new LogItemParam still takes its user and entity context from the registered function.
        /// </summary>
        public void Heartbeat(string heartbeatMessage, string identifier = null, int? intervalInSeconds = null) {
            Log(LogItemType.Info, new LogItemParam() {
                HeartbeatMessage = heartbeatMessage,
                HearbeatIdentifier = identifier,
                HearbeatIntervalInSeconds = intervalInSeconds
            });
        }




        public void Log(LogItemType logType, LogItemParam logItemParam, Exception exception = null) {
            try
            {
                // The context objects are assigned by reference, not cloned.
                var logItem = new LogItem {
                    User = logItemParam.User,
                    Entity = logItemParam.Entity,
                    Entity2 = logItemParam.Entity2,
                    Url = logItemParam.Url,
                    AdditionalInformation = logItemParam.AdditionalInformation,
                    HearbeatMessage = logItemParam.HeartbeatMessage,
                    HearbeatIdentifier = logItemParam.HearbeatIdentifier,
                    HearbeatIntervalInSeconds = logItemParam.HearbeatIntervalInSeconds
                };

                // Properties with a null value are dropped; for the rest, the value and its
                // runtime type name go under the same key, e.g. 42 records "System.Int32".
                if (logItemParam.Properties != null) {
                    foreach (var propertyKeyValue in logItemParam.Properties) {
                        if (propertyKeyValue.Value != null) {
                            var propertyValueType = propertyKeyValue.Value.GetType();
                            logItem.Properties.Add(propertyKeyValue.Key, propertyKeyValue.Value);
                            logItem.PropertyValueTypes.Add(propertyKeyValue.Key, propertyValueType.FullName);
                        }
                    }
                }

                // A null message leaves Message and MessageValueType unset, which lets the
                // heartbeat text take its place further down.
                if (logItemParam.Message != null) {
                    var messageValueType = logItemParam.Message.GetType();
                    logItem.Message = logItemParam.Message;
                    logItem.MessageValueType = messageValueType.FullName;
                }

                // The stored entry holds this same LogItem object, so the heartbeat message
                // substitution below also shows up in it.
                if (UseDebugLogList) {
                    _logItems.Add(new VPLogItem {
                        CreateDateUtc = DateTime.UtcNow,
                        LogType = logType,
                        LogItem = logItem,
                        Exception = exception
                    });
                }

                // When this is off, nothing reaches log4net, but the call still counts.
                if (EnableLogToLog4Net) {
                    // Register THREAD context variables as properties
                    var log4NetProperties = new Dictionary<string, object>();

                    // USERNAME is only sent together with a non-empty UserId.
                    if (logItem.User != null && !string.IsNullOrEmpty(logItem.User.UserId)) {
                        log4NetProperties.Add("USERID", logItem.User.UserId);
                        if (!string.IsNullOrEmpty(logItem.User.UserName)) {
                            log4NetProperties.Add("USERNAME", logItem.User.UserName);
                        }
                    }

                    // Entity data is sent only when EntityId is non-empty. ENTITYTYPE carries the
                    // enum value; ENTITYTYPENAME carries the free-text EntityTypeName for Others
                    // and the enum name for every other type.
                    if (logItem.Entity != null && !string.IsNullOrEmpty(logItem.Entity.EntityId)) {
                        log4NetProperties.Add("ENTITYID", logItem.Entity.EntityId);
                        log4NetProperties.Add("ENTITYTYPE", logItem.Entity.EntityType);
                        if (logItem.Entity.EntityType == LoggingMessageEntityType.Others) {
                            log4NetProperties.Add("ENTITYTYPENAME", logItem.Entity.EntityTypeName);
                        } else {
                            log4NetProperties.Add("ENTITYTYPENAME", logItem.Entity.EntityType.ToString());
                        }

                        if (!string.IsNullOrEmpty(logItem.Entity.EntityValueName)) {
                            log4NetProperties.Add("ENTITYVALUENAME", logItem.Entity.EntityValueName);
                        }
                    }

                    // Same rules as for the first entity, with every key suffixed by 2.
                    if (logItem.Entity2 != null && !string.IsNullOrEmpty(logItem.Entity2.EntityId)) {
                        log4NetProperties.Add("ENTITYID2", logItem.Entity2.EntityId);
                        log4NetProperties.Add("ENTITYTYPE2", logItem.Entity2.EntityType);
                        if (logItem.Entity2.EntityType == LoggingMessageEntityType.Others) {
                            log4NetProperties.Add("ENTITYTYPENAME2", logItem.Entity2.EntityTypeName);
                        } else {
                            log4NetProperties.Add("ENTITYTYPENAME2", logItem.Entity2.EntityType.ToString());
                        }

                        if (!string.IsNullOrEmpty(logItem.Entity2.EntityValueName)) {
                            log4NetProperties.Add("ENTITYVALUENAME2", logItem.Entity2.EntityValueName);
                        }
                    }

                    if (logItem.Url != null) {
                        if (!string.IsNullOrEmpty(logItem.Url.RawUrl)) {
                            log4NetProperties.Add("RAWURL", logItem.Url.RawUrl);
                        }

                        if (!string.IsNullOrEmpty(logItem.Url.AbsoluteUri)) {
                            log4NetProperties.Add("ABSOLUTEURI", logItem.Url.AbsoluteUri);
                        }
                    }

                    if (!string.IsNullOrEmpty(logItem.AdditionalInformation)) {
                        log4NetProperties.Add("ADDITIONALINFORMATION", logItem.AdditionalInformation);
                    }

                    // An empty heartbeat message adds no HEARTBEAT key and leaves a null message
                    // in place.
                    if (!string.IsNullOrEmpty(logItem.HearbeatMessage)) {
                        log4NetProperties.Add("HEARTBEAT", logItem.HearbeatMessage);

                        if (logItem.Message == null) {
                            // override message with heartbeat message 
                            logItem.Message = logItem.HearbeatMessage;
                        }
                    }

                    if (!string.IsNullOrEmpty(logItem.HearbeatIdentifier)) {
                        log4NetProperties.Add("HEARTBEATID", logItem.HearbeatIdentifier);
                    }

                    // The interval is sent whenever it is set, zero included.
                    if (logItem.HearbeatIntervalInSeconds.HasValue) {
                        log4NetProperties.Add("HEARTBEATINTERVAL", logItem.HearbeatIntervalInSeconds);
                    }



                    // Custom properties are added last under their own keys. A key already used
                    // above, such as "USERID", makes Add throw; the catch then turns that into a
                    // warning, and the entry is neither written nor counted.
                    foreach (var propertyKeyValue in logItem.Properties) {
                        log4NetProperties.Add(propertyKeyValue.Key, propertyKeyValue.Value);
                    }


                    // Register log4net thread context variables
                    log4net.ThreadContext.Properties.Clear();
                    // Clearing first drops the properties left on this thread by an earlier call,
                    // so only this entry's keys are present; it also removes any other
                    // thread-context properties set on this thread.
                    foreach (var propertyKeyValue in log4NetProperties) {
                        log4net.ThreadContext.Properties[propertyKeyValue.Key] = propertyKeyValue.Value;
                    }

                    // An enum value outside the five cases throws here and ends up as the warning
                    // in the catch.
                    switch (logType) {
                        case LogItemType.Fatal:
                            _logger.Fatal(logItem.Message, exception);
                            break;
                        case LogItemType.Error:
                            _logger.Error(logItem.Message, exception);
                            break;
                        case LogItemType.Warn:
                            _logger.Warn(logItem.Message, exception);
                            break;
                        case LogItemType.Info:
                            _logger.Info(logItem.Message, exception);
                            break;
                        case LogItemType.Debug:
                            _logger.Debug(logItem.Message, exception);
                            break;
                        default:
                            throw new Exception("LogItemType not implemented!");
                    }

                }

                // Reached only when nothing above threw, so failed calls are not counted.
                Interlocked.Increment(ref _logCount);
            }
            catch (Exception ex) {
                // Reported through log4net even when EnableLogToLog4Net is false; at this point
                // the thread-context properties may be only partly set.
                _logger.Warn("Unexpected error in VPLogger!", ex);
            }
        }


        /// <summary>
        /// Returns the live list, not a copy, so later logging and ClearLogItems change what the
        /// caller holds. It throws whenever the debug list is off, even if items were stored while
        /// it was on.
        /// </summary>
        public List<VPLogItem> GetLogItems() {
            if (UseDebugLogList) {
                return _logItems;
            }
            throw new ArgumentException("UseDebugLogList not activated!");
        }

        public void ClearLogItems() {
            if (UseDebugLogList) {
                _logItems.Clear();
                return;
            }
            throw new ArgumentException("UseDebugLogList not activated!");
        }

        public log4net.Core.ILogger Logger => _logger.Logger;

        /// <summary>
        /// Writes into the User and Entity objects held by the new params; when the registered
        /// function supplied them, these are the function's own objects.
        /// </summary>
        private LogItemParam GetEntityParams(object message, string userId, string entityId, LoggingMessageEntityType entityType, string entityName)
        {
            var logParams = VPLogManager.CreateParams();

            logParams.Message = message;
            logParams.User.UserId = userId;
            logParams.Entity.EntityId = entityId;
            logParams.Entity.EntityType = entityType;
            logParams.Entity.EntityValueName = entityName;
            return logParams;
        }
    }
}
