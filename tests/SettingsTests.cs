/*
 * Covers the static ClientConfigurationHandler. It checks how each getter picks between an
 * explicit setter, an internal setting value and the config file, which settings a section's valid
 * flag requires, and how the config folder and active configurations are resolved. It also checks
 * that Auth4ClientServiceFactory picks and keeps one client per kind depending on the
 * communication type, plus the id helpers in ConfigDefinitionsHelper and
 * LocalizationUtil.GetIPAddress. Tests that change handler state start with TestSetup.Reset,
 * because that state is shared across tests. The IP test runs in a separate AppDomain using a
 * worker request that serves chosen headers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Hosting;
using LanviTro.Auth.Client.Web.Code;
using LanviTro.Auth.Client.Web.Code.Security.Auth4;
using LanviTro.Auth.Client.Web.Configuration;
using LanviTro.Auth.Client.Web.Definitions;
using LanviTro.Auth.Shared.SharedImplementations.AuthClient;
using LanviTro.Auth.Shared.SharedImplementations.AuthContract;
using PelveTix.Auth.Client.Code.ApiClients.GraphQL;
using PelveTix.Auth.Client.Code.ApiClients.InMemory;
using PelveTix.Auth.Client.Code.ApiClients.NotImplemented;
using PelveTix.Auth.Client.Code.ApiClients.Rest;
using PelveTix.Auth.Client.Code.InMemory;
using PelveTix.Auth.Contract.ConfigEntities.Applications;
using PelveTix.Auth.Contract.ConfigEntities.Tenants;
using Xunit;

namespace LanviTro.Auth.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void Getters_TakeTheOverrideOrTheConfigAndKeepIt()
        {
            TestSetup.Reset();
            // With nothing overridden, the value comes from the test project's config file.
            Assert.Equal("CrmWeb", ClientConfigurationHandler.GetApplicationWebAppName());

            TestSetup.Reset();
            ClientConfigurationHandler.SetInternalSettingValue("ApplicationWebAppName", "Override");
            Assert.Equal("Override", ClientConfigurationHandler.GetApplicationWebAppName());
            // The first read keeps its value, so changing the internal setting afterwards has no
            // effect.
            ClientConfigurationHandler.SetInternalSettingValue("ApplicationWebAppName", "Later");
            Assert.Equal("Override", ClientConfigurationHandler.GetApplicationWebAppName());
            // An explicit setter replaces the kept value.
            ClientConfigurationHandler.SetApplicationWebAppName("Set");
            Assert.Equal("Set", ClientConfigurationHandler.GetApplicationWebAppName());
        }

        [Fact]
        public void ClearSettings_ClearsEverySection()
        {
            TestSetup.Reset();
            var helper = new AuthClientHelper(new AuthContractJsonConverter());
            ClientConfigurationHandler.SetHealthSettingsValid(true);
            ClientConfigurationHandler.SetHealthDomain("http://health");
            ClientConfigurationHandler.SetMaintenanceDomain("http://maintenance");
            ClientConfigurationHandler.SetCodeRepoBuildUser("builder");
            ClientConfigurationHandler.SetCodeRepoInfoTag("v1");
            ClientConfigurationHandler.SetCodeRepoLastCommitMessage("fix");
            ClientConfigurationHandler.SetAuthClientHelper(helper);

            // ClearSettings resets every section at once, and the helper is replaced by a new
            // instance rather than kept.
            ClientConfigurationHandler.ClearSettings();

            Assert.False(ClientConfigurationHandler.GetHealthSettingsValid());
            Assert.Equal(new string[] { null, null, null, null, null },
                new[] { ClientConfigurationHandler.GetHealthDomain(), ClientConfigurationHandler.GetMaintenanceDomain(), ClientConfigurationHandler.GetCodeRepoInfoBuildUser(), ClientConfigurationHandler.GetCodeRepoInfoTag(), ClientConfigurationHandler.GetCodeRepoLastCommitMessage() });
            Assert.NotSame(helper, ClientConfigurationHandler.GetAuthClientHelper());
        }

        /// <summary>
        /// Parsing is by name, and an unknown name such as soap or a null setting both fall back to
        /// None.
        /// </summary>
        [Theory]
        [InlineData("rest", ClientCommunicationType.Rest)]
        [InlineData("graphql", ClientCommunicationType.GraphQL)]
        [InlineData("soap", ClientCommunicationType.None)]
        [InlineData(null, ClientCommunicationType.None)]
        public void CommunicationType_IsParsedFromTheSetting(string setting, ClientCommunicationType expected)
        {
            TestSetup.Reset();
            ClientConfigurationHandler.SetInternalSettingValue("AuthCommunicationType", setting);

            Assert.Equal(expected, ClientConfigurationHandler.GetClientCommunicationType());
        }

        [Fact]
        public void ValidFlags_ThrowForTheFirstMissingSetting()
        {
            TestSetup.Reset();
            // Maintenance has its domain but no client name, so the first missing setting in that
            // section is the client name.
            ClientConfigurationHandler.SetInternalSettingValue("MaintenanceSettingsValid", "true");
            ClientConfigurationHandler.SetInternalSettingValue("MaintenanceDomain", "http://maintenance");
            // Upper-case TRUE still counts as enabled, as the health check below throws for its
            // missing domain.
            ClientConfigurationHandler.SetInternalSettingValue("HealthSettingsValid", "TRUE");
            ClientConfigurationHandler.SetInternalSettingValue("LikeableWebEnabled", "true");

            // Reading a valid flag that is true checks the section's required settings and throws
            // for the first empty one instead of returning.
            Assert.StartsWith("MaintenanceClientName in .config is empty/missing!", Assert.Throws<Exception>(() => ClientConfigurationHandler.GetMaintenanceSettingsValid()).Message);
            Assert.StartsWith("HealthDomain in .config is empty/missing!", Assert.Throws<Exception>(() => ClientConfigurationHandler.GetHealthSettingsValid()).Message);
            Assert.StartsWith("LWFetchUrl in .config is empty/missing!", Assert.Throws<Exception>(() => ClientConfigurationHandler.GetNewsSettingsValid()).Message);
        }

        [Fact]
        public void TenantAndClient_ComeFromTheActiveConfigurationFirst()
        {
            TestSetup.Reset();
            foreach (var key in new[] { "AuthTenantId", "AuthTenantName", "AuthClientId", "AuthSecret", "AuthScope" })
            {
                ClientConfigurationHandler.SetInternalSettingValue(key, "setting-" + key);
            }
            Func<string[]> values = () => new[] { ClientConfigurationHandler.GetTenantId(), ClientConfigurationHandler.GetTenantName(), ClientConfigurationHandler.GetClientId(), ClientConfigurationHandler.GetSecret(), ClientConfigurationHandler.GetScope() };

            // Without active configurations, each value is read from its internal setting.
            Assert.Equal(new[] { "setting-AuthTenantId", "setting-AuthTenantName", "setting-AuthClientId", "setting-AuthSecret", "setting-AuthScope" }, values());

            TestSetup.UseTestData();
            ClientConfigurationHandler.SetInternalSettingValue("AuthTenantId", "setting-tenant");
            // Once test data sets active configurations they win over the settings, even over
            // AuthTenantId written after them.
            Assert.Equal(new[] { TestSetup.TenantId, "Main", TestSetup.ClientId, "secret", "crm_api" }, values());
        }

        [Fact]
        public void ActiveTypes_ThrowUntilTheConfigurationsAreSet()
        {
            TestSetup.Reset();

            // Before active configurations are set, both getters throw.
            Assert.Throws<Exception>(() => ClientConfigurationHandler.GetActiveActivityTypes());
            Assert.Throws<Exception>(() => ClientConfigurationHandler.GetActiveRoleTypes());
            TestSetup.UseTestData();
            Assert.Equal("edit", ClientConfigurationHandler.GetActiveActivityTypes().Single().ClaimValue);
            Assert.Equal(2, ClientConfigurationHandler.GetActiveRoleTypes().Count());
        }

        [Fact]
        public void ConfigFolder_FallsBackToAConfigsFolderAndThrowsWhenNoneExists()
        {
            TestSetup.Reset();
            // An explicitly set folder that exists is used as it is.
            ClientConfigurationHandler.SetConfigPhysicalFolderPath(Path.GetTempPath());
            Assert.Equal(Path.GetTempPath(), ClientConfigurationHandler.GetConfigFolderFileHandlerSettings().PhysicalPath);

            TestSetup.Reset();
            ClientConfigurationHandler.SetConfigPhysicalFolderPath("/no/such/folder");
            Assert.StartsWith("ConfigPhysicalFolderPath not found! Path: ", Assert.Throws<Exception>(() => ClientConfigurationHandler.GetConfigFolderFileHandlerSettings()).Message);

            // With no folder set, the handler falls back to a configs folder one level above the
            // base directory. The folder is created here and removed in finally so other tests
            // never see it.
            var configs = new DirectoryInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../configs"));
            configs.Create();
            try
            {
                TestSetup.Reset();
                // Backslashes are turned into slashes before comparing with the directory's full
                // name.
                Assert.Equal(configs.FullName, ClientConfigurationHandler.GetConfigFolderFileHandlerSettings().PhysicalPath.Replace('\\', '/'));
            }
            finally
            {
                configs.Delete();
            }
        }

        [Fact]
        public void ConfigLists_HoldTheConfigsEntries()
        {
            // Entries come from the test project's config file, read without any override.
            Assert.Equal("sample-value", ClientConfigurationHandler.GetAppSettingInfos().Single(x => x.Name == "SampleSetting").Value);
            var connectionString = ClientConfigurationHandler.GetConnectionStrings().Single(x => x.Name == "MainDb");
            Assert.Equal("System.Data.SqlClient", connectionString.ProviderName);
            Assert.StartsWith("Server=db.local;", connectionString.ConnectionString);
        }

        [Fact]
        public void Factory_CreatesAndKeepsTheClientOfEachKind()
        {
            TestSetup.UseTestData();
            // The factory returns the same instance on each call for a given kind.
            Assert.Same(Auth4ClientServiceFactory.CreateClientAuthService(), Auth4ClientServiceFactory.CreateClientAuthService());
            Assert.IsType<InMemoryClientAuthService>(Auth4ClientServiceFactory.CreateClientAuthService());
            Assert.IsType<InMemoryClientReportSystemInfoService>(Auth4ClientServiceFactory.CreateClientReportInfoService());
            Assert.IsType<InMemoryClientHealthService>(Auth4ClientServiceFactory.CreateClientHealthService());

            TestSetup.Reset();
            ClientConfigurationHandler.SetClientCommunicationType(ClientCommunicationType.GraphQL);
            // The GraphQL client is created once an auth server URL is set.
            ClientConfigurationHandler.SetAuthServerUrl("http://127.0.0.1:1");
            Assert.IsType<GraphQLClientAuthService>(Auth4ClientServiceFactory.CreateClientAuthService());

            TestSetup.Reset();
            ClientConfigurationHandler.SetClientCommunicationType(ClientCommunicationType.Rest);
            // Under Rest with only the health section made valid, health gets the Rest client.
            // Maintenance, news, logging and report get NotImplemented clients.
            ClientConfigurationHandler.SetHealthSettingsValid(true);
            Assert.IsType<RestClientAuthService>(Auth4ClientServiceFactory.CreateClientAuthService());
            Assert.Same(Auth4ClientServiceFactory.CreateClientHealthService(), Auth4ClientServiceFactory.CreateClientHealthService());
            Assert.IsType<RestClientHealthService>(Auth4ClientServiceFactory.CreateClientHealthService());
            Assert.IsType<NotImplementedClientMaintenanceService>(Auth4ClientServiceFactory.CreateClientMaintenanceService());
            Assert.IsType<NotImplementedClientNewsService>(Auth4ClientServiceFactory.CreateClientNewsService());
            Assert.IsType<NotImplementedClientLoggingService>(Auth4ClientServiceFactory.CreateClientLoggingService());
            Assert.IsType<NotImplementedClientReportSystemInfoService>(Auth4ClientServiceFactory.CreateClientReportInfoService());
        }

        [Fact]
        public void ConfigDefinitionsHelper_BuildsPrefixes()
        {
            // Trace: c1_crm_app_main splits into four parts, and the first two plus
            // ApplicationRole_ give c1_crm_ApplicationRole_. A three-part id throws.
            Assert.Equal("c1_crm_ApplicationRole_", ConfigDefinitionsHelper.GetRoleIdPrefixFromApplicationId("c1_crm_app_main"));
            Assert.Throws<Exception>(() => ConfigDefinitionsHelper.GetRoleIdPrefixFromApplicationId("c1_crm_app"));
            // The claim type prefix is the lower-cased name followed by an underscore.
            Assert.Equal("sales_", ConfigDefinitionsHelper.GetClaimTypePrefix("Sales"));
        }

        [Fact]
        public void TransformToValidIds_MatchesShortIdsBySuffix()
        {
            var application = TestSetup.Application();
            // Wraps one activity with one role in a list and transforms it against the test
            // application's activities and roles.
            Func<string, string, List<ActivityRolesConfig>> transform = (activityId, roleId) => ConfigDefinitionsHelper.TransformToValidIds(
                new List<ActivityRolesConfig> { new ActivityRolesConfig { ActivityId = activityId, RoleIds = new List<string> { roleId } } }, application.Activities, application.Roles);

            // Short ids are matched to full ids by suffix, so edit becomes c1_crm_activity_edit
            // and reader becomes c1_crm_ApplicationRole_reader.
            var result = transform("edit", "reader").Single();
            Assert.Equal("c1_crm_activity_edit", result.ActivityId);
            Assert.Equal(new[] { "c1_crm_ApplicationRole_reader" }, result.RoleIds);
            // An id that matches no activity or role throws, and the message says which kind was
            // not found.
            Assert.Contains("contains an activity not refered", Assert.Throws<Exception>(() => transform("delete", "reader")).Message);
            Assert.Contains("contains a role not refered", Assert.Throws<Exception>(() => transform("edit", "owner")).Message);
        }

        /// <summary>
        /// A hosting worker request that serves headers and a remote address from a dictionary, so
        /// an HttpContext and its Request can be built without a web server.
        /// </summary>
        private class HeaderWorkerRequest : SimpleWorkerRequest
        {
            private readonly Dictionary<string, string> _headers;
            private readonly string _remoteAddress;

            /// <summary>
            /// The base call gives an application path of /, the temp folder as physical path, an
            /// empty query and a throwaway writer for output.
            /// </summary>
            public HeaderWorkerRequest(Dictionary<string, string> headers, string remoteAddress)
                : base("/", Path.GetTempPath(), "default.aspx", "", new StringWriter())
            {
                _headers = headers;
                _remoteAddress = remoteAddress;
            }

            public override string GetRemoteAddress()
            {
                return _remoteAddress;
            }

            public override string GetKnownRequestHeader(int index)
            {
                string value;
                // Known headers are stored by name, so the index is turned back into its name
                // before the lookup. An absent header gives null.
                return _headers.TryGetValue(GetKnownRequestHeaderName(index), out value) ? value : null;
            }

            public override string[][] GetUnknownRequestHeaders()
            {
                // Only headers with no known index are reported as unknown, so no header is served
                // through both paths.
                return _headers.Where(x => GetKnownRequestHeaderIndex(x.Key) < 0).Select(x => new[] { x.Key, x.Value }).ToArray();
            }
        }

        /// <summary>
        /// Static, so the delegate passed to DoCallBack needs no test-class instance in the other
        /// domain. Results go back as a string array stored under the addresses key.
        /// </summary>
        private static void ReadIPAddresses()
        {
            Func<Dictionary<string, string>, string, string> address = (headers, remote) =>
                LocalizationUtil.GetIPAddress(new HttpContext(new HeaderWorkerRequest(headers, remote)).Request);

            // Cases in order: CF-CONNECTING-IP wins over X-Forwarded-For, and the first entry of a
            // comma-separated X-Forwarded-For is taken. With no headers the remote address is
            // used, and the IPv6 loopback is reported as 127.0.0.1.
            AppDomain.CurrentDomain.SetData("addresses", new[]
            {
                address(new Dictionary<string, string> { { "CF-CONNECTING-IP", "203.0.113.9" }, { "X-Forwarded-For", "198.51.100.1" } }, "10.0.0.1"),
                address(new Dictionary<string, string> { { "X-Forwarded-For", "198.51.100.1, 10.0.0.2" } }, "10.0.0.1"),
                address(new Dictionary<string, string>(), "10.0.0.1"),
                address(new Dictionary<string, string>(), "::1")
            });
        }

        /// <summary>
        /// Runs in its own AppDomain, since an HttpContext switches the domain's configuration to
        /// web.config.
        /// </summary>
        [Fact]
        public void GetIPAddress_PrefersTheProxyHeaders()
        {
            // The new domain reuses this domain's setup information, so it resolves assemblies
            // from the same base directory.
            var domain = AppDomain.CreateDomain("http", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.DoCallBack(ReadIPAddresses);
                // The array is read back from the other domain in the same order as the cases.
                Assert.Equal(new[] { "203.0.113.9", "198.51.100.1", "10.0.0.1", "127.0.0.1" }, (string[])domain.GetData("addresses"));
            }
            finally
            {
                // Unloading in finally drops the domain even when an assertion fails.
                AppDomain.Unload(domain);
            }
        }
    }
}
