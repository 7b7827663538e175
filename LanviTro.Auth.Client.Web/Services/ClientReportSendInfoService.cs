/*
 * Assembles a system-info report from client configuration and call parameters, encrypts app
 * settings and connection strings, serializes the report to JSON, wraps it in a command message
 * and posts it. SendInfo returns errors in its result instead of throwing when report settings are
 * invalid or the application id is missing or not four parts. An optional caller callback runs
 * after the base contract exists and before the standard items are appended, so it can add items
 * of its own. A failed post is recorded as an error, but the built contract, JSON and message are
 * still returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using PelveTix.Auth.Client.Code.ApiClients;
using PelveTix.Auth.Client.Code.Services;
using PelveTix.Auth.Client.Models;
using PelveTix.Auth.Client.Models.ReportInfos;
using PelveTix.Auth.Client.Types;
using LanviTro.Auth.Client.Web.Code.Security.Auth4;
using LanviTro.Auth.Client.Web.Configuration;
using LanviTro.Auth.Shared.SharedImplementations.AuthContract;

namespace LanviTro.Auth.Client.Web.Services
{
    public class ClientReportSendInfoService
    {
        /// <summary>
        /// The returned result always has an Errors list, and IsSuccess holds only when no step
        /// added an error.
        /// </summary>
        public static ReportSendInfoResult SendInfo(ReportSendInfoParams reportSendInfoParams)
        {
            var result = new ReportSendInfoResult();

            var logger = ClientConfigurationHandler.GetAuthContractLogger();

            // This check runs before any service is created, so a disabled report does no other
            // work.
            if (!ClientConfigurationHandler.GetReportSystemInfoSettingsValid())
            {
                result.Errors.Add("ReportSystemInfoSettings is not valid or enabled!");

                return result;
            }

            var clientApiInfoService = Auth4ClientServiceFactory.CreateClientReportInfoService();

            var reportSystemInfoService = Auth4ClientServiceFactory.ReportSystemInfoService;

            var authContractAssemblyInfoHandler = new AuthContractAssemblyHandler();

            var envModeTypeId = ClientConfigurationHandler.GetEnvironmentModeType();

            var versionBase = reportSendInfoParams.VersionBase;

            // A null or empty value falls back to this assembly's version. VersionModule below
            // uses the same fallback, so both can end up equal.
            if (string.IsNullOrEmpty(versionBase))
            {
                versionBase = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }

            var versionModule = reportSendInfoParams.VersionModule;

            if (string.IsNullOrEmpty(versionModule))
            {
                versionModule = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }

            var versionPelveTix = reportSendInfoParams.VersionPelveTix;

            // -1 is the ReportSendInfoParams constructor default and means not set, so it becomes
            // 3. Any other value, including 0, passes through unchanged.
            if(versionPelveTix == -1)
            {
                versionPelveTix = 3;
            }

            // Only one tenant entry is built, filled from the configured tenant id and name.
            var productInfo = new ProductInfo()
            {
                ProductFullName = ClientConfigurationHandler.GetProductInfoFullName(),
                SystemDescription = ClientConfigurationHandler.GetProductInfoSystemDescription(),
                LicenseKey = ClientConfigurationHandler.GetProductInfoLicenseKey(),
                EnvironmentModeFlag = envModeTypeId,
                Tenants = new List<ProductInfoTenant>()
                {
                    new ProductInfoTenant()
                    {
                        TenantId = ClientConfigurationHandler.GetTenantId(),
                        TenantName = ClientConfigurationHandler.GetTenantName()
                    }
                },
                CustomerIdPart = ClientConfigurationHandler.GetCustomerIdPartFromTenantId(),
                VersionPelveTix = versionPelveTix,
                VersionBase = versionBase,
                VersionAuthContract = authContractAssemblyInfoHandler.GetVersion(),
                VersionModule = versionModule,
                VersionEnvironment = Environment.Version.ToString()
            };

            var codeRepoInfo = new CodeRepoInfo()
            {
                ShortVersionHash = ClientConfigurationHandler.GetCodeRepoInfoShortVersionHash(),
                BranchName = ClientConfigurationHandler.GetCodeRepoInfoBranchName(),
                RepoUrl = ClientConfigurationHandler.GetCodeRepoInfoRepoUrl(),
                BuildDate = ClientConfigurationHandler.GetCodeRepoInfoBuildDate(),
                BuildUser = ClientConfigurationHandler.GetCodeRepoInfoBuildUser(),
                Tag = ClientConfigurationHandler.GetCodeRepoInfoTag(),
                LastCommitMessage = ClientConfigurationHandler.GetCodeRepoLastCommitMessage()
            };

            // The plain app settings are read here, and only their encrypted form goes into the
            // settings info and the app-settings item.
            var appSettingInfoItems = ClientConfigurationHandler.GetAppSettingInfos();

            var appSettingInfoItemsEncrypted = reportSystemInfoService.EncryptAppSettingInfoItems(appSettingInfoItems);

            // The unencrypted connection strings are kept because the SQL dependency infos further
            // down are built from them, while the report items use the encrypted copies.
            var connectionStringInfoItems = ClientConfigurationHandler.GetConnectionStrings();

            var connectionStringInfoItemsEncrypted = reportSystemInfoService.EncryptConnectionStringItem(connectionStringInfoItems);

            // Only the list form of the app settings is filled, and AppSettingsJson stays null.
            var settingsInfo = new SettingInfo("SettingsInfoEncryptId")
            {
                AppSettingsListXml = appSettingInfoItemsEncrypted.ToList(),
                AppSettingsJson = null,
                ConnectionStrings = connectionStringInfoItemsEncrypted.ToList()
            };

            // By this point configuration has already been read and encrypted, so a missing id
            // returns only after that work is done.
            var applicationId = GetApplicationId();

            if (string.IsNullOrEmpty(applicationId))
            {
                result.Errors.Add("Failed to resolve ApplicationId! Use valid ApplicationId in web.config or app.config!");

                return result;
            }

            // This requires the same four-part format that
            // ConfigDefinitionsHelper.GetRoleIdPrefixFromApplicationId expects. For example,
            // "t_m_e_u" passes and "t_m_e" is rejected.
            if (applicationId.Split('_').Length != 4)
            {
                result.Errors.Add("ApplicationId is not right formatted! Please use an id with 4 parts! TenantIdPart_ModulePart_EntityNamePart_UniqueNamePart!");

                return result;
            }

            // Maps the configured integer mode to the contract enum and falls back to Unknown.
            var applicationEnv = GetApplicationEnvironment();

            var dependencyInfoApplicationId = GetApplicationId();

            var dependencyInfo = new DependencyInfo()
            {
                ApplicationId = dependencyInfoApplicationId,
                ApplicationEnvironment = applicationEnv
            };

            // The dependency items are tied to the application id and derived from the unencrypted
            // connection strings.
            dependencyInfo.DependencyInfoItems.AddRange(reportSystemInfoService.CreateSqlDependencyInfos(dependencyInfo.ApplicationId, connectionStringInfoItems));

            var localizationInfo = new LocalizationInfo()
            {
                IPAddress = reportSendInfoParams.IpAdress,
                Domain = ClientConfigurationHandler.GetDomain()
            };

            // Version takes productInfo.VersionBase, which is the value after the assembly-version
            // fallback, not the raw parameter.
            var reportInfoParams = new ReportSystemInfoContractParams()
            {
                AppName = ClientConfigurationHandler.GetApplicationWebAppName(),
                DateNowUtc = reportSendInfoParams.DateNowUtc,
                NumberOfUsers = reportSendInfoParams.NumberOfUsers,
                Version = productInfo.VersionBase,
                NumberOfSyncUsers = reportSendInfoParams.NumberOfSyncUsers,
                ProductInfo = productInfo,
                CodeRepoInfo = codeRepoInfo,
                SettingInfo = settingsInfo,
                DependencyInfo = dependencyInfo,
                LocalizationInfo = localizationInfo,
                ApplicationId = dependencyInfo.ApplicationId,
                FriendlyAppName = ClientConfigurationHandler.GetFriendlyApplicationName(),
                ApplicationType = SystemApplicationType.MainWebApplication
            };

            var reportSystemInfoContract = reportSystemInfoService.CreateBaseReportSystemInfoContract(reportInfoParams);

            // The callback's bool return value is ignored. Because it runs here, anything it adds
            // to SystemInfoItems sits ahead of the seven standard items appended below.
            if (reportSendInfoParams.ReportSendInfoFunction != null)
            {
                reportSendInfoParams.ReportSendInfoFunction.Invoke(new ReportSendInfoAddParams()
                {
                    ReportSystemInfoContract = reportSystemInfoContract,
                    ReportSystemInfoService = reportSystemInfoService
                });
            }

            // Each standard item pairs a definition instance with data drawn from the matching
            // info object, and the items are appended in a fixed order: versions, product, code
            // repo, app settings, connection strings, dependencies, localization.
            var reportSystemInfoItemPelveTixVersions = reportSystemInfoService.GetSystemInfoItem(ReportSystemInfoDefintionFactory.CreateInstance<PelveTix.Auth.Client.Code.Services.ReportSystemInfoDefintions.PelveTixVersions>(), reportSystemInfoService.GetVersions(productInfo));

            reportSystemInfoContract.SystemInfoItems.Add(reportSystemInfoItemPelveTixVersions);

            var reportSystemInfoItemPelveTixProductInfos = reportSystemInfoService.GetSystemInfoItem(ReportSystemInfoDefintionFactory.CreateInstance<PelveTix.Auth.Client.Code.Services.ReportSystemInfoDefintions.PelveTixProductInfos>(), reportSystemInfoService.GetProductInfos(productInfo));

            reportSystemInfoContract.SystemInfoItems.Add(reportSystemInfoItemPelveTixProductInfos);

            var reportSystemInfoItemCodeRepoInfo = reportSystemInfoService.GetSystemInfoItem(ReportSystemInfoDefintionFactory.CreateInstance<PelveTix.Auth.Client.Code.Services.ReportSystemInfoDefintions.CodeRepoInfos>(), reportSystemInfoService.GetCodeRepoInfos(codeRepoInfo));

            reportSystemInfoContract.SystemInfoItems.Add(reportSystemInfoItemCodeRepoInfo);

            var reportSystemInfoItemAppSettings = reportSystemInfoService.GetSystemInfoItem(ReportSystemInfoDefintionFactory.CreateInstance<PelveTix.Auth.Client.Code.Services.ReportSystemInfoDefintions.AppSettingInfos>(), reportSystemInfoService.GetAppSettingsInfos(appSettingInfoItemsEncrypted));

            reportSystemInfoContract.SystemInfoItems.Add(reportSystemInfoItemAppSettings);

            var reportSystemInfoItemConnectionStrings = reportSystemInfoService.GetSystemInfoItem(ReportSystemInfoDefintionFactory.CreateInstance<PelveTix.Auth.Client.Code.Services.ReportSystemInfoDefintions.ConnectionStringInfos>(), reportSystemInfoService.GetConnectionStrings(connectionStringInfoItemsEncrypted));

            reportSystemInfoContract.SystemInfoItems.Add(reportSystemInfoItemConnectionStrings);

            var reportSystemInfoItemDependencies = reportSystemInfoService.GetSystemInfoItem(ReportSystemInfoDefintionFactory.CreateInstance<PelveTix.Auth.Client.Code.Services.ReportSystemInfoDefintions.DependencyInfos>(), reportSystemInfoService.GetDependencyInfos(dependencyInfo));

            reportSystemInfoContract.SystemInfoItems.Add(reportSystemInfoItemDependencies);

            var reportSystemInfoItemLocalization = reportSystemInfoService.GetSystemInfoItem(ReportSystemInfoDefintionFactory.CreateInstance<PelveTix.Auth.Client.Code.Services.ReportSystemInfoDefintions.LocalizationInfos>(), reportSystemInfoService.GetLocalizationInfos(localizationInfo));

            reportSystemInfoContract.SystemInfoItems.Add(reportSystemInfoItemLocalization);

            result.ReportSystemInfoContract = reportSystemInfoContract;

            // Serialization must stay after all items are added, because later changes to the
            // contract would not appear in the JSON or the command message built from it.
            result.ReportSystemInfoContractAsJson = reportSystemInfoService.GetObjectAsJsonData(result.ReportSystemInfoContract);

            result.CommandMessageWebContract = reportSystemInfoService.CreateCommandMessageContract(result.ReportSystemInfoContractAsJson);

            var postCommandMessageResult = clientApiInfoService.SendCommandMessage(result.CommandMessageWebContract);

            // A failed send only adds an error, and the result still carries the contract, its
            // JSON and the message.
            if (postCommandMessageResult == false)
            {
                result.Errors.Add("Failed to send command message with report system info!");
            }

            return result;
        }

        private static string GetApplicationId()
        {
            var applicationId = ClientConfigurationHandler.GetApplicationId();

            return applicationId;
        }

        /// <summary>
        /// Only the Development, Staging and Production modes map to named environments, and any
        /// other configured value stays Unknown. The checks are separate ifs, so if two mode values
        /// were equal, the later one would win.
        /// </summary>
        private static ApplicationEnvironment GetApplicationEnvironment()
        {
            var envModeTypeId = ClientConfigurationHandler.GetEnvironmentModeType();

            var appEnv = ApplicationEnvironment.Unknown;

            if (envModeTypeId == (int)PelveTix.Auth.Client.PelveTixEnvironment.EnvironmentModeType.Development)
            {
                appEnv = ApplicationEnvironment.Development;
            }

            if (envModeTypeId == (int)PelveTix.Auth.Client.PelveTixEnvironment.EnvironmentModeType.Staging)
            {
                appEnv = ApplicationEnvironment.Staging;
            }

            if (envModeTypeId == (int)PelveTix.Auth.Client.PelveTixEnvironment.EnvironmentModeType.Production)
            {
                appEnv = ApplicationEnvironment.Production;
            }

            return appEnv;
        }
    }
}
