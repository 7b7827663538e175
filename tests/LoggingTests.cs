/*
 * Tests of VPLogManager and its loggers. Each test sends log4net output to a MemoryAppender and
 * inspects the rendered events and their properties. They cover how log parameters and heartbeats
 * become event properties and how the in-memory debug list works. They also cover which loggers
 * are cached or handed out as null loggers, how Configure checks its setting, and the registered
 * current-user function. The manager keeps static state, so tests that change it restore it in
 * finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanviTro.Auth.Client.Web.Code.Logging.VPLogs;
using LanviTro.Auth.Client.Web.Code.Logging.VPLogs.Models;
using log4net.Appender;
using log4net.Core;
using PelveTix.Auth.Client.Models.Logging;
using Xunit;

namespace LanviTro.Auth.Tests
{
    public class LoggingTests
    {
        private static MemoryAppender UseMemoryAppender()
        {
            // Turns null loggers off first, so GetLogger returns loggers that really write. The
            // reset then removes appenders from earlier tests, so this appender sees only this
            // test's events.
            VPLogManager.Configure(false);
            log4net.LogManager.ResetConfiguration();
            var appender = new MemoryAppender();
            log4net.Config.BasicConfigurator.Configure(appender);
            return appender;
        }

        [Fact]
        public void VPLogger_WritesTheEntryWithItsProperties()
        {
            var appender = UseMemoryAppender();
            var logger = VPLogManager.GetLogger("LoggingTests.Entry");

            // The parameters are a user, two entities, a URL, custom values and additional
            // information. The last argument, the exception, is null.
            logger.Warn(VPLogManager.CreateParams("saved",
                new LogItemUser { UserId = "u1", UserName = "alice" },
                new LogItemEntity { EntityId = "e1", EntityType = LoggingMessageEntityType.Others, EntityTypeName = "Invoice", EntityValueName = "INV-1" },
                new LogItemEntity { EntityId = "e2", EntityType = LoggingMessageEntityType.Vendor },
                new LogItemUrl { RawUrl = "/invoices/1", AbsoluteUri = "http://crm.example.org/invoices/1" },
                new Dictionary<string, object> { { "Amount", 5 } }, "more"), null);
            logger.Heartbeat("beat", "node-1", 30);

            var events = appender.GetEvents();
            Assert.Equal(Level.Warn, events[0].Level);
            Assert.Equal("saved", events[0].RenderedMessage);
            // Properties of the second entity get a "2" suffix. ENTITYTYPENAME2 is expected to be
            // "Vendor" even though no type name was given, so the name of the entity type stands
            // in. Custom values keep their own keys, such as "Amount".
            var expected = new Dictionary<string, object>
            {
                { "USERID", "u1" }, { "USERNAME", "alice" }, { "ENTITYID", "e1" }, { "ENTITYTYPE", LoggingMessageEntityType.Others },
                { "ENTITYTYPENAME", "Invoice" }, { "ENTITYVALUENAME", "INV-1" }, { "ENTITYID2", "e2" }, { "ENTITYTYPE2", LoggingMessageEntityType.Vendor },
                { "ENTITYTYPENAME2", "Vendor" }, { "RAWURL", "/invoices/1" }, { "ABSOLUTEURI", "http://crm.example.org/invoices/1" },
                { "ADDITIONALINFORMATION", "more" }, { "Amount", 5 }
            };
            // Only the listed keys are checked; any extra properties on the event are allowed.
            Assert.All(expected, x => Assert.Equal(x.Value, events[0].Properties[x.Key]));
            Assert.Equal("beat", events[1].RenderedMessage);
            Assert.Equal(new object[] { "beat", "node-1", 30 }, new[] { events[1].Properties["HEARTBEAT"], events[1].Properties["HEARTBEATID"], events[1].Properties["HEARTBEATINTERVAL"] });
            // The heartbeat event carries no user, so properties from the earlier call must not
            // carry over.
            Assert.Null(events[1].Properties["USERID"]);
        }

        [Fact]
        public void LogCustomer_UsesTheCustomerEntityType()
        {
            var appender = UseMemoryAppender();
            var logger = VPLogManager.GetLogger("LoggingTests.Customer");
            logger.UseDebugLogList = true;

            logger.LogCustomer(LogItemType.Info, "updated", "u1", "c7", "Acme");

            // The debug list and the log4net event are both expected to carry the Customer entity
            // type.
            Assert.Equal(LoggingMessageEntityType.Customer, logger.GetLogItems().Single().LogItem.Entity.EntityType);
            Assert.Equal("Customer", appender.GetEvents().Single().Properties["ENTITYTYPENAME"]);
        }

        [Fact]
        public void GetLogItems_KeepsEntriesOnlyWithTheDebugList()
        {
            UseMemoryAppender();
            var logger = VPLogManager.GetLogger(typeof(LoggingTests));
            logger.UseDebugLogList = false;

            // Reading the list while it is disabled throws with exactly this message.
            Assert.Equal("UseDebugLogList not activated!", Assert.Throws<ArgumentException>(() => logger.GetLogItems()).Message);

            logger.UseDebugLogList = true;
            // With log4net output off, the entry should still reach the debug list.
            logger.EnableLogToLog4Net = false;
            // The logger for this type may be cached from another test, so old entries are cleared
            // first.
            logger.ClearLogItems();
            logger.Error("failed");
            Assert.Equal("failed", logger.GetLogItems().Single().LogItem.Message);
        }

        [Fact]
        public void GetLogger_CachesOneLoggerPerKeyOrGivesNewNullLoggers()
        {
            VPLogManager.Configure(false);
            // A given name, or a given assembly and type, is expected to return the same cached
            // instance every time.
            Assert.Same(VPLogManager.GetLogger("LoggingTests.Cache"), VPLogManager.GetLogger("LoggingTests.Cache"));
            Assert.NotSame(VPLogManager.GetLogger("LoggingTests.Cache"), VPLogManager.GetLogger("LoggingTests.Other"));
            Assert.Same(VPLogManager.GetLogger(typeof(LoggingTests).Assembly, typeof(string)), VPLogManager.GetLogger(typeof(LoggingTests).Assembly, typeof(string)));

            try
            {
                // In null-logger mode every call returns a new instance. It drops messages, and
                // its list is empty rather than throwing.
                VPLogManager.Configure(true);
                var nullLogger = VPLogManager.GetLogger("LoggingTests.Cache");
                Assert.True(nullLogger.IsNullLogger);
                Assert.NotSame(nullLogger, VPLogManager.GetLogger("LoggingTests.Cache"));
                nullLogger.Info("dropped");
                Assert.Empty(nullLogger.GetLogItems());
            }
            finally
            {
                // Restores normal loggers even if an assertion fails, because the mode is shared
                // by all tests.
                VPLogManager.Configure(false);
            }
        }

        [Fact]
        public void Configure_RejectsAUseNullLoggerThatIsNotABoolean()
        {
            // The parameterless overload reads the setting named in the message. This test passes
            // only while the test environment gives that setting no boolean value.
            var error = Assert.Throws<ArgumentException>(() => VPLogManager.Configure());
            Assert.Equal("FenteVia.MonitoringServices.UseNullLogger must be a boolean!", error.Message);
        }

        [Fact]
        public void CreateParams_StartsFromTheRegisteredCurrentUser()
        {
            var appender = UseMemoryAppender();
            try
            {
                // Logging with no explicit parameters should start from the user this function
                // returns.
                VPLogManager.RegisterCurrentUserApplyFunc = () => new LogItemCustomParam { User = new LogItemUser { UserId = "u9", UserName = "current" } };

                VPLogManager.GetLogger("LoggingTests.Current").Info("hello");

                Assert.Equal("u9", appender.GetEvents().Single().Properties["USERID"]);
            }
            finally
            {
                // Clears the static function so later tests log without a current user.
                VPLogManager.RegisterCurrentUserApplyFunc = null;
            }
        }
    }
}
