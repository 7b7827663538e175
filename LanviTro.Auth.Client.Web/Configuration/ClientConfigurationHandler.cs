/*
 * Holds the auth client's configuration as process-wide static state, reading each value from
 * appSettings on first use and caching it. GetSetting checks an in-memory override dictionary
 * before appSettings, and setters write straight into the caches. Tenant id and name, client id,
 * secret, scope and claim prefix come first from the active application and tenant configuration
 * passed to SetActiveConfigurations, and fall back to appSettings. Shared logger, date-time
 * provider, file handler and client helper objects are created lazily unless injected. Optional
 * service groups have a "valid" flag whose first true read checks the group's companion settings
 * and throws when one is missing.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading;
using PelveTix.Auth.Client.Code.ApiClients.InMemory.TestData;
using PelveTix.Auth.Client.Models;
using PelveTix.Auth.Client.SharedInterfaces;
using PelveTix.Auth.Contract.ConfigEntities.Applications;
using PelveTix.Auth.Contract.ConfigEntities.Tenants;
using PelveTix.Auth.Contract.Definitions.AppConfigs;
using PelveTix.Auth.Contract.Files;
using PelveTix.Auth.Contract.SharedInterfaces;
using LanviTro.Auth.Client.Web.Code.Security.Auth4.Models;
using LanviTro.Auth.Shared.SharedImplementations.AuthClient;
using LanviTro.Auth.Shared.SharedImplementations.AuthContract;

namespace LanviTro.Auth.Client.Web.Configuration
{
    /// <summary>
    /// The class is not declared static, but every member is. All state is therefore shared by
    /// every caller in the application domain and lasts until a setter replaces it or ClearSettings
    /// resets it.
    /// </summary>
    public class ClientConfigurationHandler
    {
        #region Mandatory setting keys
        /// <summary>
        /// Each constant is an appSettings key passed to GetSetting. The same string is the key to
        /// use with SetInternalSettingValue to override it. A value is read only when its getter
        /// first runs, so a key missing from the config shows up only at that call.
        /// </summary>
        public const String SettingsKey_ApplicationWebAppName = "ApplicationWebAppName";
        public const String SettingsKey_Environment = "Environment";
        public const String SettingsKey_Domain = "Domain";
        public const String SettingsKey_ApplicationId = "ApplicationId";
        public const String SettingsKey_FriendlyApplicationName = "FriendlyApplicationName";
        public const String SettingsKey_AuthServerUrl = "AuthServerUrl";
        public const String SettingsKey_AuthConfigPhysicalFolderPath = "AuthConfigPhysicalFolderPath";
        /// <summary>
        /// Both tenant keys are read twice. GetActiveTenantConfig uses them to build the fallback
        /// tenant config, and GetTenantId and GetTenantName read them again when the active tenant
        /// config holds an empty value.
        /// </summary>
        public const String SettingsKey_AuthTenantId = "AuthTenantId";
        public const String SettingsKey_AuthTenantName = "AuthTenantName";
        /// <summary>
        /// AuthClientId, AuthSecret and AuthScope are fallbacks. They are consulted only when the
        /// sync client from the active application configuration gives an empty value.
        /// </summary>
        public const String SettingsKey_AuthClientId = "AuthClientId";
        public const String SettingsKey_AuthSecret = "AuthSecret";
        public const String SettingsKey_AuthUserCacheEnabled = "AuthUserCacheEnabled";
        public const String SettingsKey_AuthUserCacheValidInSeconds = "AuthUserCacheValidInSeconds";
        public const String SettingsKey_AuthUserCacheDebugLogEnabled = "AuthUserCacheDebugLogEnabled";
        public const String SettingsKey_AuthScope = "AuthScope";
        /// <summary>
        /// The value is title-cased and parsed into ClientCommunicationType by
        /// GetClientCommunicationType. An unrecognised value becomes None.
        /// </summary>
        public const String SettingsKey_AuthCommunicationType = "AuthCommunicationType";
        #endregion

        #region Optional service setting keys
        //
        // ReportSystemInfo
        //
        public const String SettingsKey_ReportSystemInfoSettingsValid = "ReportSystemInfoSettingsValid";
        /// <summary>
        /// When ReportSystemInfoSettingsValid reads "true", ValidateReportInfoSettingsWhenValid
        /// requires the domain, client name, client security key, user api key and encryption key
        /// to be non-empty, and the interval to parse as an integer. The additional domain is never
        /// checked.
        /// </summary>
        public const String SettingsKey_ReportSystemInfoDomain = "ReportSystemInfoDomain";
        public const String SettingsKey_ReportSystemInfoClientName = "ReportSystemInfoClientName";
        public const String SettingsKey_ReportSystemInfoClientSecurityKey = "ReportSystemInfoClientSecurityKey";
        public const String SettingsKey_ReportSystemInfoUserApiKey = "ReportSystemInfoUserApiKey";
        /// <summary>
        /// This key is read in two places. GetReportSystemInfoIntervalInSeconds turns a non-number
        /// into 0, while the validator throws for the same value.
        /// </summary>
        public const String SettingsKey_ReportSystemInfoInterval = "ReportSystemInfoInterval";
        public const String SettingsKey_ReportSystemInfoAdditionalDomain = "ReportSystemInfoAdditionalDomain";
        public const String SettingsKey_ReportSystemInfoEncryptionKey = "ReportSystemInfoEncryptionKey";

        //
        // Maintenance
        //
        public const String SettingsKey_MaintenanceSettingsValid = "MaintenanceSettingsValid";
        /// <summary>
        /// With MaintenanceSettingsValid set to "true", all three of these keys must be non-empty,
        /// or the first read of the flag throws.
        /// </summary>
        public const String SettingsKey_MaintenanceDomain = "MaintenanceDomain";
        public const String SettingsKey_MaintenanceClientName = "MaintenanceClientName";
        public const String SettingsKey_MaintenanceClientSecurityKey = "MaintenanceClientSecurityKey";

        /// <summary>
        /// Product info values are plain pass-through strings, with no validity flag and no
        /// validation.
        /// </summary>
        public const String SettingsKey_ProductInfoFullName = "ProductInfoFullName";
        public const String SettingsKey_ProductInfoLicenseKey = "ProductInfoLicenseKey";
        public const String SettingsKey_ProductInfoSystemDescription = "ProductInfoSystemDescription";

        /// <summary>
        /// Code repo values are returned as read, except the build date, which
        /// GetCodeRepoInfoBuildDate parses into a DateTime.
        /// </summary>
        public const String SettingsKey_CodeRepoInfoShortVersionHash = "CodeRepoInfoShortVersionHash";
        public const String SettingsKey_CodeRepoInfoBranchName = "CodeRepoInfoBranchName";
        public const String SettingsKey_CodeRepoInfoRepoUrl = "CodeRepoInfoRepoUrl";
        public const String SettingsKey_CodeRepoInfoBuildDate = "CodeRepoInfoBuildDate";
        public const String SettingsKey_CodeRepoInfoBuildUser = "CodeRepoInfoBuildUser";
        public const String SettingsKey_CodeRepoInfoTag = "CodeRepoInfoTag";
        public const String SettingsKey_CodeRepoLastCommitMessage = "CodeRepoLastCommitMessage";

        //
        // Logging
        //
        public const String SettingsKey_LoggingEndpointUrl = "FenteVia.MonitoringServices.EndpointUrl";
        /// <summary>
        /// The logging keys are dotted strings looked up exactly as written. The timeout, debug
        /// mode and fake service getters return null for a missing or unparsable value instead of a
        /// default.
        /// </summary>
        public const String SettingsKey_LoggingApplicationName = "FenteVia.MonitoringServices.ApplicationName";
        public const String SettingsKey_LoggingTimeoutSeconds = "FenteVia.MonitoringServices.TimeoutSeconds";
        public const String SettingsKey_LoggingDebugMode = "FenteVia.MonitoringServices.DebugMode";
        public const String SettingsKey_LoggingUseFakeRestService = "FenteVia.MonitoringServices.UseFakeRestService";
        public const String SettingsKey_LoggingClientName = "FenteVia.MonitoringServices.ClientName";
        public const String SettingsKey_LoggingClientSecurityKey = "FenteVia.MonitoringServices.ClientSecurityKey";

        //
        // Health
        //
        public const String SettingsKey_HealthSettingsValid = "HealthSettingsValid";
        /// <summary>
        /// With HealthSettingsValid set to "true", the domain, client name and client security key
        /// must all be non-empty.
        /// </summary>
        public const String SettingsKey_HealthDomain = "HealthDomain";
        public const String SettingsKey_HealthClientName = "HealthClientName";
        public const String SettingsKey_HealthClientSecurityKey = "HealthClientSecurityKey";

        //
        // LikeableWeb
        //
        public const String SettingsKey_NewsSettingsValid = "LikeableWebEnabled";
        /// <summary>
        /// The key strings in this group differ from the constant names, and appSettings must use
        /// the strings. The flag's key is the constant just above. When it reads "true", only the
        /// domain key is required.
        /// </summary>
        public const String SettingsKey_NewsDomain = "LWFetchUrl";
        public const String SettingsKey_NewsClientName = "LWClientName";
        public const String SettingsKey_NewsClientSecurityKey = "LWClientSecurityKey";
        /// <summary>
        /// The interval is not validated, and a missing or non-numeric value yields 0 from
        /// GetNewsIntervalInSeconds.
        /// </summary>
        public const String SettingsKey_NewsIntervalInSeconds = "LWFetchIntervalSeconds";
        #endregion

        #region Clear all settings
        /// <summary>
        /// Clear all settings (including default internal settings)
        /// </summary>
        public static void ClearSettings()
        {
            // Every cache goes back to its unloaded state, so the next getter call reads
            // GetSetting again. Injected services and active configurations are dropped as well.
            // After this, GetActiveActivityTypes and GetActiveRoleTypes throw until
            // SetActiveConfigurations is called again.
            _applicationWebAppName = null;
            _environment = null;
            _domain = null;
            _applicationId = null;
            _friendlyApplicationName = null;
            _authServerUrl = null;
            _physicalFolderPath = null;
            _configFolderFileHandlerSettings = null;
            _tenantId = null;
            _tenantName = null;
            _clientId = null;
            _secret = null;
            _scope = null;
            // Services injected through the Set methods are discarded. The next Get call builds
            // the default implementation.
            _logger = null;
            _dateTimeProvider = null;
            _fileHandler = null;
            _clientHelper = null;
            // With no active definition, GetActiveApplicationConfig returns an empty
            // ApplicationConfig and GetActiveSyncClient returns an empty client. Client id, secret
            // and scope then resolve only from appSettings.
            _activeAppConfigDefinition = null;
            _activeActivityTypes = null;
            _activeRoleTypes = null;
            _activeTenantConfig = null;
            _claimTypePrefix = null;
            // The sleep time is a plain int, not nullable, so it resets to 0 rather than null and
            // is never reloaded from config.
            _inMemoryThreadSleepTime = 0;
            _clientCommunicationType = null;
            _testDataParams = null;
            _userCachedEnabled = null;
            _userCacheValidInSeconds = null;
            _userCacheDebugLogEnabled = null;

            _reportSystemInfoSettingsValid = null;
            _reportSystemInfoDomain = null;
            _reportSystemInfoClientName = null;
            _reportSystemInfoClientSecurityKey = null;
            _reportSystemInfoUserApiKey = null;
            _reportSystemInfoIntervalInSeconds = null;
            _reportSystemInfoAdditionalDomain = null;
            _reportSystemInfoEncryptionKey = null;

            _maintenanceSettingsValid = null;
            _maintenanceDomain = null;
            _maintenanceClientName = null;
            _maintenanceClientSecurityKey = null;

            _productInfoFullName = null;
            _productInfoLicenseKey = null;
            _productInfoSystemDescription = null;

            _codeRepoInfoShortVersionHash = null;
            _codeRepoInfoBranchName = null;
            _codeRepoInfoRepoUrl = null;
            _codeRepoInfoBuildDate = null;
            _codeRepoBuildUser = null;
            _codeRepoTag = null;
            _codeRepoLastCommitMessage = null;

            _loggingEndpointUrl = null;
            _loggingAppName = null;
            _loggingTimeoutSeconds = null;
            _loggingDebugMode = null;
            _loggingUseFakeRestService = null;
            _loggingClientName = null;
            _loggingClientSecurityKey = null;

            _healthSettingsValid = null;
            _healthDomain = null;
            _healthClientName = null;
            _healthClientSecurityKey = null;

            _newsSettingsValid = null;
            _newsDomain = null;
            _newsClientName = null;
            _newsClientSecurityKey = null;
            _newsIntervalInSeconds = null;

            // Overrides added with SetInternalSettingValue no longer shadow appSettings. Add them
            // again before the getters reload.
            _internalSettings.Clear();
        }
        #endregion

        #region Get
        /// <summary>
        /// Get ApplicationWebAppName
        /// </summary>
        /// <returns></returns>
        public static String GetApplicationWebAppName()
        {
            // This is the lazy pattern most getters share: null means not loaded. A key absent
            // from config also yields null, so the lookup repeats on every call until a value
            // exists. Once a value is cached, later config or override changes are not seen until
            // a setter or ClearSettings runs.
            if (_applicationWebAppName == null)
            {
                _applicationWebAppName = GetSetting(SettingsKey_ApplicationWebAppName);
            }
            return _applicationWebAppName;
        }

        /// <summary>
        /// Set ApplicationWebAppName
        /// </summary>
        /// <param name="applicationWebAppName"></param>
        public static void SetApplicationWebAppName(String applicationWebAppName)
        {
            // Setters write the cache directly and skip GetSetting and the overrides. Passing null
            // makes the next Get read from config again.
            _applicationWebAppName = applicationWebAppName;
        }

        /// <summary>
        /// Get Environment
        /// </summary>
        /// <returns></returns>
        public static String GetEnvironment()
        {
            if (_environment == null)
            {
                _environment = GetSetting(SettingsKey_Environment);
            }
            return _environment;
        }

        /// <summary>
        /// Get the environment mode type
        /// </summary>
        public static int GetEnvironmentModeType()
        {
            // Unrecognised, empty and missing environments yield 0. The three checks compare the
            // lowercased value, and their word sets do not overlap, so at most one assigns a
            // result. For example, "Staging" gives 2, "PROD" gives 4 and "qa" gives 0.
            var result = 0;

            var env = GetEnvironment();
            if (!String.IsNullOrEmpty(env))
            {
                if (env.ToLower().Equals("dev") ||
                    env.ToLower().Equals("develop"))
                {
                    result = 1;
                }
                if (env.ToLower().Equals("stage") ||
                    env.ToLower().Equals("staging"))
                {
                    result = 2;
                }
                if (env.ToLower().Equals("prod") ||
                    env.ToLower().Equals("production"))
                {
                    result = 4;
                }
            }

            return result;
        }

        /// <summary>
        /// Set Environment
        /// </summary>
        /// <param name="environment"></param>
        public static void SetEnvironment(String environment)
        {
            _environment = environment;
        }

        /// <summary>
        /// Get Domain
        /// </summary>
        /// <returns></returns>
        public static String GetDomain()
        {
            if (_domain == null)
            {
                _domain = GetSetting(SettingsKey_Domain);
            }
            return _domain;
        }

        /// <summary>
        /// Set Domain
        /// </summary>
        /// <param name="domain"></param>
        public static void SetDomain(String domain)
        {
            _domain = domain;
        }

        /// <summary>
        /// Get ApplicationId
        /// </summary>
        /// <returns></returns>
        public static String GetApplicationId()
        {
            if (_applicationId == null)
            {
                _applicationId = GetSetting(SettingsKey_ApplicationId);
            }
            return _applicationId;
        }

        /// <summary>
        /// Set ApplicationId
        /// </summary>
        /// <param name="applicationId"></param>
        public static void SetApplicationId(String applicationId)
        {
            _applicationId = applicationId;
        }

        /// <summary>
        /// Get the AuthApplication name
        /// </summary>
        /// <returns></returns>
        public static String GetFriendlyApplicationName()
        {
            if (_friendlyApplicationName == null)
            {
                _friendlyApplicationName = GetSetting(SettingsKey_FriendlyApplicationName);
            }
            return _friendlyApplicationName;
        }

        /// <summary>
        /// Set the AuthApplication name
        /// </summary>
        /// <param name="friendlyApplicationName"></param>
        public static void SetFriendlyApplicationName(String friendlyApplicationName)
        {
            _friendlyApplicationName = friendlyApplicationName;
        }

        /// <summary>
        /// Get AuthServerUrl
        /// </summary>
        /// <returns></returns>
        public static String GetAuthServerUrl()
        {
            if (_authServerUrl == null)
            {
                _authServerUrl = GetSetting(SettingsKey_AuthServerUrl);
            }
            return _authServerUrl;
        }

        /// <summary>
        /// Set AuthServerUrl
        /// </summary>
        /// <param name="authServerUrl"></param>
        public static void SetAuthServerUrl(String authServerUrl)
        {
            _authServerUrl = authServerUrl;
        }

        /// <summary>
        /// Get the config physical folder path
        /// </summary>
        /// <returns></returns>
        public static String GetConfigPhysicalFolderPath()
        {
            if (_physicalFolderPath == null)
            {
                _physicalFolderPath = GetSetting(SettingsKey_AuthConfigPhysicalFolderPath);
            }
            return _physicalFolderPath;
        }

        /// <summary>
        /// Set the config physical folder path
        /// </summary>
        /// <param name="physicalFolderPath"></param>
        public static void SetConfigPhysicalFolderPath(String physicalFolderPath)
        {
            _physicalFolderPath = physicalFolderPath;
        }

        /// <summary>
        /// Get the config file-handler settings
        /// </summary>
        /// <param name="checkPhysicalFile"></param>
        /// <returns></returns>
        public static ConfigFolderFileHandlerSettings GetConfigFolderFileHandlerSettings(Boolean checkPhysicalFile = true)
        {
            if (_configFolderFileHandlerSettings == null)
            {
                // This comes from AuthConfigPhysicalFolderPath, or from
                // SetConfigPhysicalFolderPath if that ran first.
                var configPhysicalFolderPath = GetConfigPhysicalFolderPath();

                // With checkPhysicalFile false there is no defaulting and no existence check.
                // PhysicalPath is then the configured value as is, which may be null or empty.
                if (checkPhysicalFile)
                {
                    //
                    // Default "configs" folder paths
                    //

                    // The data folder is outside of the code base and that is what we need to use on PROD and QA instead of the code base folder
                    if (String.IsNullOrEmpty(configPhysicalFolderPath))
                    {
                        // An empty setting resolves to a configs folder beside the base
                        // directory's parent level. For a base directory ending in app\bin\,
                        // DirectoryInfo.FullName turns bin\..\configs into app\configs.
                        var debugFolder = "..\\configs";
                        configPhysicalFolderPath = new DirectoryInfo(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, debugFolder)).FullName;
                    }

                    // Check if we are inside a project, then we need to add an extra "../" to the cd (for test later on)
                    if (!Directory.Exists(configPhysicalFolderPath))
                    {
                        // This runs for any path that does not exist, including one set
                        // explicitly, which is then replaced by a configs folder two levels up.
                        // From app\bin\ that is the folder holding app, plus configs.
                        var debugFolder = "..\\..\\configs";
                        configPhysicalFolderPath = new DirectoryInfo(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, debugFolder)).FullName;
                    }

                    // Validate existing folder
                    if (!Directory.Exists(configPhysicalFolderPath))
                    {
                        // This throws a plain Exception naming the last path tried. When the
                        // configured folder was missing, that is the two-levels-up path, not the
                        // configured one.
                        throw new Exception("ConfigPhysicalFolderPath not found! Path: " + configPhysicalFolderPath);
                    }
                }

                // The result is cached whichever way checkPhysicalFile was set. The first call's
                // flag decides, and later calls get this object even with a different flag.
                // GetAuthContractFileHandler passes these values on.
                _configFolderFileHandlerSettings = new ConfigFolderFileHandlerSettings
                {
                    FileExtension = ".json",
                    MinFileLenSize = 10,
                    PhysicalPath = configPhysicalFolderPath
                };
            }
            return _configFolderFileHandlerSettings;
        }

        /// <summary>
        /// Set the config file-handler settings
        /// </summary>
        /// <param name="configFolderFileHandlerSettings"></param>
        public static void SetConfigFolderFileHandlerSettings(ConfigFolderFileHandlerSettings configFolderFileHandlerSettings)
        {
            _configFolderFileHandlerSettings = configFolderFileHandlerSettings;
        }

        /// <summary>
        /// Get the TenantId
        /// </summary>
        /// <returns></returns>
        public static String GetTenantId()
        {
            if (_tenantId == null)
            {
                // GetActiveTenantConfig ensures _activeTenantConfig is non-null before the
                // property read. It holds the tenant given to SetActiveConfigurations, or else one
                // built from the AuthTenantId and AuthTenantName settings.
                GetActiveTenantConfig();
                _tenantId = _activeTenantConfig.TenantId;

                // An empty TenantId, either from a tenant config passed in or from a missing
                // setting, falls back to the AuthTenantId setting. If that is missing too, the
                // field stays null and the lookup repeats next call.
                if (String.IsNullOrEmpty(_tenantId))
                {
                    _tenantId = GetSetting(SettingsKey_AuthTenantId);
                }
            }
            return _tenantId;
        }

        /// <summary>
        /// Get the customer id part from the TenantId parameter
        /// </summary>
        /// <returns></returns>
        public static String GetCustomerIdPartFromTenantId()
        {
            // The tenant id is split on underscores, and exactly four parts are required. For
            // example, "c1_x_y_z" gives "c1", while "c1_x_y" or "c1_x_y_z_w" gives null.
            var tenantId = GetTenantId();
            if (!String.IsNullOrEmpty(tenantId))
            {
                var tenantIdParts = tenantId.Split('_');
                if (tenantIdParts.Count() == 4)
                {
                    return tenantIdParts[0];
                }
            }
            return null;
        }

        /// <summary>
        /// Get the TenantName
        /// </summary>
        /// <returns></returns>
        public static String GetTenantName()
        {
            if (_tenantName == null)
            {
                // This follows the same path as GetTenantId: the active tenant config's Name
                // first, then the AuthTenantName setting.
                GetActiveTenantConfig();
                _tenantName = _activeTenantConfig.Name;

                if (String.IsNullOrEmpty(_tenantName))
                {
                    _tenantName = GetSetting(SettingsKey_AuthTenantName);
                }
            }
            return _tenantName;
        }

        /// <summary>
        /// Get the ClientId related to the Api-user authentication
        /// </summary>
        /// <returns></returns>
        public static String GetClientId()
        {
            if (_clientId == null)
            {
                // GetActiveSyncClient never returns null here, so reading ClientId is safe even
                // before SetActiveConfigurations. In that case the empty client forces the
                // appSettings fallback.
                _clientId = GetActiveSyncClient().ClientId;

                if (String.IsNullOrEmpty(_clientId))
                {
                    _clientId = GetSetting(SettingsKey_AuthClientId);

                    // Set to "Null" if not found
                    if (String.IsNullOrEmpty(_clientId))
                    {
                        // An empty string is turned into null, so callers never get "". It also
                        // leaves the cache unloaded, so the lookup is tried again on the next
                        // call.
                        _clientId = null;
                    }
                }
            }
            return _clientId;
        }

        /// <summary>
        /// Get the Secret related to the Api-user authentication
        /// </summary>
        /// <returns></returns>
        public static String GetSecret()
        {
            if (_secret == null)
            {
                // The secret comes from the same sync client as GetClientId, with the same
                // fallback to appSettings and the same empty-to-null rule.
                _secret = GetActiveSyncClient().Secret;

                if (String.IsNullOrEmpty(_secret))
                {
                    _secret = GetSetting(SettingsKey_AuthSecret);

                    // Set to "Null" if not found
                    if (String.IsNullOrEmpty(_secret))
                    {
                        _secret = null;
                    }
                }
            }
            return _secret;
        }

        /// <summary>
        /// Get the user-cache enabled setting
        /// </summary>
        public static Boolean GetUserCacheEnabled()
        {
            if (!_userCachedEnabled.HasValue)
            {
                var userCachedEnabled = GetSetting(SettingsKey_AuthUserCacheEnabled);
                if (userCachedEnabled != null)
                {
                    // Only "true" in any casing gives true, so values such as "1" or "yes" give
                    // false. Because the result is a nullable bool, a missing key caches false and
                    // is not looked up again.
                    _userCachedEnabled = userCachedEnabled.ToLower() == "true";
                }
                else
                {
                    _userCachedEnabled = false;
                }
            }

            return _userCachedEnabled.Value;
        }

        /// <summary>
        /// Set the user-cache enabled setting
        /// </summary>
        /// <param name="userCachedEnabled"></param>
        public static void SetUserCacheEnabled(Boolean userCachedEnabled)
        {
            _userCachedEnabled = userCachedEnabled;
        }

        /// <summary>
        /// Get the user-cache valid in seconds
        /// </summary>
        public static int GetUserCacheValidInSeconds()
        {
            if (!_userCacheValidInSeconds.HasValue)
            {
                var userCacheValidInSeconds = GetSetting(SettingsKey_AuthUserCacheValidInSeconds);

                var userCacheValidInSecondsInt = 0;
                // A missing or non-numeric value fails TryParse, and 0 is cached. Negative numbers
                // are accepted as written.
                if (Int32.TryParse(userCacheValidInSeconds, out userCacheValidInSecondsInt))
                {
                    _userCacheValidInSeconds = userCacheValidInSecondsInt;
                }
                else
                {
                    _userCacheValidInSeconds = 0;
                }
            }

            return _userCacheValidInSeconds.Value;
        }

        /// <summary>
        /// Set the user-cache valid in seconds
        /// </summary>
        /// <param name="userCacheValidInSeconds"></param>
        public static void SetUserCacheValidInSeconds(int userCacheValidInSeconds)
        {
            _userCacheValidInSeconds = userCacheValidInSeconds;
        }

        /// <summary>
        /// Get the user-cache debug log enabled setting
        /// </summary>
        public static Boolean GetUserCacheDebugLogEnabled()
        {
            if (!_userCacheDebugLogEnabled.HasValue)
            {
                var userCacheDebugLogEnabled = GetSetting(SettingsKey_AuthUserCacheDebugLogEnabled);
                if (userCacheDebugLogEnabled != null)
                {
                    // Only "true" in any casing enables debug logging. A missing key caches false.
                    _userCacheDebugLogEnabled = userCacheDebugLogEnabled.ToLower() == "true";
                }
                else
                {
                    _userCacheDebugLogEnabled = false;
                }
            }

            return _userCacheDebugLogEnabled.Value;
        }

        /// <summary>
        /// Set the user-cache debug log enabled setting
        /// </summary>
        /// <param name="userCacheDebugLogEnabled"></param>
        public static void SetUserCacheDebugLogEnabled(Boolean userCacheDebugLogEnabled)
        {
            _userCacheDebugLogEnabled = userCacheDebugLogEnabled;
        }

        /// <summary>
        /// Get the ClaimTypePrefix
        /// </summary>
        /// <returns></returns>
        public static String GetClaimTypePrefix()
        {
            if (_claimTypePrefix == null)
            {
                // The prefix is PrefixName lowercased with an underscore added; a PrefixName that
                // renders as "Abc" gives "abc_". The result is cached and SetActiveConfigurations
                // does not reset it. If this runs first, the prefix comes from an empty
                // ApplicationConfig and stays until ClearSettings.
                _claimTypePrefix = GetActiveApplicationConfig().PrefixName.ToString().ToLower() + "_";
            }
            return _claimTypePrefix;
        }

        /// <summary>
        /// Get the scopes for a service client to fetch tokens on behalf of the service
        /// </summary>
        /// <returns></returns>
        public static String GetScope()
        {
            if (_scope == null)
            {
                // The scope comes from the same sync client GetClientId uses, or an empty client
                // when none matches.
                var activeClient = GetActiveSyncClient();
                if (activeClient != null &&
                    activeClient.AllowedScopes != null)
                {
                    // Manually skip "openid" and "profile" since we only want, name and roles claims
                    foreach (String scope in activeClient.AllowedScopes)
                    {
                        // The first allowed scope other than exactly "openid" or "profile" is
                        // taken. The comparison is case-sensitive, and any later scopes are
                        // ignored. For example, openid, profile, api.read, api.write gives
                        // "api.read".
                        if (scope != "openid" &&
                            scope != "profile")
                        {
                            _scope = scope;
                            break;
                        }
                    }
                }

                // With no usable scope from the client, the AuthScope setting is used. An empty
                // value is normalised to null, as for the client id.
                if (String.IsNullOrEmpty(_scope))
                {
                    _scope = GetSetting(SettingsKey_AuthScope);

                    // Set to "Null" if not found
                    if (String.IsNullOrEmpty(_scope))
                    {
                        _scope = null;
                    }
                }
            }
            return _scope;
        }

        /// <summary>
        /// Get the active TenantConfig object
        /// </summary>
        /// <returns></returns>
        public static TenantConfig GetActiveTenantConfig()
        {
            if (_activeTenantConfig == null)
            {
                // When no tenant config has been supplied, one is built once from the two tenant
                // settings. Either value may be null when its key is missing.
                var configTenantId = GetSetting(SettingsKey_AuthTenantId);
                var configTenantName = GetSetting(SettingsKey_AuthTenantName);

                _activeTenantConfig = new TenantConfig
                {
                    TenantId = configTenantId,
                    Name = configTenantName
                };
            }
            return _activeTenantConfig;
        }

        /// <summary>
        /// Get the active ApplicationConfig object
        /// </summary>
        /// <returns></returns>
        public static ApplicationConfig GetActiveApplicationConfig()
        {
            // The result is not cached; GetApplication runs on every call. With no active
            // definition, each call returns a fresh empty ApplicationConfig, so changes made to
            // the returned object are not kept.
            ApplicationConfig result;

            if (_activeAppConfigDefinition != null)
            {
                result = _activeAppConfigDefinition.GetApplication();
            }
            else
            {
                result = new ApplicationConfig();
            }

            return result;
        }

        /// <summary>
        /// Get the active Application-Config Role html, like Name, RoleId, etc.
        /// </summary>
        /// <returns></returns>
        public static String GetActiveApplicationConfigRolesHtml()
        {
            // Each role adds one line in the form "Name: <strong>name</strong>, RoleId:
            // <strong>id</strong></br>". A role named Admin with id 3 gives Admin and 3 in the two
            // strong tags. No roles, or a null list, gives an empty string.
            var result = String.Empty;

            var applicationConfig = GetActiveApplicationConfig();
            if (applicationConfig != null &&
                applicationConfig.Roles != null)
            {
                foreach (var role in applicationConfig.Roles)
                {
                    result += $"Name: <strong>{role.Name}</strong>, RoleId: <strong>{role.RoleId}</strong></br>";
                }
            }

            return result;
        }

        /// <summary>
        /// Get the active Application-Config Activities html, like Name, ActivityId, etc.
        /// </summary>
        /// <returns></returns>
        public static String GetActiveApplicationConfigActivitiesHtml()
        {
            // This builds the same line format as the roles HTML, one line per activity with its
            // ActivityId. It returns an empty string when there are no activities.
            var result = String.Empty;

            var applicationConfig = GetActiveApplicationConfig();
            if (applicationConfig != null &&
                applicationConfig.Activities != null)
            {
                foreach (var activity in applicationConfig.Activities)
                {
                    result += $"Name: <strong>{activity.Name}</strong>, ActivityId: <strong>{activity.ActivityId}</strong></br>";
                }
            }

            return result;
        }

        /// <summary>
        /// Get the active AuthorizationActivityType enum list
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<AuthorizationActivityType> GetActiveActivityTypes()
        {
            if (_activeActivityTypes == null)
            {
                // CreateError always throws, so the return is reached only after
                // SetActiveConfigurations has stored a non-null list. An empty list passes.
                CreateError("The active AuthorizationActivityTypes is not applied! Use ApplyActiveConfigurations!");
            }

            return _activeActivityTypes;
        }

        /// <summary>
        /// Get the active AuthorizationRoleType enum list
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<AuthorizationRoleType> GetActiveRoleTypes()
        {
            if (_activeRoleTypes == null)
            {
                // As with the activity types, this throws until SetActiveConfigurations has stored
                // a non-null role list.
                CreateError("The active AuthorizationRoleTypes is not applied! Use ApplyActiveConfigurations!");
            }

            return _activeRoleTypes;
        }

        /// <summary>
        /// Get the first active ApplicationClient that are a "Sync" type
        /// </summary>
        /// <returns></returns>
        public static ApplicationClientConfig GetActiveSyncClient()
        {
            // This matches the first client whose lowercased ClientId contains "sync", such as
            // "MyApp.SyncClient". When several clients match, the order of ApplicationClients
            // decides.
            var syncClient = GetActiveApplicationConfig().ApplicationClients.FirstOrDefault(x => x.ClientId.ToLower().Contains("sync"));

            if (syncClient != null)
            {
                return syncClient;
            }

            // A fresh empty client is returned instead of null. GetClientId, GetSecret and
            // GetScope can then read its properties directly and fall back to appSettings on empty
            // values.
            return new ApplicationClientConfig();
        }

        /// <summary>
        /// Set the active configurations
        /// </summary>
        /// <param name="activeAppConfigDefinition"></param>
        /// <param name="activeActivityTypes"></param>
        /// <param name="activeRoleTypes"></param>
        /// <param name="activeTenantConfig"></param>
        public static void SetActiveConfigurations(
            IAppConfigDefinition activeAppConfigDefinition,
            IEnumerable<AuthorizationActivityType> activeActivityTypes,
            IEnumerable<AuthorizationRoleType> activeRoleTypes,
            TenantConfig activeTenantConfig = null)
        {
            // Only references are stored. Cached tenant id and name, client id, secret, scope and
            // claim prefix are not reset, so call this before those getters first run.
            _activeAppConfigDefinition = activeAppConfigDefinition;
            _activeActivityTypes = activeActivityTypes;
            _activeRoleTypes = activeRoleTypes;

            // A null tenant keeps the current tenant config, which may have been built from
            // settings, rather than clearing it.
            if (activeTenantConfig != null)
            {
                _activeTenantConfig = activeTenantConfig;
            }
        }

        /// <summary>
        /// Get the ClientCommunicationType
        /// </summary>
        /// <returns></returns>
        public static ClientCommunicationType GetClientCommunicationType()
        {
            if (!_clientCommunicationType.HasValue)
            {
                // Config
                var appSetting = GetSetting(SettingsKey_AuthCommunicationType);

                // A missing or empty value skips normalisation, and Enum.TryParse then fails,
                // giving None.
                if (!String.IsNullOrEmpty(appSetting))
                {
                    // Transform "rest" to "Rest" 
                    appSetting = Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(appSetting);

                    // Add special handling of "GraphQL" since we want uppercase "QL"
                    if (String.Compare(appSetting, "GraphQL", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        // ToTitleCase turns "graphql" into "Graphql", which the case-insensitive
                        // compare then replaces with "GraphQL". This is needed because the parse
                        // below is case-sensitive.
                        appSetting = "GraphQL";
                    }
                }
                ClientCommunicationType parsedClientCommunicationType = ClientCommunicationType.None;
                // Enum.TryParse without ignoreCase needs the member name's exact casing, so "rest"
                // only matches after title-casing. Any unrecognised text caches None.
                if (Enum.TryParse(appSetting, out parsedClientCommunicationType))
                {
                    _clientCommunicationType = parsedClientCommunicationType;
                }
                else
                {
                    _clientCommunicationType = ClientCommunicationType.None;
                }
            }
            return _clientCommunicationType.Value;
        }

        /// <summary>
        /// Set the ClientCommunicationType
        /// </summary>
        /// <param name="clientCommunicationType"></param>
        public static void SetClientCommunicationType(ClientCommunicationType clientCommunicationType)
        {
            _clientCommunicationType = clientCommunicationType;
        }

        /// <summary>
        /// Check if we should use the cache via response header "UseCache"
        /// </summary>
        /// <returns></returns>
        public static Boolean UseCacheSinceValidClientCommunicationType()
        {
            // This reads the field directly rather than calling GetClientCommunicationType. It
            // returns false until that getter or SetClientCommunicationType has run, and true only
            // for Rest or GraphQL.
            if (_clientCommunicationType.HasValue &&
                (_clientCommunicationType == ClientCommunicationType.Rest || _clientCommunicationType == ClientCommunicationType.GraphQL)
            )
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get the test-data parameters
        /// </summary>
        /// <returns></returns>
        public static InMemoryTestDataParams GetTestDataParams()
        {
            // Test data is never loaded from config. It is null until SetTestData assigns it.
            return _testDataParams;
        }

        /// <summary>
        /// Set the test-data parameters
        /// </summary>
        public static void SetTestData(InMemoryTestDataParams testDataParams)
        {
            _testDataParams = testDataParams;
        }



        /// <summary>
        /// Get the report system info settings valid setting
        /// </summary>
        public static Boolean GetReportSystemInfoSettingsValid()
        {
            if (!_reportSystemInfoSettingsValid.HasValue)
            {
                var reportSystemInfoSettingsValid = GetSetting(SettingsKey_ReportSystemInfoSettingsValid);
                if (reportSystemInfoSettingsValid != null)
                {
                    // Only "true" in any casing turns the service on, and a missing key caches
                    // false.
                    _reportSystemInfoSettingsValid = reportSystemInfoSettingsValid.ToLower() == "true";
                }
                else
                {
                    _reportSystemInfoSettingsValid = false;
                }

                // Validate settings
                if (_reportSystemInfoSettingsValid.Value)
                {
                    // Validation runs only when the flag first loads from config as true, and it
                    // throws at the first missing setting. SetReportSystemInfoSettingsValid stores
                    // the flag without any validation.
                    ValidateReportInfoSettingsWhenValid();
                }
            }

            return _reportSystemInfoSettingsValid.Value;
        }

        /// <summary>
        /// Set the report system info settings valid setting
        /// </summary>
        /// <param name="isValid"></param>
        public static void SetReportSystemInfoSettingsValid(Boolean isValid)
        {
            _reportSystemInfoSettingsValid = isValid;
        }

        /// <summary>
        /// Get the core url
        /// </summary>
        /// <returns></returns>
        public static String GetReportSystemInfoDomain()
        {
            if (_reportSystemInfoDomain == null)
            {
                _reportSystemInfoDomain = GetSetting(SettingsKey_ReportSystemInfoDomain);
            }
            return _reportSystemInfoDomain;
        }

        /// <summary>
        /// Set the core url
        /// </summary>
        /// <param name="domain"></param>
        public static void SetReportSystemInfoDomain(String domain)
        {
            _reportSystemInfoDomain = domain;
        }

        /// <summary>
        /// Get the client name
        /// </summary>
        /// <returns></returns>
        public static String GetReportSystemInfoClientName()
        {
            if (_reportSystemInfoClientName == null)
            {
                _reportSystemInfoClientName = GetSetting(SettingsKey_ReportSystemInfoClientName);
            }
            return _reportSystemInfoClientName;
        }

        /// <summary>
        /// Set the client name
        /// </summary>
        /// <param name="clientName"></param>
        public static void SetReportSystemInfoClientName(String clientName)
        {
            _reportSystemInfoClientName = clientName;
        }

        /// <summary>
        /// Get the client security key
        /// </summary>
        /// <returns></returns>
        public static String GetReportSystemInfoClientSecurityKey()
        {
            if (_reportSystemInfoClientSecurityKey == null)
            {
                _reportSystemInfoClientSecurityKey = GetSetting(SettingsKey_ReportSystemInfoClientSecurityKey);
            }
            return _reportSystemInfoClientSecurityKey;
        }

        /// <summary>
        /// Set the client security key
        /// </summary>
        /// <param name="securityKey"></param>
        public static void SetReportSystemInfoClientSecurityKey(String securityKey)
        {
            _reportSystemInfoClientSecurityKey = securityKey;
        }

        /// <summary>
        /// Get the user api key
        /// </summary>
        /// <returns></returns>
        public static String GetReportSystemInfoUserApiKey()
        {
            if (_reportSystemInfoUserApiKey == null)
            {
                _reportSystemInfoUserApiKey = GetSetting(SettingsKey_ReportSystemInfoUserApiKey);
            }
            return _reportSystemInfoUserApiKey;
        }

        /// <summary>
        /// Set the user api key
        /// </summary>
        /// <param name="userApiKey"></param>
        public static void SetReportSystemInfoUserApiKey(String userApiKey)
        {
            _reportSystemInfoUserApiKey = userApiKey;
        }

        /// <summary>
        /// Get the report system info interval in seconds
        /// </summary>
        public static int GetReportSystemInfoIntervalInSeconds()
        {
            if (!_reportSystemInfoIntervalInSeconds.HasValue)
            {
                var reportSystemInfoIntervalInSeconds = GetSetting(SettingsKey_ReportSystemInfoInterval);

                var reportSystemInfoIntervalInSecondsInt = 0;
                // A missing or non-numeric interval caches 0. The validator rejects the same value
                // when the valid flag is true.
                if (Int32.TryParse(reportSystemInfoIntervalInSeconds, out reportSystemInfoIntervalInSecondsInt))
                {
                    _reportSystemInfoIntervalInSeconds = reportSystemInfoIntervalInSecondsInt;
                }
                else
                {
                    _reportSystemInfoIntervalInSeconds = 0;
                }
            }

            return _reportSystemInfoIntervalInSeconds.Value;
        }

        /// <summary>
        /// Set the report system info interval in seconds
        /// </summary>
        /// <param name="intervalInSeconds"></param>
        public static void SetReportSystemInfoIntervalInSeconds(int intervalInSeconds)
        {
            _reportSystemInfoIntervalInSeconds = intervalInSeconds;
        }

        /// <summary>
        /// Get the additional url (if this is a combined microservice app)
        /// </summary>
        /// <returns></returns>
        public static String GetReportSystemInfoAdditionalDomain()
        {
            if (_reportSystemInfoAdditionalDomain == null)
            {
                // This is not part of validation, so it may be null even when the valid flag is
                // true.
                _reportSystemInfoAdditionalDomain = GetSetting(SettingsKey_ReportSystemInfoAdditionalDomain);
            }
            return _reportSystemInfoAdditionalDomain;
        }

        /// <summary>
        /// Set the additional url (if this is a combined microservice app)
        /// </summary>
        /// <param name="additionalUrl"></param>
        public static void SetReportSystemInfoAdditionalDomain(String additionalUrl)
        {
            _reportSystemInfoAdditionalDomain = additionalUrl;
        }

        /// <summary>
        /// Get the key that the app settings and connection strings in the report are encrypted with
        /// </summary>
        /// <returns></returns>
        public static String GetReportSystemInfoEncryptionKey()
        {
            if (_reportSystemInfoEncryptionKey == null)
            {
                // There is no setter for this value, so it can be overridden only through
                // SetInternalSettingValue before this first runs.
                _reportSystemInfoEncryptionKey = GetSetting(SettingsKey_ReportSystemInfoEncryptionKey);
            }
            return _reportSystemInfoEncryptionKey;
        }

        /// <summary>
        /// Validate report info settings when valid setting is "true"
        /// </summary>
        private static void ValidateReportInfoSettingsWhenValid()
        {
            // CreateMissingSettingError appends this text after ", ". A missing domain gives
            // "ReportSystemInfoDomain in .config is empty/missing!, . Please check the
            // ReportSystemInfoSettings since Valid settings is set to 'true'!".
            var extraMessage = ". Please check the ReportSystemInfoSettings since Valid settings is set to 'true'!";

            // Core url
            var coreUrl = ClientConfigurationHandler.GetReportSystemInfoDomain();
            // Checks run in this order and stop at the first exception. Each getter it calls also
            // caches what it read.
            if (String.IsNullOrEmpty(coreUrl))
            {
                CreateMissingSettingError(SettingsKey_ReportSystemInfoDomain, extraMessage);
            }

            // Client name
            var clientName = ClientConfigurationHandler.GetReportSystemInfoClientName();
            if (String.IsNullOrEmpty(clientName))
            {
                CreateMissingSettingError(SettingsKey_ReportSystemInfoClientName, extraMessage);
            }

            // Client security key
            var clientSecurityKey = ClientConfigurationHandler.GetReportSystemInfoClientSecurityKey();
            if (String.IsNullOrEmpty(clientSecurityKey))
            {
                CreateMissingSettingError(SettingsKey_ReportSystemInfoClientSecurityKey, extraMessage);
            }

            // User api key
            var userApiKey = ClientConfigurationHandler.GetReportSystemInfoUserApiKey();
            if (String.IsNullOrEmpty(userApiKey))
            {
                CreateMissingSettingError(SettingsKey_ReportSystemInfoUserApiKey, extraMessage);
            }

            // Encryption key
            if (String.IsNullOrEmpty(ClientConfigurationHandler.GetReportSystemInfoEncryptionKey()))
            {
                CreateMissingSettingError(SettingsKey_ReportSystemInfoEncryptionKey, extraMessage);
            }

            // Report system info interval in seconds
            var reportSystemInfoIntervalInSeconds = ClientConfigurationHandler.GetSetting(SettingsKey_ReportSystemInfoInterval);
            var reportSystemInfoIntervalInSecondsInt = 0;
            // The interval is read raw through GetSetting, not the cached getter. A value given
            // only through SetReportSystemInfoIntervalInSeconds does not satisfy it, and a missing
            // value or "30s" throws the not-a-number error.
            if (!Int32.TryParse(reportSystemInfoIntervalInSeconds, out reportSystemInfoIntervalInSecondsInt))
            {
                CreateNotNumberSettingError(SettingsKey_ReportSystemInfoInterval, extraMessage);
            }
        }

        /// <summary>
        /// Get the maintenance settings valid setting
        /// </summary>
        public static Boolean GetMaintenanceSettingsValid()
        {
            if (!_maintenanceSettingsValid.HasValue)
            {
                var maintenanceSettingsValid = GetSetting(SettingsKey_MaintenanceSettingsValid);
                if (maintenanceSettingsValid != null)
                {
                    // The same "true"-only rule applies, and a missing key caches false without
                    // validating.
                    _maintenanceSettingsValid = maintenanceSettingsValid.ToLower() == "true";
                }
                else
                {
                    _maintenanceSettingsValid = false;
                }

                // Validate settings
                if (_maintenanceSettingsValid.Value)
                {
                    // The three maintenance settings are checked only on this first load. Later
                    // reads return the cached flag.
                    ValidateMaintenanceSettingsWhenValid();
                }
            }

            return _maintenanceSettingsValid.Value;
        }

        /// <summary>
        /// Set the maintenance settings valid setting
        /// </summary>
        /// <param name="isValid"></param>
        public static void SetMaintenanceSettingsValid(Boolean isValid)
        {
            _maintenanceSettingsValid = isValid;
        }

        /// <summary>
        /// Get the core url
        /// </summary>
        /// <returns></returns>
        public static String GetMaintenanceDomain()
        {
            if (_maintenanceDomain == null)
            {
                _maintenanceDomain = GetSetting(SettingsKey_MaintenanceDomain);
            }
            return _maintenanceDomain;
        }

        /// <summary>
        /// Set the core url
        /// </summary>
        /// <param name="domain"></param>
        public static void SetMaintenanceDomain(String domain)
        {
            _maintenanceDomain = domain;
        }

        /// <summary>
        /// Get the client name
        /// </summary>
        /// <returns></returns>
        public static String GetMaintenanceClientName()
        {
            if (_maintenanceClientName == null)
            {
                _maintenanceClientName = GetSetting(SettingsKey_MaintenanceClientName);
            }
            return _maintenanceClientName;
        }

        /// <summary>
        /// Set the client name
        /// </summary>
        /// <param name="clientName"></param>
        public static void SetMaintenanceClientName(String clientName)
        {
            _maintenanceClientName = clientName;
        }

        /// <summary>
        /// Get the client security key
        /// </summary>
        /// <returns></returns>
        public static String GetMaintenanceClientSecurityKey()
        {
            if (_maintenanceClientSecurityKey == null)
            {
                _maintenanceClientSecurityKey = GetSetting(SettingsKey_MaintenanceClientSecurityKey);
            }
            return _maintenanceClientSecurityKey;
        }

        /// <summary>
        /// Set the client security key
        /// </summary>
        /// <param name="securityKey"></param>
        public static void SetMaintenanceClientSecurityKey(String securityKey)
        {
            _maintenanceClientSecurityKey = securityKey;
        }

        /// <summary>
        /// Validate maintenance info settings when valid setting is "true"
        /// </summary>
        private static void ValidateMaintenanceSettingsWhenValid()
        {
            // Domain, client name and security key are checked in order, and the first empty one
            // throws with this suffix.
            var extraMessage = ". Please check the MaintenanceSettings since Valid settings is set to 'true'!";

            // Core url
            var coreUrl = ClientConfigurationHandler.GetMaintenanceDomain();
            if (String.IsNullOrEmpty(coreUrl))
            {
                CreateMissingSettingError(SettingsKey_MaintenanceDomain, extraMessage);
            }

            // Client name
            var clientName = ClientConfigurationHandler.GetMaintenanceClientName();
            if (String.IsNullOrEmpty(clientName))
            {
                CreateMissingSettingError(SettingsKey_MaintenanceClientName, extraMessage);
            }

            // Client security key
            var clientSecurityKey = ClientConfigurationHandler.GetMaintenanceClientSecurityKey();
            if (String.IsNullOrEmpty(clientSecurityKey))
            {
                CreateMissingSettingError(SettingsKey_MaintenanceClientSecurityKey, extraMessage);
            }
        }

        /// <summary>
        /// Get the product info FullName
        /// </summary>
        /// <returns></returns>
        public static String GetProductInfoFullName()
        {
            if (_productInfoFullName == null)
            {
                // There is no fallback or validation; a missing key keeps returning null and is
                // re-read on every call.
                _productInfoFullName = GetSetting(SettingsKey_ProductInfoFullName);
            }
            return _productInfoFullName;
        }

        /// <summary>
        /// Set the product info FullName
        /// </summary>
        /// <param name="fullName"></param>
        public static void SetProductInfoFullName(String fullName)
        {
            _productInfoFullName = fullName;
        }

        /// <summary>
        /// Get the product info LicenseKey
        /// </summary>
        /// <returns></returns>
        public static String GetProductInfoLicenseKey()
        {
            if (_productInfoLicenseKey == null)
            {
                _productInfoLicenseKey = GetSetting(SettingsKey_ProductInfoLicenseKey);
            }
            return _productInfoLicenseKey;
        }

        /// <summary>
        /// Set the product info LicenseKey
        /// </summary>
        /// <param name="licenseKey"></param>
        public static void SetProductInfoLicenseKey(String licenseKey)
        {
            _productInfoLicenseKey = licenseKey;
        }

        /// <summary>
        /// Get the product info SystemDescription
        /// </summary>
        /// <returns></returns>
        public static String GetProductInfoSystemDescription()
        {
            if (_productInfoSystemDescription == null)
            {
                _productInfoSystemDescription = GetSetting(SettingsKey_ProductInfoSystemDescription);
            }
            return _productInfoSystemDescription;
        }

        /// <summary>
        /// Set the product info SystemDescription
        /// </summary>
        /// <param name="systemDescription"></param>
        public static void SetProductInfoSystemDescription(String systemDescription)
        {
            _productInfoSystemDescription = systemDescription;
        }

        /// <summary>
        /// Get the code repo info ShortVersionHash
        /// </summary>
        /// <returns></returns>
        public static String GetCodeRepoInfoShortVersionHash()
        {
            if (_codeRepoInfoShortVersionHash == null)
            {
                _codeRepoInfoShortVersionHash = GetSetting(SettingsKey_CodeRepoInfoShortVersionHash);
            }
            return _codeRepoInfoShortVersionHash;
        }

        /// <summary>
        /// Set the code repo info ShortVersionHash
        /// </summary>
        /// <param name="shortVersionHash"></param>
        public static void SetCodeRepoInfoShortVersionHash(String shortVersionHash)
        {
            _codeRepoInfoShortVersionHash = shortVersionHash;
        }

        /// <summary>
        /// Get the code repo info BranchName
        /// </summary>
        /// <returns></returns>
        public static String GetCodeRepoInfoBranchName()
        {
            if (_codeRepoInfoBranchName == null)
            {
                _codeRepoInfoBranchName = GetSetting(SettingsKey_CodeRepoInfoBranchName);
            }
            return _codeRepoInfoBranchName;
        }

        /// <summary>
        /// Set the code repo info BranchName
        /// </summary>
        /// <param name="branchName"></param>
        public static void SetCodeRepoInfoBranchName(String branchName)
        {
            _codeRepoInfoBranchName = branchName;
        }

        /// <summary>
        /// Get the code repo info RepoUrl
        /// </summary>
        /// <returns></returns>
        public static String GetCodeRepoInfoRepoUrl()
        {
            if (_codeRepoInfoRepoUrl == null)
            {
                _codeRepoInfoRepoUrl = GetSetting(SettingsKey_CodeRepoInfoRepoUrl);
            }
            return _codeRepoInfoRepoUrl;
        }

        /// <summary>
        /// Set the code repo info RepoUrl
        /// </summary>
        /// <param name="repoUrl"></param>
        public static void SetCodeRepoInfoRepoUrl(String repoUrl)
        {
            _codeRepoInfoRepoUrl = repoUrl;
        }

        /// <summary>
        /// Get the code repo info BuildDate
        /// </summary>
        /// <returns></returns>
        public static DateTime? GetCodeRepoInfoBuildDate()
        {
            if (!_codeRepoInfoBuildDate.HasValue)
            {
                var codeRepoInfoBuildDate = GetSetting(SettingsKey_CodeRepoInfoBuildDate);

                var codeRepoInfoBuildDateTime = DateTime.MinValue;
                // DateTime.TryParse uses the current culture. An unparsable or missing value
                // leaves the field null, so null is returned and the parse is tried again on every
                // call.
                if (DateTime.TryParse(codeRepoInfoBuildDate, out codeRepoInfoBuildDateTime))
                {
                    _codeRepoInfoBuildDate = codeRepoInfoBuildDateTime;
                }
            }
            return _codeRepoInfoBuildDate;
        }

        /// <summary>
        /// Set the code repo info BuildDate
        /// </summary>
        /// <param name="buildDate"></param>
        public static void SetCodeRepoInfoBuildDate(DateTime buildDate)
        {
            // The parameter is a non-nullable DateTime, so only ClearSettings can return this to
            // the unloaded state.
            _codeRepoInfoBuildDate = buildDate;
        }

        /// <summary>
        /// Get the code repo info BuildUser
        /// </summary>
        /// <returns></returns>
        public static String GetCodeRepoInfoBuildUser()
        {
            if (_codeRepoBuildUser == null)
            {
                _codeRepoBuildUser = GetSetting(SettingsKey_CodeRepoInfoBuildUser);
            }
            return _codeRepoBuildUser;
        }

        /// <summary>
        /// Set the code repo info BuildUser
        /// </summary>
        /// <param name="buildUser"></param>
        public static void SetCodeRepoBuildUser(String buildUser)
        {
            // The setter's name drops "Info", but it writes the same field that
            // GetCodeRepoInfoBuildUser reads.
            _codeRepoBuildUser = buildUser;
        }

        /// <summary>
        /// Get the code repo info Tag
        /// </summary>
        /// <returns></returns>
        public static String GetCodeRepoInfoTag()
        {
            if (_codeRepoTag == null)
            {
                _codeRepoTag = GetSetting(SettingsKey_CodeRepoInfoTag);
            }
            return _codeRepoTag;
        }

        /// <summary>
        /// Set the code repo info Tag
        /// </summary>
        /// <param name="tag"></param>
        public static void SetCodeRepoInfoTag(String tag)
        {
            _codeRepoTag = tag;
        }

        /// <summary>
        /// Get the code repo info LastCommitMessage
        /// </summary>
        /// <returns></returns>
        public static String GetCodeRepoLastCommitMessage()
        {
            if (_codeRepoLastCommitMessage == null)
            {
                _codeRepoLastCommitMessage = GetSetting(SettingsKey_CodeRepoLastCommitMessage);
            }
            return _codeRepoLastCommitMessage;
        }

        /// <summary>
        /// Set the code repo info LastCommitMessage
        /// </summary>
        /// <param name="lastCommitMessage"></param>
        public static void SetCodeRepoLastCommitMessage(String lastCommitMessage)
        {
            _codeRepoLastCommitMessage = lastCommitMessage;
        }

        /// <summary>
        /// Get the endpoint url
        /// </summary>
        public static String GetLoggingEndPointUrl()
        {
            if (_loggingEndpointUrl == null)
            {
                _loggingEndpointUrl = GetSetting(SettingsKey_LoggingEndpointUrl);
            }
            return _loggingEndpointUrl;
        }

        /// <summary>
        /// Set the endpoint url
        /// </summary>
        /// <param name="endPointUrl"></param>
        public static void SetLoggingEndPointUrl(String endPointUrl)
        {
            _loggingEndpointUrl = endPointUrl;
        }

        /// <summary>
        /// Get the logging application name
        /// </summary>
        /// <returns></returns>
        public static String GetLoggingApplicationName()
        {
            if (_loggingAppName == null)
            {
                _loggingAppName = GetSetting(SettingsKey_LoggingApplicationName);
            }
            return _loggingAppName;
        }

        /// <summary>
        /// Set the logging application name
        /// </summary>
        /// <param name="loggingApplicationName"></param>
        public static void SetLoggingApplicationName(String loggingApplicationName)
        {
            _loggingAppName = loggingApplicationName;
        }

        /// <summary>
        /// Get the logging timeout seconds
        /// </summary>
        public static int? GetLoggingTimeoutSeconds()
        {
            if (!_loggingTimeoutSeconds.HasValue)
            {
                var loggingTimeoutSeconds = GetSetting(SettingsKey_LoggingTimeoutSeconds);

                var loggingTimeoutSecondsInt = 0;
                // Unlike most numeric getters, a missing or non-numeric timeout returns null
                // rather than 0, and the lookup is repeated next call.
                if (Int32.TryParse(loggingTimeoutSeconds, out loggingTimeoutSecondsInt))
                {
                    _loggingTimeoutSeconds = loggingTimeoutSecondsInt;
                }

            }
            return _loggingTimeoutSeconds;
        }

        /// <summary>
        /// Set the logging timeout seconds
        /// </summary>
        /// <param name="loggingTimeoutSeconds"></param>
        public static void SetLoggingTimeoutSeconds(int loggingTimeoutSeconds)
        {
            _loggingTimeoutSeconds = loggingTimeoutSeconds;
        }

        /// <summary>
        /// Get the logging debug mode
        /// </summary>
        public static Boolean? GetLoggingDebugMode()
        {
            if (!_loggingDebugMode.HasValue)
            {
                var loggingDebugMode = GetSetting(SettingsKey_LoggingDebugMode);

                var loggingDebugModeBool = true;
                // The starting value true does not matter, because TryParse writes false on
                // failure. Only "true" or "false" in any casing, with surrounding whitespace
                // allowed, is cached, and anything else returns null.
                if (Boolean.TryParse(loggingDebugMode, out loggingDebugModeBool))
                {
                    _loggingDebugMode = loggingDebugModeBool;
                }
            }
            return _loggingDebugMode;
        }

        /// <summary>
        /// Set the logging debug mode
        /// </summary>
        /// <param name="loggingDebugMode"></param>
        public static void SetLoggingDebugMode(Boolean loggingDebugMode)
        {
            _loggingDebugMode = loggingDebugMode;
        }

        /// <summary>
        /// Get the logging use fake rest service
        /// </summary>
        public static Boolean? GetLoggingUseFakeRestService()
        {
            if (!_loggingUseFakeRestService.HasValue)
            {
                var loggingUseFakeRestService = GetSetting(SettingsKey_LoggingUseFakeRestService);

                //Validate string
                var loggingUseFakeRestServiceBool = true;
                // The parse rule is the same as debug mode: an unparsable or missing value gives
                // null and is retried next call.
                if (Boolean.TryParse(loggingUseFakeRestService, out loggingUseFakeRestServiceBool))
                {
                    _loggingUseFakeRestService = loggingUseFakeRestServiceBool;
                }
            }
            return _loggingUseFakeRestService;
        }

        /// <summary>
        /// Set the logging use fake rest service
        /// </summary>
        /// <param name="useFakeRestService"></param>
        public static void SetLoggingUseFakeRestService(Boolean useFakeRestService)
        {
            _loggingUseFakeRestService = useFakeRestService;
        }

        /// <summary>
        /// Get the logging ClientName
        /// </summary>
        public static String GetLoggingClientName()
        {
            if (_loggingClientName == null)
            {
                _loggingClientName = GetSetting(SettingsKey_LoggingClientName);
            }
            return _loggingClientName;
        }

        /// <summary>
        /// Set the logging ClientName
        /// </summary>
        /// <param name="loggingClientName"></param>
        public static void SetLoggingClientName(String loggingClientName)
        {
            _loggingClientName = loggingClientName;
        }

        /// <summary>
        /// Get the logging ClientSecurityKey
        /// </summary>
        public static String GetLoggingClientClientSecurityKey()
        {
            if (_loggingClientSecurityKey == null)
            {
                _loggingClientSecurityKey = GetSetting(SettingsKey_LoggingClientSecurityKey);
            }
            return _loggingClientSecurityKey;
        }

        /// <summary>
        /// Set the logging ClientSecurityKey
        /// </summary>
        /// <param name="loggingClientSecurityKey"></param>
        public static void SetLoggingClientClientSecurityKey(String loggingClientSecurityKey)
        {
            _loggingClientSecurityKey = loggingClientSecurityKey;
        }



        /// <summary>
        /// Get the health settings valid setting
        /// </summary>
        public static Boolean GetHealthSettingsValid()
        {
            if (!_healthSettingsValid.HasValue)
            {
                var healthSettingsValid = GetSetting(SettingsKey_HealthSettingsValid);
                if (healthSettingsValid != null)
                {
                    // Only "true" in any casing turns on health settings, and a missing key caches
                    // false.
                    _healthSettingsValid = healthSettingsValid.ToLower() == "true";
                }
                else
                {
                    _healthSettingsValid = false;
                }

                // Validate settings
                if (_healthSettingsValid.Value)
                {
                    // Health settings are checked only when the flag first loads as true from
                    // config. The setter skips this check.
                    ValidateHealthSettingsWhenValid();
                }
            }

            return _healthSettingsValid.Value;
        }

        /// <summary>
        /// Set the health settings valid setting
        /// </summary>
        /// <param name="isValid"></param>
        public static void SetHealthSettingsValid(Boolean isValid)
        {
            _healthSettingsValid = isValid;
        }

        /// <summary>
        /// Get the Domain
        /// </summary>
        /// <returns></returns>
        public static String GetHealthDomain()
        {
            if (_healthDomain == null)
            {
                _healthDomain = GetSetting(SettingsKey_HealthDomain);
            }
            return _healthDomain;
        }

        /// <summary>
        /// Set the Domain
        /// </summary>
        /// <param name="domain"></param>
        public static void SetHealthDomain(String domain)
        {
            _healthDomain = domain;
        }

        /// <summary>
        /// Get the ClientName
        /// </summary>
        /// <returns></returns>
        public static String GetHealthClientName()
        {
            if (_healthClientName == null)
            {
                _healthClientName = GetSetting(SettingsKey_HealthClientName);
            }
            return _healthClientName;
        }

        /// <summary>
        /// Set the ClientName
        /// </summary>
        /// <param name="clientName"></param>
        public static void SetHealthClientName(String clientName)
        {
            _healthClientName = clientName;
        }

        /// <summary>
        /// Get the ClientSecurityKey
        /// </summary>
        /// <returns></returns>
        public static String GetHealthClientSecurityKey()
        {
            if (_healthClientSecurityKey == null)
            {
                _healthClientSecurityKey = GetSetting(SettingsKey_HealthClientSecurityKey);
            }
            return _healthClientSecurityKey;
        }

        /// <summary>
        /// Set the ClientSecurityKey
        /// </summary>
        /// <param name="securityKey"></param>
        public static void SetHealthClientSecurityKey(String securityKey)
        {
            _healthClientSecurityKey = securityKey;
        }

        /// <summary>
        /// Validate health settings when valid setting is "true"
        /// </summary>
        private static void ValidateHealthSettingsWhenValid()
        {
            var extraMessage = ". Please check the HealthSettings since Valid settings is set to 'true'!";

            // Core url
            var coreUrl = ClientConfigurationHandler.GetHealthDomain();
            if (String.IsNullOrEmpty(coreUrl))
            {
                CreateMissingSettingError(SettingsKey_HealthDomain, extraMessage);
            }

            // Client name
            var clientName = ClientConfigurationHandler.GetHealthClientName();
            if (String.IsNullOrEmpty(clientName))
            {
                CreateMissingSettingError(SettingsKey_HealthClientName, extraMessage);
            }

            // Client security key
            var clientSecurityKey = ClientConfigurationHandler.GetHealthClientSecurityKey();
            if (String.IsNullOrEmpty(clientSecurityKey))
            {
                CreateMissingSettingError(SettingsKey_HealthClientSecurityKey, extraMessage);
            }
        }

        /// <summary>
        /// Get the news settings valid setting
        /// </summary>
        public static Boolean GetNewsSettingsValid()
        {
            if (!_newsSettingsValid.HasValue)
            {
                var newsSettingsValid = GetSetting(SettingsKey_NewsSettingsValid);
                if (newsSettingsValid != null)
                {
                    // Only "true" in any casing turns the service on, and a missing key caches
                    // false.
                    _newsSettingsValid = newsSettingsValid.ToLower() == "true";
                }
                else
                {
                    _newsSettingsValid = false;
                }

                // Validate settings
                if (_newsSettingsValid.Value)
                {
                    // Only the domain is required for this group. Client name, security key and
                    // interval are left unchecked.
                    ValidateNewsSettingsWhenValid();
                }
            }

            return _newsSettingsValid.Value;
        }

        /// <summary>
        /// Set the news settings valid setting
        /// </summary>
        /// <param name="isValid"></param>
        public static void SetNewsSettingsValid(Boolean isValid)
        {
            _newsSettingsValid = isValid;
        }

        /// <summary>
        /// Get the Domain
        /// </summary>
        /// <returns></returns>
        public static String GetNewsDomain()
        {
            if (_newsDomain == null)
            {
                _newsDomain = GetSetting(SettingsKey_NewsDomain);
            }
            return _newsDomain;
        }

        /// <summary>
        /// Set the Domain
        /// </summary>
        /// <param name="domain"></param>
        public static void SetNewsDomain(String domain)
        {
            _newsDomain = domain;
        }

        /// <summary>
        /// Get the ClientName
        /// </summary>
        /// <returns></returns>
        public static String GetNewsClientName()
        {
            if (_newsClientName == null)
            {
                _newsClientName = GetSetting(SettingsKey_NewsClientName);
            }
            return _newsClientName;
        }

        /// <summary>
        /// Set the ClientName
        /// </summary>
        /// <param name="clientName"></param>
        public static void SetNewsClientName(String clientName)
        {
            _newsClientName = clientName;
        }

        /// <summary>
        /// Get the ClientSecurityKey
        /// </summary>
        /// <returns></returns>
        public static String GetNewsClientSecurityKey()
        {
            if (_newsClientSecurityKey == null)
            {
                _newsClientSecurityKey = GetSetting(SettingsKey_NewsClientSecurityKey);
            }
            return _newsClientSecurityKey;
        }

        /// <summary>
        /// Set the ClientSecurityKey
        /// </summary>
        /// <param name="securityKey"></param>
        public static void SetNewsClientSecurityKey(String securityKey)
        {
            _newsClientSecurityKey = securityKey;
        }

        /// <summary>
        /// Get the report system info interval in seconds
        /// </summary>
        public static int GetNewsIntervalInSeconds()
        {
            if (!_newsIntervalInSeconds.HasValue)
            {
                var newsIntervalInSeconds = GetSetting(SettingsKey_NewsIntervalInSeconds);

                var newsIntervalInSecondsInt = 0;
                // A missing or non-numeric interval caches 0.
                if (Int32.TryParse(newsIntervalInSeconds, out newsIntervalInSecondsInt))
                {
                    _newsIntervalInSeconds = newsIntervalInSecondsInt;
                }
                else
                {
                    _newsIntervalInSeconds = 0;
                }
            }

            return _newsIntervalInSeconds.Value;
        }

        /// <summary>
        /// Set the report system info interval in seconds
        /// </summary>
        /// <param name="intervalInSeconds"></param>
        public static void SetNewsIntervalInSeconds(int intervalInSeconds)
        {
            _newsIntervalInSeconds = intervalInSeconds;
        }

        /// <summary>
        /// Validate news settings when valid setting is "true"
        /// </summary>
        private static void ValidateNewsSettingsWhenValid()
        {
            // Only the fetch domain key is checked, and an empty value throws with this suffix.
            var extraMessage = ". Please check the NewsSettings since Valid settings is set to 'true'!";

            // Core url
            var coreUrl = ClientConfigurationHandler.GetNewsDomain();
            if (String.IsNullOrEmpty(coreUrl))
            {
                CreateMissingSettingError(SettingsKey_NewsDomain, extraMessage);
            }
        }
        #endregion

        #region Set
        /// <summary>
        /// Set an internal setting value that will override configs settings
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void SetInternalSettingValue(String key, String value)
        {
            var existingValue = String.Empty;
            // Removing an existing key before Add turns Add into an overwrite instead of a
            // duplicate-key exception. A null key throws from Dictionary.
            if (_internalSettings.TryGetValue(key, out existingValue))
            {
                _internalSettings.Remove(key);
            }

            // An override affects only values not yet cached. Set overrides before the matching
            // getter first runs, or after ClearSettings.
            _internalSettings.Add(key, value);
        }
        #endregion

        #region AuthContract - logger
        /// <summary>
        /// Get AuthContractLogger
        /// </summary>
        /// <returns></returns>
        public static IAuthContractLogger GetAuthContractLogger()
        {
            if (_logger == null)
            {
                // The default logger is built on first use. A file handler created earlier keeps
                // the logger it was given, so SetAuthContractLogger does not change it.
                _logger = new AuthContractLogger();
            }

            return _logger;
        }

        /// <summary>
        /// Set AuthContractLogger
        /// </summary>
        /// <param name="logger"></param>
        public static void SetAuthContractLogger(IAuthContractLogger logger)
        {
            _logger = logger;
        }
        #endregion

        #region AuthClient - Helper
        /// <summary>
        /// Get AuthClientHelper
        /// </summary>
        /// <returns></returns>
        public static IAuthClientHelper GetAuthClientHelper()
        {
            if (_clientHelper == null)
            {
                // The default helper is built on first use with a new AuthContractJsonConverter.
                // SetAuthClientHelper replaces it.
                _clientHelper = new AuthClientHelper(new AuthContractJsonConverter());
            }

            return _clientHelper;
        }

        /// <summary>
        /// Set AuthClientHelper
        /// </summary>
        /// <param name="clientHelper"></param>
        public static void SetAuthClientHelper(IAuthClientHelper clientHelper)
        {
            _clientHelper = clientHelper;
        }
        #endregion

        #region AuthContract - date time provider
        /// <summary>
        /// Get AuthContractDateTimeProvider
        /// </summary>
        /// <returns></returns>
        public static IAuthContractDateTimeProvider GetAuthContractDateTimeProvider()
        {
            if (_dateTimeProvider == null)
            {
                // The default date-time provider is built on first use. Use
                // SetAuthContractDateTimeProvider to inject a different one.
                _dateTimeProvider = new AuthContractDateTimeProvider();
            }

            return _dateTimeProvider;
        }

        /// <summary>
        /// Set AuthContractDateTimeProvider
        /// </summary>
        /// <param name="dateTimeProvider"></param>
        public static void SetAuthContractDateTimeProvider(IAuthContractDateTimeProvider dateTimeProvider)
        {
            _dateTimeProvider = dateTimeProvider;
        }
        #endregion

        #region AuthContract - file handler
        /// <summary>
        /// Get AuthContractFileHandler
        /// </summary>
        /// <param name="checkPhysicalFile"></param>
        /// <returns></returns>
        public static IAuthContractFileHandler GetAuthContractFileHandler(Boolean checkPhysicalFile = true)
        {
            if (_fileHandler == null)
            {
                // checkPhysicalFile matters only if the folder settings are not cached yet. If
                // that call throws because the folder is missing, _fileHandler stays null and the
                // next call retries.
                var configFolderFileHandlerSettings = GetConfigFolderFileHandlerSettings(checkPhysicalFile);
                var logger = GetAuthContractLogger();

                // The handler captures the folder settings and logger as they are now. Replacing
                // either later does not affect an existing handler.
                _fileHandler = new AuthContractFileHandler(configFolderFileHandlerSettings, logger);
            }

            return _fileHandler;
        }

        /// <summary>
        /// Set AuthContractFileHandler
        /// </summary>
        /// <param name="fileHandler"></param>
        public static void SetAuthContractFileHandler(IAuthContractFileHandler fileHandler)
        {
            // An injected handler replaces the lazily built one, and its folder settings are not
            // checked.
            _fileHandler = fileHandler;
        }
        #endregion


        #region InMemory
        /// <summary>
        /// Get the InMemory thread sleep time (in millisecond)
        /// </summary>
        /// <returns></returns>
        public static int GetInMemoryThreadSleepTime()
        {
            // The value never comes from config. It is 0 by default and after ClearSettings, and
            // milliseconds according to the setter's parameter.
            return _inMemoryThreadSleepTime;
        }

        /// <summary>
        /// Set the InMemory thread sleep time (in millisecond)
        /// </summary>
        /// <param name="sleepTimeInMilliseconds"></param>
        public static void SetInMemoryThreadSleepTime(int sleepTimeInMilliseconds)
        {
            _inMemoryThreadSleepTime = sleepTimeInMilliseconds;
        }
        #endregion


        #region GetAppSettingInfos
        /// <summary>
        /// Read AppSetting info from .config file
        /// </summary>
        public static IEnumerable<AppSettingInfoItem> GetAppSettingInfos()
        {
            var appSettingInfos = new List<AppSettingInfoItem>();

            // This reads the raw appSettings section, so internal overrides and values set through
            // setters are not reflected.
            var appSettings = ConfigurationManager.GetSection("appSettings") as NameValueCollection;

            // An empty section gives an empty list, never null.
            if (appSettings.Count == 0)
            {
                return appSettingInfos;
            }

            foreach (var key in appSettings.AllKeys)
            {
                // Each key becomes one item with its value as stored in appSettings, including
                // keys this class also caches.
                appSettingInfos.Add(new AppSettingInfoItem
                {
                    Name = key,
                    Value = appSettings[key]
                });
            }

            return appSettingInfos;
        }
        #endregion

        #region GetConnectionStrings
        /// <summary>
        /// Get ConnectionStrings
        /// </summary>
        public static IEnumerable<ConnectionStringItem> GetConnectionStrings()
        {
            var connectionStringInfos = new List<ConnectionStringItem>();

            // Like GetAppSettingInfos, this reads the configuration directly, with no caching or
            // overrides.
            var connectionStrings = ConfigurationManager.ConnectionStrings;

            if (connectionStrings.Count == 0)
            {
                return connectionStringInfos;
            }

            foreach (ConnectionStringSettings connectionString in connectionStrings)
            {
                // Name, connection string and provider name are copied from each configured entry
                // into a new item.
                connectionStringInfos.Add(new ConnectionStringItem
                {
                    Name = connectionString.Name,
                    ConnectionString = connectionString.ConnectionString,
                    ProviderName = connectionString.ProviderName
                });
            }

            return connectionStringInfos;
        }
        #endregion

        #region Common
        /// <summary>
        /// GetSetting value from internal settings or .config
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        private static String GetSetting(String key)
        {
            var internalValue = String.Empty;
            // An override wins even when its value is null. After
            // SetInternalSettingValue("Domain", null), GetSetting returns null instead of the
            // config value.
            if (_internalSettings.TryGetValue(key, out internalValue))
            {
                return internalValue;
            }
            else
            {
                // ConfigurationManager.AppSettings returns null for a missing key. The lazy
                // getters treat that null as not loaded.
                return ConfigurationManager.AppSettings[key];
            }
        }

        /// <summary>
        /// Create MissingSettingError
        /// </summary>
        /// <param name="key"></param>
        /// <param name="extraMessage"></param>
        private static void CreateMissingSettingError(String key, String extraMessage = null)
        {
            // The message says ".config" even when the empty value came from an internal override.
            var message = $"{key} in .config is empty/missing!";

            if (!String.IsNullOrEmpty(extraMessage))
            {
                message += $", {extraMessage}";
            }

            CreateError(message);
        }

        /// <summary>
        /// Create NotNumberSettingError
        /// </summary>
        /// <param name="key"></param>
        /// <param name="extraMessage"></param>
        private static void CreateNotNumberSettingError(String key, String extraMessage = null)
        {
            // The text reads like "ReportSystemInfoInterval in .config is not a number!, "
            // followed by the group's suffix.
            var message = $"{key} in .config is not a number!";

            if (!String.IsNullOrEmpty(extraMessage))
            {
                message += $", {extraMessage}";
            }

            CreateError(message);
        }

        /// <summary>
        /// Create an Exception error
        /// </summary>
        /// <param name="message"></param>
        private static void CreateError(String message)
        {
            // Every configuration error here is a plain System.Exception, so callers can tell them
            // apart only by message.
            throw new Exception(message);
        }
        #endregion

        #region Private fields

        //
        // Mandatory fields
        //
        static String _applicationWebAppName = null;
        static String _environment = null;
        static String _domain = null;
        static String _applicationId = null;
        static String _friendlyApplicationName = null;
        static String _authServerUrl = null;
        static String _physicalFolderPath = null;
        /// <summary>
        /// This is cached once by GetConfigFolderFileHandlerSettings, and the file handler is built
        /// from it.
        /// </summary>
        static ConfigFolderFileHandlerSettings _configFolderFileHandlerSettings = null;
        /// <summary>
        /// The tenant fields start from the active tenant config and fall back to appSettings. Null
        /// means not yet resolved.
        /// </summary>
        static String _tenantId = null;
        static String _tenantName = null;
        /// <summary>
        /// Client id, secret and scope hold null, never "", when nothing was found, so their
        /// lookups repeat.
        /// </summary>
        static String _clientId = null;
        static String _secret = null;
        static String _scope = null;
        /// <summary>
        /// The service fields are null until their getter builds a default or a setter injects one.
        /// </summary>
        static IAuthContractLogger _logger = null;
        static IAuthContractDateTimeProvider _dateTimeProvider = null;
        static IAuthContractFileHandler _fileHandler = null;
        static IAuthClientHelper _clientHelper = null;
        /// <summary>
        /// This is assigned only by SetActiveConfigurations. GetActiveApplicationConfig and
        /// GetActiveSyncClient read it on every call.
        /// </summary>
        static IAppConfigDefinition _activeAppConfigDefinition = null;
        static IEnumerable<AuthorizationActivityType> _activeActivityTypes = null;
        static IEnumerable<AuthorizationRoleType> _activeRoleTypes = null;
        /// <summary>
        /// This is built from settings on first use, or supplied through SetActiveConfigurations.
        /// </summary>
        static TenantConfig _activeTenantConfig = null;
        /// <summary>
        /// Once built, this is kept even if the active application config changes later.
        /// </summary>
        static String _claimTypePrefix = null;
        /// <summary>
        /// This field is set only through SetInMemoryThreadSleepTime and is 0 by default.
        /// </summary>
        static int _inMemoryThreadSleepTime = 0;
        
        //
        // Optional fields
        //
        static ClientCommunicationType? _clientCommunicationType = null;
        /// <summary>
        /// Test data comes only from SetTestData. GetTestDataParams returns it without any lazy
        /// load.
        /// </summary>
        static InMemoryTestDataParams _testDataParams = null;
        /// <summary>
        /// In the nullable fields, null means not loaded. A loaded false or 0 stays cached, unlike
        /// strings, whose null result is re-read.
        /// </summary>
        static Boolean? _userCachedEnabled = null;
        static int? _userCacheValidInSeconds = null;
        static Boolean? _userCacheDebugLogEnabled = null;

        //
        // Service - ReportSystemInfo
        //
        static Boolean? _reportSystemInfoSettingsValid = null;
        static String _reportSystemInfoDomain = null;
        static String _reportSystemInfoClientName = null;
        static String _reportSystemInfoClientSecurityKey = null;
        static String _reportSystemInfoUserApiKey = null;
        /// <summary>
        /// This holds 0 after a failed parse, since the getter replaces non-numbers with 0.
        /// </summary>
        static int? _reportSystemInfoIntervalInSeconds = null;
        static String _reportSystemInfoAdditionalDomain = null;
        static String _reportSystemInfoEncryptionKey = null;

        //
        // Service - Maintenance
        //
        static Boolean? _maintenanceSettingsValid = null;
        static String _maintenanceDomain = null;
        static String _maintenanceClientName = null;
        static String _maintenanceClientSecurityKey = null;

        static String _productInfoFullName = null;
        static String _productInfoLicenseKey = null;
        static String _productInfoSystemDescription = null;

        static String _codeRepoInfoShortVersionHash = null;
        static String _codeRepoInfoBranchName = null;
        static String _codeRepoInfoRepoUrl = null;
        /// <summary>
        /// This stays null when the configured date cannot be parsed, so each call tries again.
        /// </summary>
        static DateTime? _codeRepoInfoBuildDate = null;
        static String _codeRepoBuildUser = null;
        static String _codeRepoTag = null;
        static String _codeRepoLastCommitMessage = null;

        //
        // Service - Logging
        //
        static String _loggingEndpointUrl = null;
        static String _loggingAppName = null;
        /// <summary>
        /// These three stay null after a failed parse, and their getters return that null.
        /// </summary>
        static int? _loggingTimeoutSeconds = null;
        static Boolean? _loggingDebugMode = null;
        static Boolean? _loggingUseFakeRestService = null;
        static String _loggingClientName = null;
        static String _loggingClientSecurityKey = null;

        //
        // Service - Health
        //
        static Boolean? _healthSettingsValid = null;
        /// <summary>
        /// The health strings are checked by ValidateHealthSettingsWhenValid when the health flag
        /// first loads as true.
        /// </summary>
        static String _healthDomain = null;
        static String _healthClientName = null;
        static String _healthClientSecurityKey = null;

        //
        // Service - LikeableWeb
        //
        static Boolean? _newsSettingsValid = null;
        /// <summary>
        /// The news fields are loaded from the keys with the shorter names defined in the news
        /// constants.
        /// </summary>
        static String _newsDomain = null;
        static String _newsClientName = null;
        static String _newsClientSecurityKey = null;
        static int? _newsIntervalInSeconds = null;

        //
        // For internal setting values
        //
        static Dictionary<String, String> _internalSettings = new Dictionary<String, String>();
        #endregion
    }
}
