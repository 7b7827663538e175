// Stand-in for the outside authorization SDK: the REST and GraphQL clients, which post JSON through
// IAuthClientHelper to the URL of their connection and return what the server answered.
using System;
using System.Collections.Generic;
using PelveTix.Auth.Client.Code.ApiClients.AccessToken;
using PelveTix.Auth.Client.Code.ApiClients.Connections;
using PelveTix.Auth.Client.Models;
using PelveTix.Auth.Client.Models.Logging;
using PelveTix.Auth.Client.SharedInterfaces;
using PelveTix.Auth.Contract.ConfigEntities.Applications;
using PelveTix.Auth.Contract.Models;
using PelveTix.Auth.Contract.Models.SyncParams;
using PelveTix.Auth.Contract.SharedInterfaces;

namespace PelveTix.Auth.Client.Code.ApiClients.Rest
{
    public class RestClientAuthService : IClientAuthService
    {
        private readonly AuthClientConnection _connection;
        private readonly IAuthClientHelper _clientHelper;

        public RestClientAuthService(AuthClientConnection connection, IAuthContractLogger logger, IAuthClientHelper clientHelper,
            AuthApiHelper authApiHelper, AccessTokenService accessTokenService, AccessTokenSettings accessTokenSettings)
        {
            _connection = connection;
            _clientHelper = clientHelper;
        }

        public bool ValidateUser(string clientId, string userName, string password)
        {
            return Post<bool>(nameof(ValidateUser), new { clientId, userName, password });
        }

        public AuthUserInfoAndClaimsModel GetUserByUserName(string clientId, string userName, string tenantId = null)
        {
            return Post<AuthUserInfoAndClaimsModel>(nameof(GetUserByUserName), new { clientId, userName, tenantId });
        }

        public IEnumerable<AuthSharedUserBaseModel> GetAllActiveUsers(string tenantId)
        {
            return Post<List<AuthSharedUserBaseModel>>(nameof(GetAllActiveUsers), new { tenantId });
        }

        public bool IsUserInRole(string clientId, string userName, string roleName)
        {
            return Post<bool>(nameof(IsUserInRole), new { clientId, userName, roleName });
        }

        public bool RoleExists(string clientId, string roleName)
        {
            return Post<bool>(nameof(RoleExists), new { clientId, roleName });
        }

        public IEnumerable<AuthSharedUserBaseModel> GetUsersInRole(string clientId, string roleName)
        {
            return Post<List<AuthSharedUserBaseModel>>(nameof(GetUsersInRole), new { clientId, roleName });
        }

        public IEnumerable<ApplicationConfig> GetApplicationsSync(ApplicationSyncParams applicationSyncParams)
        {
            return Post<List<ApplicationConfig>>(nameof(GetApplicationsSync), applicationSyncParams);
        }

        private T Post<T>(string operation, object body)
        {
            return _clientHelper.PostJson<T>(_connection.ApiUrl.TrimEnd('/') + "/" + operation, body);
        }
    }

    public abstract class RestClientSendService
    {
        private readonly IAuthContractLogger _logger;
        private readonly IAuthClientHelper _clientHelper;

        protected RestClientSendService(IAuthContractLogger logger, IAuthClientHelper clientHelper)
        {
            _logger = logger;
            _clientHelper = clientHelper;
        }

        protected bool Send(string url, object body)
        {
            try
            {
                return _clientHelper.PostJson<bool>(url, body);
            }
            catch (Exception exception)
            {
                _logger.LogError("Failed to post to " + url, exception);
                return false;
            }
        }
    }

    public class RestClientReportInfoService : RestClientSendService, IClientReportInfoService
    {
        private readonly ReportInfoSettingsConnection _connection;

        public RestClientReportInfoService(ReportInfoSettingsConnection connection, IAuthContractLogger logger, IAuthClientHelper clientHelper, AuthApiHelper authApiHelper)
            : base(logger, clientHelper)
        {
            _connection = connection;
        }

        public bool SendCommandMessage(CommandMessageWebContract commandMessage)
        {
            var sent = Send(_connection.ReportServerUrl, commandMessage);
            if (!string.IsNullOrEmpty(_connection.AdditionalReportServerUrl))
            {
                sent = Send(_connection.AdditionalReportServerUrl, commandMessage) && sent;
            }
            return sent;
        }
    }

    public class RestClientLoggingService : RestClientSendService, IClientLoggingService
    {
        private readonly LoggingSettingsConnection _connection;

        public RestClientLoggingService(LoggingSettingsConnection connection, IAuthContractLogger logger, IAuthClientHelper clientHelper, AuthApiHelper authApiHelper)
            : base(logger, clientHelper)
        {
            _connection = connection;
        }

        public bool SendHeartbeatMessage(HeartbeatMessage heartbeatMessage)
        {
            return Send(_connection.PrimaryServerUrl, heartbeatMessage);
        }
    }

    public class RestClientMaintenanceService : IClientMaintenanceService
    {
        public RestClientMaintenanceService(MaintenanceSettingsConnection connection, IAuthContractLogger logger, IAuthClientHelper clientHelper, AuthApiHelper authApiHelper)
        {
        }
    }

    public class RestClientHealthService : IClientHealthService
    {
        public RestClientHealthService(HealthSettingsConnection connection, IAuthContractLogger logger, IAuthClientHelper clientHelper, AuthApiHelper authApiHelper)
        {
        }
    }

    public class RestClientNewsService : IClientNewsService
    {
        public RestClientNewsService(NewsSettingsConnection connection, IAuthContractLogger logger, IAuthClientHelper clientHelper, AuthApiHelper authApiHelper)
        {
        }
    }
}

namespace PelveTix.Auth.Client.Code.ApiClients.GraphQL
{
    // Sends the same calls as the REST client, to the graphql endpoint.
    public class GraphQLClientAuthService : Rest.RestClientAuthService
    {
        public GraphQLClientAuthService(AuthClientConnection connection, IAuthContractLogger logger, IAuthClientHelper clientHelper, IAuthContractJsonConverter jsonConverter,
            AuthApiHelper authApiHelper, AccessTokenService accessTokenService, AccessTokenSettings accessTokenSettings)
            : base(connection, logger, clientHelper, authApiHelper, accessTokenService, accessTokenSettings)
        {
        }
    }
}

namespace PelveTix.Auth.Client.Code.ApiClients.Connections
{
    public class AuthClientConnection
    {
        public string ApiUrl { get; set; }
    }

    public class ReportInfoSettingsConnection
    {
        public string ReportServerUrl { get; set; }
        public string ClientName { get; set; }
        public string ClientSecurityKey { get; set; }
        public string UserApiKey { get; set; }
        public string AdditionalReportServerUrl { get; set; }
    }

    public class LoggingSettingsConnection
    {
        public string PrimaryServerUrl { get; set; }
        public string ClientName { get; set; }
        public string ClientSecurityKey { get; set; }
    }

    public class MaintenanceSettingsConnection
    {
        public string ApiUrl { get; set; }
        public string ClientName { get; set; }
        public string ClientSecurityKey { get; set; }
    }

    public class HealthSettingsConnection : MaintenanceSettingsConnection
    {
    }

    public class NewsSettingsConnection : MaintenanceSettingsConnection
    {
    }
}

namespace PelveTix.Auth.Client.Code.ApiClients.AccessToken
{
    public class AccessTokenSettings
    {
        public string AccessTokenEndPoint { get; set; }
        public string ClientId { get; set; }
        public string Scope { get; set; }
        public string Secret { get; set; }
    }

    public class AccessTokenService
    {
        public AccessTokenService(AccessTokenSettings settings, IAuthClientAccessTokenManager tokenManager, IAuthContractLogger logger,
            AuthApiHelper authApiHelper, IAuthContractDateTimeProvider dateTimeProvider, int renewBeforeExpireInSeconds)
        {
            Settings = settings;
            TokenManager = tokenManager;
            RenewBeforeExpireInSeconds = renewBeforeExpireInSeconds;
        }

        public AccessTokenSettings Settings { get; }
        public IAuthClientAccessTokenManager TokenManager { get; }
        public int RenewBeforeExpireInSeconds { get; }
    }
}
