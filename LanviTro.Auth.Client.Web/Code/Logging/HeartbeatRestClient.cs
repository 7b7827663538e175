/*
 * Sends heartbeat messages about this application to a logging service without blocking the
 * caller. Each Heartbeat call hands work to the thread pool. There a HeartbeatMessage is built
 * from values the constructor read from configuration, placed on a ProcessingHeartbeatQueue, and a
 * send is triggered; the queue then delivers messages on its own worker. The queue reports
 * progress through InternalLogHeartbeat, which appends lines to a text file only while DebugMode
 * is on. HeartbeatInternal catches every exception on this path, so a Heartbeat call does not pass
 * failures on to its caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using PelveTix.Auth.Client.Models.Logging;
using LanviTro.Auth.Client.Web.Configuration;
using LanviTro.Auth.Client.Web.Code.Security.Auth4;

namespace LanviTro.Auth.Client.Web.Code.Logging
{
    public class HeartbeatRestClient: IHeartbeatClient
    {
        private readonly string _applicationName;
        /// <summary>
        /// Static, so file writes from every client instance in the process are serialized on one
        /// lock, not just the writes of one instance.
        /// </summary>
        private static readonly object DebugLogHeartbeatLock = new object();
        /// <summary>
        /// Created once in the constructor with a cap of 100 messages, and shared by all heartbeats
        /// from this instance.
        /// </summary>
        private ProcessingHeartbeatQueue _processingHeartbeatQueue;
        private const string VpMonitorPassword = "<monitor-password>";
        public bool DebugMode { get; set; }
        public string DebugLogFilePath { get; set; }

        /// <summary>
        /// These static fields are assigned by every constructor call and read when a queued work
        /// item runs, so all instances send the most recently configured tenant, application id and
        /// friendly name.
        /// </summary>
        private static string _tenantId;
        private static string _applicationId;
        private static string _friendlyApplicationName;


        public HeartbeatRestClient()
        {
            // A null setting leaves DebugMode at its default of false, so debug logging stays off
            // unless configuration turns it on.
            var loggingDebugMode = ClientConfigurationHandler.GetLoggingDebugMode();
            if (loggingDebugMode != null)
            {
                DebugMode = (bool)loggingDebugMode;
            }

            // The property is still unset during construction, so the default file beside the
            // application base directory is always chosen here; callers may replace it through the
            // setter afterwards.
            if (String.IsNullOrEmpty(DebugLogFilePath))
            {
                var path = System.IO.Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory);
                DebugLogFilePath = Path.Combine(path, "RestAppenderLog4NetDebugHeartbeat_LOG.txt");
            }

            var clientLoggingService = Auth4ClientServiceFactory.CreateClientLoggingService();

            // InternalLogHeartbeat becomes the queue's log callback; once 100 messages are
            // waiting, the queue drops its oldest message to make room.
            _processingHeartbeatQueue = new ProcessingHeartbeatQueue(InternalLogHeartbeat, 100, clientLoggingService);
            _applicationName = ClientConfigurationHandler.GetLoggingApplicationName();


            _tenantId = ClientConfigurationHandler.GetTenantId();
            _applicationId = ClientConfigurationHandler.GetApplicationId();
            _friendlyApplicationName = ClientConfigurationHandler.GetFriendlyApplicationName();
        }

        public void Heartbeat()
        {
            // Sends a heartbeat with empty additional information and no identifier or interval.
            HeartbeatInternal(string.Empty);
        }

        public void Heartbeat(string additionalInfo, string identifier = null, int? intervalInSeconds = null)
        {
            HeartbeatInternal(additionalInfo, identifier, intervalInSeconds);
        }

        public void HeartbeatInternal(string additionalInfo, string identifier = null, int? intervalInSeconds = null)
        {
            try
            {
                // The caller returns at once, because building, enqueueing and triggering happen
                // on a pool thread. Message fields are read when that thread runs, so both
                // timestamps record build time rather than call time.
                ThreadPool.QueueUserWorkItem(o =>
                {
                    try
                    {                                          
                        try
                        {
                            HeartbeatMessage heartbeatMessage = new HeartbeatMessage()
                            {
                                ApplicationName = _applicationName,
                                AdditionalInformation = additionalInfo,
                                SecretVPMonitorPassword = VpMonitorPassword,
                                TenantIds = new List<string>() { _tenantId },
                                ApplicationId = _applicationId,
                                ApplicationType = PelveTix.Auth.Client.Types.SystemApplicationType.ApiAuth4,
                                FriendlyAppName = _friendlyApplicationName,
                                Identifier = identifier,
                                HearbeatMessageDate = DateTime.Now,
                                IntervalInSeconds = intervalInSeconds,
                                HearbeatMessageUtcDate = DateTime.UtcNow
                            };
                            
                            // The message is enqueued before the send is triggered.
                            // SendHeartbeatsFromQueue starts a worker only when none is running,
                            // and a worker that is still looping picks this message up from the
                            // queue.
                            _processingHeartbeatQueue.Enqueue(heartbeatMessage);
                            _processingHeartbeatQueue.SendHeartbeatsFromQueue();

                            //lets not hammer down processing threads - since only 1 needed - put sleep before processing next frame
                            Thread.Sleep(750);
                        }
                        catch (Exception)
                        {
                           //lets do nothing in case of exceptions                           
                        }
                    }
                    finally
                    {
                        //lets not hammer down processing threads - since only 1 needed - put sleep before processing next frame
                        Thread.Sleep(750);
                    }

                    
                });
            }
            catch (Exception)
            {
                //lets do nothing in case of exceptions
            }
        }

        /// <summary>
        /// Log callback for the queue. It writes nothing unless DebugMode is on; otherwise it
        /// appends one line with a timestamp to the minute, the message and, when present, the
        /// exception text. Write failures are ignored because the queue calls this from its own
        /// catch blocks, where a throw would escape them.
        /// </summary>
        private void InternalLogHeartbeat(string message, Exception ex = null)
        {
            if (DebugMode)
            {
                lock (DebugLogHeartbeatLock)
                {
                    try
                    {
                        // Passing true opens the file in append mode and creates it when it is
                        // missing, so lines accumulate across calls.
                        using (StreamWriter streamWriter = new StreamWriter(DebugLogFilePath, true))
                        {
                            var datetime = DateTime.Now.ToString("yyyy-MM-dd HH:mm");

                            if (ex != null)
                            {
                                streamWriter.WriteLine("{0} - {1} - {2}", datetime, message, ex);
                            }
                            else
                            {
                                streamWriter.WriteLine("{0} - {1}", datetime, message);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        //lets do nothing in case of exceptions - the queue calls this from its own catch
                    }
                }
            }
        }
    }
}
