/*
 * Builds the client-side auth, report-info, logging, maintenance, health, news, heartbeat and
 * cache services and keeps each in a static field, so later calls return the same instance. Each
 * public Create* method reads the communication type from ClientConfigurationHandler on every call
 * and picks a cached REST, GraphQL or in-memory instance. GraphQL gets its own client only for
 * auth; every other service uses the REST client for both Rest and GraphQL. A REST builder returns
 * null when its settings are not usable, and the public method then hands out a new NotImplemented
 * service without caching it. Reset empties every field, and the helper properties at the end
 * build their objects on each access from configuration.
 */
using System;
using PelveTix.Auth.Client.Code.ApiClients;
using PelveTix.Auth.Client.Code.ApiClients.AccessToken;
using PelveTix.Auth.Client.Code.ApiClients.Connections;
using PelveTix.Auth.Client.Code.ApiClients.GraphQL;
using PelveTix.Auth.Client.Code.ApiClients.InMemory;
using PelveTix.Auth.Client.Code.ApiClients.InMemory.TestData;
using PelveTix.Auth.Client.Code.ApiClients.NotImplemented;
using PelveTix.Auth.Client.Code.ApiClients.Rest;
using PelveTix.Auth.Client.Code.InMemory;
using PelveTix.Auth.Client.Code.Services;
using PelveTix.Auth.Client.SharedInterfaces;
using PelveTix.Auth.Contract.Services;
using PelveTix.Auth.Contract.SharedInterfaces;
using LanviTro.Auth.Client.Web.Code.Logging;
using LanviTro.Auth.Client.Web.Configuration;
using LanviTro.Auth.Shared.SharedImplementations.AuthClient;
using LanviTro.Auth.Shared.SharedImplementations.AuthContract;

namespace LanviTro.Auth.Client.Web.Code.Security.Auth4
{
    public class Auth4ClientServiceFactory
    {
        /// <summary>
        /// The three auth fields are private and filled only through CreateClientAuthService; one
        /// field per transport lets switching the configured type reuse an instance already built
        /// for that transport.
        /// </summary>
        private static RestClientAuthService _restClientAuthService = null;
        private static GraphQLClientAuthService _graphQLClientAuthService = null;
        private static InMemoryClientAuthService _inMemoryClientAuthService = null;

        /// <summary>
        /// These fields are public, so other code can read or overwrite them; null means either not
        /// built yet or the last build attempt returned null.
        /// </summary>
        public static RestClientReportInfoService _restClientReportInfoService = null;
        public static InMemoryClientReportSystemInfoService _inMemoryClientReportInfoService = null;

        public static RestClientLoggingService _restClientLoggingService = null;
        public static InMemoryClientLoggingService _inMemoryClientLoggingService = null;

        /// <summary>
        /// One field serves both transports: whichever heartbeat client is built first is returned
        /// by later calls even if the communication type changes, until Reset.
        /// </summary>
        public static IHeartbeatClient _heartbeatClient = null;

        public static RestClientMaintenanceService _restClientMaintenanceService = null;
        public static InMemoryClientMaintenanceService _inMemoryClientMaintenanceService = null;

        public static RestClientHealthService _restClientHealthService = null;
        public static InMemoryClientHealthService _inMemoryClientHealthService = null;

        public static RestClientNewsService _restClientNewsService = null;
        public static InMemoryClientNewsService _inMemoryClientNewsService = null;

        /// <summary>
        /// Holds the cache service whose settings are read only once, when it is first built.
        /// </summary>
        public static Auth4CacheService _userCacheService = null;

        /// <summary>
        /// After Reset, the next Create* call on each service rebuilds it from the configuration
        /// current at that moment.
        /// </summary>
        public static void Reset()
        {
            _restClientAuthService = null;
            _graphQLClientAuthService = null;
            _inMemoryClientAuthService = null;
            _restClientReportInfoService = null;
            _inMemoryClientReportInfoService = null; 
            _restClientLoggingService = null;
            _inMemoryClientLoggingService = null;
            _heartbeatClient = null;
            _restClientMaintenanceService = null;
            _inMemoryClientMaintenanceService = null;
            _restClientHealthService = null;
            _inMemoryClientHealthService = null;
            _restClientNewsService = null;
            _inMemoryClientNewsService = null;
            _userCacheService = null;
        }

        /// <summary>
        /// Changing the configured type does not discard the other cached auth services; switching
        /// back returns the earlier instance.
        /// </summary>
        public static IClientAuthService CreateClientAuthService()
        {
            switch (ClientConfigurationHandler.GetClientCommunicationType())
            {
                case ClientCommunicationType.Rest:
                    if (_restClientAuthService == null)
                        _restClientAuthService = CreateRestClientAuthService();
                    return _restClientAuthService;
                case ClientCommunicationType.GraphQL:
                    if (_graphQLClientAuthService == null)
                        _graphQLClientAuthService = CreateGraphQLClientAuthService();
                    return _graphQLClientAuthService;
                case ClientCommunicationType.Test:
                    if (_inMemoryClientAuthService == null)
                        _inMemoryClientAuthService = CreateInMemoryClientAuthService();
                    return _inMemoryClientAuthService;
                default:
                    // Reached for any communication type value other than Rest, GraphQL or Test.
                    throw new Exception("Can't create client auth service in Auth4ClientServiceFactory!");
            }
        }
        /// <summary>
        /// When CreateRestClientReportInfoService returns null the field stays null, so every later
        /// call tries again, logs the warning again and gets a new NotImplemented service.
        /// </summary>
        public static IClientReportInfoService CreateClientReportInfoService()
        {
            var type = ClientConfigurationHandler.GetClientCommunicationType();
            var logger = AuthContractLogger;
            switch (type)
            {
                case ClientCommunicationType.Rest:
                case ClientCommunicationType.GraphQL:
                    if (_restClientReportInfoService == null)
                    {
                        _restClientReportInfoService = CreateRestClientReportInfoService();
                        if (_restClientReportInfoService == null)
                        {
                            logger.LogWarning("Can't create RestClientReportInfoService, probably since settings is invalid/not enabled!");
                            return new NotImplementedClientReportSystemInfoService();
                        }
                    }
                    return _restClientReportInfoService;
                case ClientCommunicationType.Test:
                    if (_inMemoryClientReportInfoService == null)
                        _inMemoryClientReportInfoService = CreateInMemoryClientReportInfoService();
                    return _inMemoryClientReportInfoService;
                default:
                    throw new Exception("Can't create client report info service in Auth4ClientServiceFactory!");
            }
        }
        /// <summary>
        /// Same pattern as report info, plus a debug message that is logged only on the call that
        /// first builds the REST logging client.
        /// </summary>
        public static IClientLoggingService CreateClientLoggingService()
        {
            var type = ClientConfigurationHandler.GetClientCommunicationType();
            var logger = AuthContractLogger;
            switch (type)
            {
                case ClientCommunicationType.Rest:
                case ClientCommunicationType.GraphQL:
                    if (_restClientLoggingService == null)
                    {
                        _restClientLoggingService = CreateRestClientLoggingService();
                        if (_restClientLoggingService == null)
                        {
                            logger.LogWarning("Can't create RestClientLoggingService, probably since settings is invalid/not enabled!");
                            return new NotImplementedClientLoggingService();
                        }
                        logger.LogDebug("RestClientLoggingService created! CommunicationType: " + type.ToString());
                    }
                    return _restClientLoggingService;
                case ClientCommunicationType.Test:
                    if (_inMemoryClientLoggingService == null)
                        _inMemoryClientLoggingService = CreateInMemoryClientLoggingService();
                    return _inMemoryClientLoggingService;
                default:
                    throw new Exception("Can't create client logging service in Auth4ClientServiceFactory!");
            }
        }
        /// <summary>
        /// Same lazy pattern: a REST instance shared by Rest and GraphQL, a NotImplemented result
        /// while settings are not valid, and an in-memory instance for Test.
        /// </summary>
        public static IClientMaintenanceService CreateClientMaintenanceService()
        {
            var type = ClientConfigurationHandler.GetClientCommunicationType();
            var logger = AuthContractLogger;
            switch (type)
            {
                case ClientCommunicationType.Rest:
                case ClientCommunicationType.GraphQL:
                    if (_restClientMaintenanceService == null)
                    {
                        _restClientMaintenanceService = CreateRestClientMaintenanceService();
                        if (_restClientMaintenanceService == null)
                        {
                            logger.LogWarning("Can't create RestClientMaintenanceService, probably since settings is invalid/not enabled!");
                            return new NotImplementedClientMaintenanceService();
                        }
                        logger.LogDebug("RestClientMaintenanceService created! CommunicationType: " + type.ToString());
                    }
                    return _restClientMaintenanceService;
                case ClientCommunicationType.Test:
                    if (_inMemoryClientMaintenanceService == null)
                        _inMemoryClientMaintenanceService = CreateInMemoryClientMaintenanceService();
                    return _inMemoryClientMaintenanceService;
                default:
                    throw new Exception("Can't create client maintenance service in Auth4ClientServiceFactory!");
            }
        }
        /// <summary>
        /// Same lazy pattern as the maintenance service, with the health settings deciding whether
        /// the REST client can be built.
        /// </summary>
        public static IClientHealthService CreateClientHealthService()
        {
            var type = ClientConfigurationHandler.GetClientCommunicationType();
            var logger = AuthContractLogger;
            switch (type)
            {
                case ClientCommunicationType.Rest:
                case ClientCommunicationType.GraphQL:
                    if (_restClientHealthService == null)
                    {
                        _restClientHealthService = CreateRestClientHealthService();
                        if (_restClientHealthService == null)
                        {
                            logger.LogWarning("Can't create RestClientHealthService, probably since settings is invalid/not enabled!");
                            return new NotImplementedClientHealthService();
                        }
                        logger.LogDebug("RestClientHealthService created! CommunicationType: " + type.ToString());
                    }
                    return _restClientHealthService;
                case ClientCommunicationType.Test:
                    if (_inMemoryClientHealthService == null)
                        _inMemoryClientHealthService = CreateInMemoryClientHealthService();
                    return _inMemoryClientHealthService;
                default:
                    throw new Exception("Can't create client health service in Auth4ClientServiceFactory!");
            }
        }
        /// <summary>
        /// Same lazy pattern, gated by the news settings; the REST client gets its connection from
        /// GetNewsSettingsConnection.
        /// </summary>
        public static IClientNewsService CreateClientNewsService()
        {
            var type = ClientConfigurationHandler.GetClientCommunicationType();
            var logger = AuthContractLogger;
            switch (type)
            {
                case ClientCommunicationType.Rest:
                case ClientCommunicationType.GraphQL:
                    if (_restClientNewsService == null)
                    {
                        _restClientNewsService = CreateRestClientNewsService();
                        if (_restClientNewsService == null)
                        {
                            logger.LogWarning("Can't create RestClientNewsService, probably since settings is invalid/not enabled!");
                            return new NotImplementedClientNewsService();
                        }
                        logger.LogDebug("RestClientNewsService created! CommunicationType: " + type.ToString());
                    }
                    return _restClientNewsService;
                case ClientCommunicationType.Test:
                    if (_inMemoryClientNewsService == null)
                        _inMemoryClientNewsService = CreateInMemoryClientNewsService();
                    return _inMemoryClientNewsService;
                default:
                    throw new Exception("Can't create client news service in Auth4ClientServiceFactory!");
            }
        }
        /// <summary>
        /// The connection uses the auth server URL unchanged; each helper argument comes from a
        /// property below, so every call builds new helpers and a new access token service.
        /// </summary>
        public static RestClientAuthService CreateRestClientAuthService()
        {
            return new RestClientAuthService(new AuthClientConnection()
            {
                ApiUrl = ApiUrl,
            }, 
            AuthContractLogger,
            AuthClientHelper,
            AuthApiHelper, 
            AccessTokenService, 
            AccessTokenSettings);
        }
        /// <summary>
        /// Appends the GraphQL path to the auth server URL: a base of "x/api" becomes
        /// "x/api/graphql", and "x/api/" gets no second slash.
        /// </summary>
        public static GraphQLClientAuthService CreateGraphQLClientAuthService()
        {
            var url = ApiUrl;
            if (!url.EndsWith("/"))
                url += "/";
            url += "graphql";
            return new GraphQLClientAuthService(new AuthClientConnection()
            {
                ApiUrl = url,
            }, 
            AuthContractLogger,
            AuthClientHelper,
            AuthContractJsonConverter,
            AuthApiHelper, 
            AccessTokenService, 
            AccessTokenSettings);
        }
        /// <summary>
        /// Builds a fresh in-memory auth service on each direct call; CreateClientAuthService calls
        /// it only while its cached field is null.
        /// </summary>
        public static InMemoryClientAuthService CreateInMemoryClientAuthService()
        {
            var inMemoryClientAuthService = new InMemoryClientAuthService(ClientConfigurationHandler.GetInMemoryThreadSleepTime(), AuthContractThreading);

            var testData = ClientConfigurationHandler.GetTestDataParams();
            // Without configured test data, base test data is generated from the active
            // application and tenant configs.
            if (testData == null)
            {
                testData = new InMemoryBaseTestData(
                        ClientConfigurationHandler.GetActiveApplicationConfig(),
                        ClientConfigurationHandler.GetActiveTenantConfig())
                        .CreateBaseTestDataParams();
            }
            

            // Adds a single application and appends the users, groups, companies and tenants from
            // the test data to the service's collections.
            inMemoryClientAuthService.Applications.Add(testData.Application);
            inMemoryClientAuthService.Users.AddRange(testData.Users);
            inMemoryClientAuthService.Groups.AddRange(testData.Groups);
            inMemoryClientAuthService.Companies.AddRange(testData.Companies);
            inMemoryClientAuthService.Tenants.AddRange(testData.Tenants);

            return inMemoryClientAuthService;
        }
        /// <summary>
        /// A null result means the report settings are not valid; CreateClientReportInfoService
        /// turns it into a NotImplemented service.
        /// </summary>
        public static RestClientReportInfoService CreateRestClientReportInfoService()
        {
            if (ClientConfigurationHandler.GetReportSystemInfoSettingsValid())
            {
                return new RestClientReportInfoService(new ReportInfoSettingsConnection()
                {
                    ReportServerUrl = ClientConfigurationHandler.GetReportSystemInfoDomain(),
                    ClientName = ClientConfigurationHandler.GetReportSystemInfoClientName(),
                    ClientSecurityKey = ClientConfigurationHandler.GetReportSystemInfoClientSecurityKey(),
                    UserApiKey = ClientConfigurationHandler.GetReportSystemInfoUserApiKey(),
                    AdditionalReportServerUrl = ClientConfigurationHandler.GetReportSystemInfoAdditionalDomain()
                }, AuthContractLogger, AuthClientHelper, AuthApiHelper);
            }
            return null;
        }
        public static InMemoryClientReportSystemInfoService CreateInMemoryClientReportInfoService()
        {
            return new InMemoryClientReportSystemInfoService();
        }
        public static RestClientLoggingService CreateRestClientLoggingService()
        {
            // Logging is enabled by a non-empty endpoint URL alone, where the other REST builders
            // check a settings-valid flag.
            if (!String.IsNullOrEmpty(ClientConfigurationHandler.GetLoggingEndPointUrl()))
            {
                return new RestClientLoggingService(new LoggingSettingsConnection()
                {
                    PrimaryServerUrl = ClientConfigurationHandler.GetLoggingEndPointUrl(),
                    ClientName = ClientConfigurationHandler.GetLoggingClientName(),
                    ClientSecurityKey = ClientConfigurationHandler.GetLoggingClientClientSecurityKey(),
                }, AuthContractLogger, AuthClientHelper, AuthApiHelper);
            }
            return null;
        }
        public static InMemoryClientLoggingService CreateInMemoryClientLoggingService()
        {
            return new InMemoryClientLoggingService();
        }
        /// <summary>
        /// Returns null unless the maintenance settings are valid; the connection takes the domain,
        /// client name and security key from configuration.
        /// </summary>
        public static RestClientMaintenanceService CreateRestClientMaintenanceService()
        {
            if (ClientConfigurationHandler.GetMaintenanceSettingsValid())
            {
                return new RestClientMaintenanceService(new MaintenanceSettingsConnection()
                {
                    ApiUrl = ClientConfigurationHandler.GetMaintenanceDomain(),
                    ClientName = ClientConfigurationHandler.GetMaintenanceClientName(),
                    ClientSecurityKey = ClientConfigurationHandler.GetMaintenanceClientSecurityKey(),
                }, AuthContractLogger, AuthClientHelper, AuthApiHelper);
            }
            return null;
        }
        public static InMemoryClientMaintenanceService CreateInMemoryClientMaintenanceService()
        {
            return new InMemoryClientMaintenanceService();
        }
        /// <summary>
        /// Returns null unless the health settings are valid; the connection fields follow the same
        /// domain, name and key pattern as maintenance.
        /// </summary>
        public static RestClientHealthService CreateRestClientHealthService()
        {
            if (ClientConfigurationHandler.GetHealthSettingsValid())
            {
                return new RestClientHealthService(new HealthSettingsConnection()
                {
                    ApiUrl = ClientConfigurationHandler.GetHealthDomain(),
                    ClientName = ClientConfigurationHandler.GetHealthClientName(),
                    ClientSecurityKey = ClientConfigurationHandler.GetHealthClientSecurityKey(),
                }, AuthContractLogger, AuthClientHelper, AuthApiHelper);
            }
            return null;
        }
        public static InMemoryClientHealthService CreateInMemoryClientHealthService()
        {
            return new InMemoryClientHealthService();
        }
        /// <summary>
        /// Returns null unless the news settings are valid.
        /// </summary>
        public static RestClientNewsService CreateRestClientNewsService()
        {
            if (ClientConfigurationHandler.GetNewsSettingsValid())
            {
                return new RestClientNewsService(GetNewsSettingsConnection(), AuthContractLogger, AuthClientHelper, AuthApiHelper);
            }
            return null;
        }

        /// <summary>
        /// Builds the news connection from configuration on every call and does not check validity
        /// itself; CreateRestClientNewsService calls it only after that check.
        /// </summary>
        public static NewsSettingsConnection GetNewsSettingsConnection()
        {
            return new NewsSettingsConnection()
            {
                ApiUrl = ClientConfigurationHandler.GetNewsDomain(),
                ClientName = ClientConfigurationHandler.GetNewsClientName(),
                ClientSecurityKey = ClientConfigurationHandler.GetNewsClientSecurityKey(),
            };
        }
        public static InMemoryClientNewsService CreateInMemoryClientNewsService()
        {
            return new InMemoryClientNewsService();
        }
        /// <summary>
        /// Rest and GraphQL both get a HeartbeatRestClient and Test gets a HeartbeatTestClient, but
        /// both share _heartbeatClient.
        /// </summary>
        public static IHeartbeatClient CreateHeartbeatClient()
        {
            var type = ClientConfigurationHandler.GetClientCommunicationType();
            switch (type)
            {
                case ClientCommunicationType.Rest:
                case ClientCommunicationType.GraphQL:
                    if (_heartbeatClient == null)
                    {
                        _heartbeatClient = new HeartbeatRestClient();
                    }
                    return _heartbeatClient;
                case ClientCommunicationType.Test:
                    if (_heartbeatClient == null)
                        _heartbeatClient = new HeartbeatTestClient();
                    return _heartbeatClient;
                default:
                    throw new Exception("Can't create client logging heartbeat client!");
            }
        }
        /// <summary>
        /// The enabled flag, debug-log flag and expiry seconds are read only when the field is
        /// null, so configuration changes after that take effect only after Reset.
        /// </summary>
        public static Auth4CacheService CreateCacheService()
        {
            if (_userCacheService == null)
            {
                var settings = new AuthContractCacheSettings()
                {
                    Enabled = ClientConfigurationHandler.GetUserCacheEnabled(),
                    CacheDebugLog= ClientConfigurationHandler.GetUserCacheDebugLogEnabled(),
                    ExpireTimeInSeconds = ClientConfigurationHandler.GetUserCacheValidInSeconds(),
                };
                _userCacheService = new Auth4CacheService(
                    AuthContractLogger, 
                    settings, 
                    AuthContractDateTimeProvider);
            }
            return _userCacheService;
        }

        #region generic
        #region AuthContract.
        /// <summary>
        /// Every access returns a new handler.
        /// </summary>
        public static IAuthContractAssemblyHandler AuthContractAssemblyHandler
        {
            get
            {
                return new AuthContractAssemblyHandler();
            }
        }

        #endregion
        #region ApiClientFactory
        /// <summary>
        /// Read from configuration on each access; the same URL also serves as the token endpoint
        /// in AccessTokenSettings.
        /// </summary>
        public static string ApiUrl
        {
            get
            {
                return ClientConfigurationHandler.GetAuthServerUrl();
            }
        }
        /// <summary>
        /// Unlike most helpers here, the logger comes from ClientConfigurationHandler rather than
        /// being constructed.
        /// </summary>
        public static IAuthContractLogger AuthContractLogger
        {
            get
            {
                return ClientConfigurationHandler.GetAuthContractLogger();
            }
        }
        public static IAuthContractJsonConverter AuthContractJsonConverter
        {
            get
            {
                return new AuthContractJsonConverter();
            }
        }
        public static IAuthContractThreading AuthContractThreading
        {
            get
            {
                return new AuthContractThreading();
            }
        }
        /// <summary>
        /// Each access builds a new helper around a new JSON converter.
        /// </summary>
        public static AuthApiHelper AuthApiHelper
        {
            get
            {
                return new AuthApiHelper(AuthContractJsonConverter);
            }
        }
        public static IAuthClientHelper AuthClientHelper
        {
            get
            {
                return ClientConfigurationHandler.GetAuthClientHelper();
            }
        }
        /// <summary>
        /// Each access builds new settings; the token endpoint is the auth server URL, together
        /// with the configured client id, scope and secret.
        /// </summary>
        public static AccessTokenSettings AccessTokenSettings
        {
            get
            {
                return new AccessTokenSettings()
                {
                    AccessTokenEndPoint = ClientConfigurationHandler.GetAuthServerUrl(),
                    ClientId = ClientConfigurationHandler.GetClientId(),
                    Scope = ClientConfigurationHandler.GetScope(),
                    Secret = ClientConfigurationHandler.GetSecret()
                };
            }
        }
        /// <summary>
        /// The manager is built over its own new copy of AccessTokenSettings.
        /// </summary>
        public static IAuthClientAccessTokenManager AuthClientAccessTokenManager
        {
            get
            {
                return new AuthClientAccessTokenManager(AccessTokenSettings);
            }
        }
        /// <summary>
        /// Each access builds a new chain of settings, token manager, logger, API helper and
        /// date-time provider, so services created at different times do not share token state
        /// through this property.
        /// </summary>
        public static AccessTokenService AccessTokenService
        {
            get
            {
                return new AccessTokenService(
                    AccessTokenSettings,
                    AuthClientAccessTokenManager,
                    AuthContractLogger,
                    AuthApiHelper,
                    AuthContractDateTimeProvider,
                    120);
            }
        }

        #endregion
        #region ReportInfoService
        public static IAuthContractDateTimeProvider AuthContractDateTimeProvider
        {
            get
            {
                return ClientConfigurationHandler.GetAuthContractDateTimeProvider();
            }
        }
        /// <summary>
        /// A new handler is built on every access and given the configured report system info
        /// encryption key before it is returned.
        /// </summary>
        public static IAuthContractCryptionHandler AuthContractCryptionHandler
        {
            get
            {
                var retVal = new AuthContractCryptionHandler();
                retVal.AddUsingKey(ClientConfigurationHandler.GetReportSystemInfoEncryptionKey());
                return retVal;
            }
        }
        /// <summary>
        /// Combines a new assembly handler, JSON converter and keyed crypt handler with the
        /// configured logger.
        /// </summary>
        public static ReportSystemInfoService ReportSystemInfoService
        {
            get
            {
                return new ReportSystemInfoService(AuthContractAssemblyHandler, AuthContractJsonConverter, AuthContractCryptionHandler, AuthContractLogger);
            }
        }
        #endregion
        #endregion
    }
}
