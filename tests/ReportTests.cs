/*
 * Drives ClientReportSendInfoService.SendInfo end to end against the static
 * ClientConfigurationHandler state and checks the report contract it builds. Each test first
 * resets that state through UseReportSettings, which fills every report setting with valid values,
 * and then breaks or varies one piece to see the outcome. With the Test communication type the
 * built message lands in the in-memory report service kept by Auth4ClientServiceFactory, while
 * with Rest it goes over HTTP to JsonListener instances. Section reads one named item of the
 * contract back as its settings dictionary.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using LanviTro.Auth.Client.Web.Code.Security.Auth4;
using LanviTro.Auth.Client.Web.Configuration;
using LanviTro.Auth.Client.Web.Services;
using Newtonsoft.Json;
using PelveTix.Auth.Client.Models.ReportInfos;
using PelveTix.Auth.Client.Types;
using Xunit;

namespace LanviTro.Auth.Tests
{
    public class ReportTests
    {
        /// <summary>
        /// Resets all handler state before setting anything, so overrides from an earlier test
        /// cannot leak in. The communication type is set before the settings, and each pair is
        /// written as an internal setting value keyed by name. The domain parameter lets Rest tests
        /// point the main report server at a local listener.
        /// </summary>
        private static void UseReportSettings(ClientCommunicationType type, string domain = "http://127.0.0.1:1/")
        {
            TestSetup.Reset();
            ClientConfigurationHandler.SetClientCommunicationType(type);
            foreach (var setting in new[]
            {
                new[] { "ReportSystemInfoSettingsValid", "true" }, new[] { "ReportSystemInfoDomain", domain },
                new[] { "ReportSystemInfoClientName", "crm" }, new[] { "ReportSystemInfoClientSecurityKey", "key" },
                new[] { "ReportSystemInfoUserApiKey", "api" }, new[] { "ReportSystemInfoInterval", "60" },
                new[] { "ReportSystemInfoEncryptionKey", "report-key" },
                new[] { "ApplicationId", "c1_crm_app_main" }, new[] { "Environment", "prod" }, new[] { "Domain", "crm.example.org" },
                new[] { "AuthTenantId", TestSetup.TenantId }
            })
            {
                ClientConfigurationHandler.SetInternalSettingValue(setting[0], setting[1]);
            }
        }

        /// <summary>
        /// Single throws when the id is missing or appears twice, so each call also asserts that
        /// the section exists exactly once.
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, string> Section(ReportSendInfoResult result, string id)
        {
            var item = result.ReportSystemInfoContract.SystemInfoItems.Single(x => x.Id == id);
            // Each item carries its settings as a JSON string, so it is deserialized into a
            // settings string list to reach the name-to-value map.
            return JsonConvert.DeserializeObject<SystemConfigurationSettingsStringList>(item.JsonData).Settings;
        }

        [Fact]
        public void SendInfo_BuildsAndSendsTheReport()
        {
            UseReportSettings(ClientCommunicationType.Test);

            // The callback adds the two test sections, and returning true from it is part of the
            // success path asserted next.
            var result = ClientReportSendInfoService.SendInfo(new ReportSendInfoParams
            {
                IpAdress = "10.1.2.3",
                ReportSendInfoFunction = p => { new TestReportSendInfoAddData().Add(p); return true; }
            });

            Assert.True(result.IsSuccess);
            // Order matters here: the sections added by the callback come first, followed by the
            // built-in sections in a fixed sequence.
            Assert.Equal(new[] { "TestBooleanSettings", "TestStringSettings", "PelveTixVersions", "PelveTixProductInfos", "CodeRepoInfos", "AppSettingInfos", "ConnectionStringInfos", "DependencyInfos", "LocalizationInfos" },
                result.ReportSystemInfoContract.SystemInfoItems.Select(x => x.Id));
            Assert.Equal("0.0.0.56561", Section(result, "PelveTixVersions")["VersionAuthContract"]);
            // With Environment set to prod the flag is 4, the same value the environment theory
            // below expects for PROD.
            Assert.Equal("4", Section(result, "PelveTixProductInfos")["EnvironmentModeFlag"]);
            var appSetting = Section(result, "AppSettingInfos")["SampleSetting"];
            // App setting values leave the client encrypted rather than in plain text.
            Assert.NotEqual("sample-value", appSetting);
            // The encrypted value is Base64 text holding 16 bytes of IV followed by the
            // ciphertext. It is decrypted with the Aes defaults and a key that is the SHA-256 hash
            // of the UTF-8 bytes of the configured encryption key.
            var encrypted = Convert.FromBase64String(appSetting);
            using (var aes = Aes.Create())
            {
                aes.Key = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("report-key"));
                aes.IV = encrypted.Take(16).ToArray();
                // TransformFinalBlock starts at offset 16 and reads length minus 16 bytes, so the
                // IV prefix is not treated as ciphertext.
                Assert.Equal("sample-value", Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(encrypted, 16, encrypted.Length - 16)));
            }
            // The connection string section must not reveal the server name, yet the dependency
            // info below carries server, database and application id taken from the same MainDb
            // entry.
            Assert.DoesNotContain("db.local", Section(result, "ConnectionStringInfos")["MainDb"]);
            var dependency = result.ReportSystemInfoContract.DependencyInfo.DependencyInfoItems.Single(x => x.Name == "MainDb");
            Assert.Equal(new[] { "db.local", "Crm", "c1_crm_app_main" }, new[] { dependency.Server, dependency.Database, dependency.ApplicationId });
            Assert.Equal(ApplicationEnvironment.Production, result.ReportSystemInfoContract.DependencyInfo.ApplicationEnvironment);
            // The IP comes from the params given to SendInfo, while the domain comes from the
            // Domain setting.
            Assert.Equal(new[] { "10.1.2.3", "crm.example.org" }, new[] { Section(result, "LocalizationInfos")["IPAddress"], Section(result, "LocalizationInfos")["Domain"] });
            Assert.Equal(result.ReportSystemInfoContractAsJson, JsonConvert.SerializeObject(result.ReportSystemInfoContract));
            // Together with the previous check, this shows that the JSON in the result is exactly
            // the serialized contract and exactly what the in-memory report service received as
            // its single command message.
            Assert.Equal(result.ReportSystemInfoContractAsJson, Auth4ClientServiceFactory._inMemoryClientReportInfoService.CommandMessages.Single().JsonData);
        }

        [Fact]
        public void SendInfo_WithRestPostsToBothReportServers()
        {
            // Two listeners stand in for the main and the additional report server.
            using (var main = new JsonListener())
            using (var additional = new JsonListener())
            {
                UseReportSettings(ClientCommunicationType.Rest, main.Url);
                // The additional domain carries an extra path segment, which shows up as the
                // request path on the second listener.
                ClientConfigurationHandler.SetReportSystemInfoAdditionalDomain(additional.Url + "extra");

                var result = ClientReportSendInfoService.SendInfo(new ReportSendInfoParams());

                Assert.True(result.IsSuccess);
                // The main server receives a command message web contract whose JsonData is the
                // report JSON.
                Assert.Equal(result.ReportSystemInfoContractAsJson, JsonConvert.DeserializeObject<PelveTix.Auth.Client.Models.CommandMessageWebContract>(main.Requests.Single().Value).JsonData);
                Assert.Equal("/extra", additional.Requests.Single().Key);
            }
        }

        [Fact]
        public void SendInfo_ReturnsOneErrorForEachFailure()
        {
            // Each case below must yield exactly one error, because Single throws if there are
            // none or several.
            Func<string> sendError = () => ClientReportSendInfoService.SendInfo(new ReportSendInfoParams()).Errors.Single();

            TestSetup.Reset();
            // After a plain reset the report section is not valid, and this check comes before all
            // others.
            Assert.Equal("ReportSystemInfoSettings is not valid or enabled!", sendError());

            UseReportSettings(ClientCommunicationType.Test);
            ClientConfigurationHandler.SetApplicationId("");
            // An empty ApplicationId fails before any format check.
            Assert.Equal("Failed to resolve ApplicationId! Use valid ApplicationId in web.config or app.config!", sendError());

            ClientConfigurationHandler.SetApplicationId("c1_crm_app");
            // An id of three underscore-separated parts is rejected, whereas the four-part id set
            // by UseReportSettings is accepted.
            Assert.StartsWith("ApplicationId is not right formatted!", sendError());

            // Points the Rest client at a free port on which no listener is started, so sending
            // fails.
            UseReportSettings(ClientCommunicationType.Rest, "http://127.0.0.1:" + JsonListener.FreePort() + "/");
            var failed = ClientReportSendInfoService.SendInfo(new ReportSendInfoParams());
            Assert.Equal("Failed to send command message with report system info!", failed.Errors.Single());
            // Even when sending fails, the contract JSON is still built and returned with the
            // error.
            Assert.NotNull(failed.ReportSystemInfoContractAsJson);
        }

        [Fact]
        public void ReportSettings_FirstMissingSettingThrowsWhenValid()
        {
            UseReportSettings(ClientCommunicationType.Test);
            // Both the client name and the user API key are emptied, but the message names only
            // the client name. It is therefore checked first, and only the first missing setting
            // is reported.
            ClientConfigurationHandler.SetInternalSettingValue("ReportSystemInfoClientName", "");
            ClientConfigurationHandler.SetInternalSettingValue("ReportSystemInfoUserApiKey", "");

            // Unlike the errors above, missing or malformed report settings throw out of SendInfo
            // instead of coming back in Errors.
            var error = Assert.Throws<Exception>(() => ClientReportSendInfoService.SendInfo(new ReportSendInfoParams()));
            Assert.StartsWith("ReportSystemInfoClientName in .config is empty/missing!", error.Message);

            UseReportSettings(ClientCommunicationType.Test);
            // The interval must parse as a number, so a word such as hourly makes it throw.
            ClientConfigurationHandler.SetInternalSettingValue("ReportSystemInfoInterval", "hourly");
            error = Assert.Throws<Exception>(() => ClientReportSendInfoService.SendInfo(new ReportSendInfoParams()));
            Assert.StartsWith("ReportSystemInfoInterval in .config is not a number!", error.Message);

            UseReportSettings(ClientCommunicationType.Test);
            ClientConfigurationHandler.SetInternalSettingValue("ReportSystemInfoEncryptionKey", "");
            error = Assert.Throws<Exception>(() => ClientReportSendInfoService.SendInfo(new ReportSendInfoParams()));
            Assert.StartsWith("ReportSystemInfoEncryptionKey in .config is empty/missing!", error.Message);
        }

        /// <summary>
        /// Environment names match regardless of case, and an unrecognised name gives flag 0 and
        /// Unknown.
        /// </summary>
        [Theory]
        [InlineData("dev", 1, ApplicationEnvironment.Development)]
        [InlineData("Staging", 2, ApplicationEnvironment.Staging)]
        [InlineData("PROD", 4, ApplicationEnvironment.Production)]
        [InlineData("test", 0, ApplicationEnvironment.Unknown)]
        public void SendInfo_MapsTheEnvironment(string environment, int modeType, ApplicationEnvironment applicationEnvironment)
        {
            UseReportSettings(ClientCommunicationType.Test);
            ClientConfigurationHandler.SetEnvironment(environment);

            var contract = ClientReportSendInfoService.SendInfo(new ReportSendInfoParams()).ReportSystemInfoContract;

            Assert.Equal(modeType, contract.ProductInfo.EnvironmentModeFlag);
            Assert.Equal(applicationEnvironment, contract.DependencyInfo.ApplicationEnvironment);
        }
    }
}
