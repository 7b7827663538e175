/*
 * Tests of the heartbeat clients that the factory creates and of the queue they send through. Each
 * client test first calls UseHeartbeatSettings, because the settings are static and shared between
 * tests. The REST test starts a JsonListener and checks the posted message and its path. It also
 * reads the client's debug log file to learn when the worker has emptied the queue. The queue
 * tests build ProcessingHeartbeatQueue directly with an InMemoryClientLoggingService, so nothing
 * goes over the network.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using LanviTro.Auth.Client.Web.Code.Logging;
using LanviTro.Auth.Client.Web.Code.Security.Auth4;
using LanviTro.Auth.Client.Web.Configuration;
using Newtonsoft.Json;
using PelveTix.Auth.Client.Code.ApiClients.InMemory;
using PelveTix.Auth.Client.Models.Logging;
using Xunit;

namespace LanviTro.Auth.Tests
{
    public class HeartbeatTests
    {
        /// <summary>
        /// Resets the shared setup before setting any value, so nothing from an earlier test leaks
        /// in. endpointUrl stays null for the Test type, which posts nowhere.
        /// </summary>
        private static void UseHeartbeatSettings(ClientCommunicationType type, string endpointUrl = null)
        {
            TestSetup.Reset();
            ClientConfigurationHandler.SetClientCommunicationType(type);
            ClientConfigurationHandler.SetLoggingEndPointUrl(endpointUrl);
            ClientConfigurationHandler.SetLoggingApplicationName("Crm");
            ClientConfigurationHandler.SetApplicationId("c1_crm_app_main");
            ClientConfigurationHandler.SetFriendlyApplicationName("Crm web");
            ClientConfigurationHandler.SetInternalSettingValue("AuthTenantId", TestSetup.TenantId);
        }

        [Fact]
        public void Heartbeat_IsPostedToTheMonitoringEndpoint()
        {
            using (var listener = new JsonListener())
            {
                UseHeartbeatSettings(ClientCommunicationType.Rest, listener.Url + "heartbeat");
                ClientConfigurationHandler.SetLoggingDebugMode(true);
                // The cast only succeeds if the factory returns the REST client for
                // ClientCommunicationType.Rest. A temp file is used as the debug log so the test
                // can read what the worker wrote.
                var client = (HeartbeatRestClient)Auth4ClientServiceFactory.CreateHeartbeatClient();
                client.DebugLogFilePath = Path.GetTempFileName();

                // By the assertions below, these arguments become AdditionalInformation,
                // Identifier and IntervalInSeconds in the posted message.
                client.Heartbeat("alive", "node-1", 30);

                // Sending happens off the test thread, so the test polls the listener instead of
                // checking at once.
                Assert.True(listener.WaitFor(1));
                var message = JsonConvert.DeserializeObject<HeartbeatMessage>(listener.Requests.Single().Value);
                // The endpoint was the listener URL plus "heartbeat", so the recorded absolute
                // path is "/heartbeat".
                Assert.Equal("/heartbeat", listener.Requests.Single().Key);
                Assert.Equal(new[] { "Crm", "alive", "c1_crm_app_main", "Crm web", "node-1" },
                    new[] { message.ApplicationName, message.AdditionalInformation, message.ApplicationId, message.FriendlyAppName, message.Identifier });
                Assert.Equal(new[] { TestSetup.TenantId }, message.TenantIds);
                Assert.Equal(30, message.IntervalInSeconds);
                // Polls for at most 50 × 100 ms = 5 seconds for the line the worker writes once
                // the queue is drained.
                for (var i = 0; i < 50 && !File.ReadAllText(client.DebugLogFilePath).Contains("no more items"); i++)
                {
                    Thread.Sleep(100);
                }
                Assert.Contains("HearbeatQueue no more items in queue!", File.ReadAllText(client.DebugLogFilePath));
                File.Delete(client.DebugLogFilePath);

                // A debug log that can't be written stops neither this worker nor the next one.
                client.DebugLogFilePath = Path.GetTempPath();
                // The listener keeps every request since it started, so the counts passed to
                // WaitFor are running totals: 2 here means one more post after the first.
                client.Heartbeat("first");
                Assert.True(listener.WaitFor(2));
                // The pause lets the first worker end before the second heartbeat, so the second
                // post is handled by a new worker.
                Thread.Sleep(500);
                client.Heartbeat("second");
                Assert.True(listener.WaitFor(3));
            }
        }

        [Fact]
        public void CreateHeartbeatClient_DependsOnTheCommunicationType()
        {
            // Only the returned type is checked and nothing is sent. For GraphQL the address
            // therefore needs no server behind it.
            UseHeartbeatSettings(ClientCommunicationType.Test);
            Assert.IsType<HeartbeatTestClient>(Auth4ClientServiceFactory.CreateHeartbeatClient());

            UseHeartbeatSettings(ClientCommunicationType.GraphQL, "http://127.0.0.1:1/");
            Assert.IsType<HeartbeatRestClient>(Auth4ClientServiceFactory.CreateHeartbeatClient());
        }

        [Fact]
        public void HeartbeatRestClient_UnderTestSendsToTheInMemoryLoggingService()
        {
            UseHeartbeatSettings(ClientCommunicationType.Test);

            // The client is built directly, not by the factory. Under the Test type, the assertion
            // expects it to deliver to the factory's shared in-memory logging service.
            new HeartbeatRestClient().Heartbeat("alive");

            var sent = Auth4ClientServiceFactory._inMemoryClientLoggingService.HeartbeatMessages;
            // Polls for up to five seconds, since delivery is not finished when Heartbeat returns.
            for (var i = 0; i < 50 && sent.Count == 0; i++)
            {
                Thread.Sleep(100);
            }
            Assert.Equal("alive", sent.Single().AdditionalInformation);
        }

        [Fact]
        public void Queue_DropsTheOldestWhenFullAndDequeuesWhatItHolds()
        {
            var log = new List<string>();
            // Capacity is 2, and warnings go into the log list so the test can assert on them.
            var queue = new ProcessingHeartbeatQueue((message, exception) => log.Add(message), 2, new InMemoryClientLoggingService());

            foreach (var identifier in new[] { "1", "2", "3" })
            {
                queue.Enqueue(new HeartbeatMessage { Identifier = identifier });
            }

            // The third Enqueue finds the queue full, drops the oldest item ("1") and logs exactly
            // one warning.
            Assert.Equal(2, queue.Count);
            Assert.Equal("Queue contains more then 2 items. Dequeue one item before Enqueue!", log.Single());
            // Asking for 5 when 2 are held yields just those 2, oldest first. An empty queue then
            // yields an empty sequence, not an error.
            Assert.Equal(new[] { "2", "3" }, queue.DequeueList(5).Select(x => x.Identifier));
            Assert.Empty(queue.DequeueList(1));
        }

        [Fact]
        public void Queue_ReportsTheNumberOfSendsWhenFinished()
        {
            var service = new InMemoryClientLoggingService();
            var queue = new ProcessingHeartbeatQueue((message, exception) => { }, 10, service);
            var finished = new ManualResetEvent(false);
            var sends = 0;
            // The action gets the number of messages sent. The event lets the test wait, because
            // the action may run on another thread.
            queue.AddSendFinishedAction(count => { sends = count; finished.Set(); });
            queue.Enqueue(new HeartbeatMessage { Identifier = "1" });
            queue.Enqueue(new HeartbeatMessage { Identifier = "2" });

            queue.SendHeartbeatsFromQueue();

            Assert.True(finished.WaitOne(10000));
            Assert.Equal(2, sends);
            // Messages reach the service in the order they were enqueued.
            Assert.Equal(new[] { "1", "2" }, service.HeartbeatMessages.Select(x => x.Identifier));
        }
    }
}
