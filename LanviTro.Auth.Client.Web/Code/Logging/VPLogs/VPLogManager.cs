/*
 * Static factory and cache for IVPLog loggers. Each GetLogger overload searches a shared list for
 * an entry with the same key fields and, on a miss, creates and stores a VPLogger, so repeated
 * calls with one key return one instance; while the null-logger switch is on, each call returns a
 * new VPNullLogger and nothing is cached. Configure sets that switch, so loggers requested before
 * it runs are real VPLoggers. CreateParams builds LogItemParam values on top of the defaults from
 * RegisterCurrentUserApplyFunc.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanviTro.Auth.Client.Web.Code.Logging.VPLogs.Models;

namespace LanviTro.Auth.Client.Web.Code.Logging.VPLogs
{
    public class VPLogManager
    {
        /// <summary>
        /// Gains one entry per distinct key and is never pruned; every read and write happens under
        /// Locker, so two threads asking for the same new key get the same logger.
        /// </summary>
        private static readonly List<VPLogHandlerItem> LoggerHandlerList = new List<VPLogHandlerItem>();
        private static readonly object Locker = new Object();



        /// <summary>
        /// Every GetLogger reads this without the lock; once it is true, new requests get
        /// VPNullLogger instances, but loggers handed out earlier keep working as before.
        /// </summary>
        private static bool _useNullLogger = false;



        public static IVPLog GetLogger(string name) {
            if (_useNullLogger) {
                return new VPNullLogger();
            }
            lock (Locker) {
                // Only entries without a repository match, so the same name asked for with and
                // without a repository is cached separately.
                var foundItem = LoggerHandlerList.FirstOrDefault(x => x.Repository == null && x.Name == name);
                if (foundItem == null) {
                    foundItem = new VPLogHandlerItem() { Name = name, Logger = new VPLogger(name) };
                    LoggerHandlerList.Add(foundItem);
                }

                return foundItem.Logger;
            }
        }

        public static IVPLog GetLogger(Type type) {
            if (_useNullLogger) {
                return new VPNullLogger();
            }
            lock (Locker) {
                // Entries created with an assembly or a repository are excluded, which keeps this
                // slot apart from the two-argument overloads for the same type.
                var foundItem = LoggerHandlerList.FirstOrDefault(x => x.Repository == null && x.Assembly == null && x.Type == type);
                if (foundItem == null) {
                    foundItem = new VPLogHandlerItem() { Type = type, Logger = new VPLogger(type) };
                    LoggerHandlerList.Add(foundItem);
                }

                return foundItem.Logger;
            }
        }

        public static IVPLog GetLogger(string repository, Type type) {
            if (_useNullLogger) {
                return new VPNullLogger();
            }
            lock (Locker) {
                // Name and Assembly are not compared, so a null repository can return the logger
                // created by GetLogger(Type) or by the assembly overload for the same type.
                var foundItem = LoggerHandlerList.FirstOrDefault(x => x.Repository == repository && x.Type == type);
                if (foundItem == null) {
                    foundItem = new VPLogHandlerItem() { Repository = repository, Type = type, Logger = new VPLogger(repository, type) };
                    LoggerHandlerList.Add(foundItem);
                }

                return foundItem.Logger;
            }
        }

        public static IVPLog GetLogger(string repository, string name) {
            if (_useNullLogger) {
                return new VPNullLogger();
            }
            lock (Locker) {
                // With a null repository, this also matches an entry made by GetLogger(string
                // name) for the same name.
                var foundItem = LoggerHandlerList.FirstOrDefault(x => x.Repository == repository && x.Name == name);
                if (foundItem == null) {
                    foundItem = new VPLogHandlerItem() { Repository = repository, Name = name, Logger = new VPLogger(repository, name) };
                    LoggerHandlerList.Add(foundItem);
                }

                return foundItem.Logger;
            }
        }

        public static IVPLog GetLogger(System.Reflection.Assembly repositoryAssembly, Type type) {
            if (_useNullLogger) {
                return new VPNullLogger();
            }
            lock (Locker) {
                // Only the assembly reference and the type are compared.
                var foundItem = LoggerHandlerList.FirstOrDefault(x => x.Assembly == repositoryAssembly && x.Type == type);
                if (foundItem == null) {
                    foundItem = new VPLogHandlerItem() { Assembly = repositoryAssembly, Type = type, Logger = new VPLogger(repositoryAssembly, type) };
                    LoggerHandlerList.Add(foundItem);
                }

                return foundItem.Logger;
            }
        }



        /// <summary>
        /// An explicit argument wins. With null, the app setting is read, and if the setting is
        /// absent the switch keeps its current value. Parsing uses bool.TryParse, so "true" or
        /// "False" work, while a value such as "1" throws after TryParse has already set the switch
        /// to false.
        /// </summary>
        public static void Configure(bool? useNullLogger = null) {
            if (useNullLogger == null) {
                var useNullLoggerString =
                    System.Configuration.ConfigurationManager.AppSettings[
                        "FenteVia.MonitoringServices.UseNullLogger"];
                if (useNullLoggerString != null) {
                    var parseResult = bool.TryParse(useNullLoggerString, out _useNullLogger);
                    if (!parseResult) {
                        throw new ArgumentException("FenteVia.MonitoringServices.UseNullLogger must be a boolean!");
                    }
                }
            }
            else {
                _useNullLogger = useNullLogger.GetValueOrDefault();
            }
            

            if (_useNullLogger == false) {
                // Real logging only: loads the log4net settings from the application
                // configuration, then clears log4net's global context properties.
                log4net.Config.XmlConfigurator.Configure();
                log4net.GlobalContext.Properties.Clear();
            }
        }



        /// <summary>
        /// Non-null arguments replace the defaults from the LogItemParam constructor, and null
        /// arguments leave them. Example: CreateParams("saved", user: u) gives Message "saved" and
        /// User u, while Entity, Entity2, Url and Properties stay as the registered function or the
        /// constructor set them.
        /// </summary>
        public static LogItemParam CreateParams(object message = null, LogItemUser user = null,
            LogItemEntity entity = null, LogItemEntity entity2 = null, LogItemUrl url = null, Dictionary<string, object> properties = null,
            string additionalInformation = null, string heartbeatMessage = null)
        {
            var newLogItemParam = new LogItemParam();

            if (message != null) {
                newLogItemParam.Message = message;
            }

            if (additionalInformation != null) {
                newLogItemParam.AdditionalInformation = additionalInformation;
            }

            if (heartbeatMessage != null) {
                newLogItemParam.HeartbeatMessage = heartbeatMessage;
            }

            if (user != null) {
                newLogItemParam.User = user;
            }

            if (entity != null) {
                newLogItemParam.Entity = entity;
            }

            if (entity2 != null) {
                newLogItemParam.Entity2 = entity2;
            }

            if (url != null) {
                newLogItemParam.Url = url;
            }

            if (properties != null) {
                newLogItemParam.Properties = properties;
            }



            return newLogItemParam;
        }



        /// <summary>
        /// Each LogItemParam constructor calls this, so it runs once per log call; the param uses
        /// the returned objects by reference. When it is unset, params start with empty objects.
        /// </summary>
        public static Func<LogItemCustomParam> RegisterCurrentUserApplyFunc { get; set; }
    }
}
