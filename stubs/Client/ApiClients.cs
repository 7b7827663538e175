// Stand-in for the outside authorization SDK: the service interfaces the client library calls.
using System.Collections.Generic;
using PelveTix.Auth.Client.Models;
using PelveTix.Auth.Client.Models.Logging;
using PelveTix.Auth.Contract.ConfigEntities.Applications;
using PelveTix.Auth.Contract.Models;
using PelveTix.Auth.Contract.Models.SyncParams;
using PelveTix.Auth.Contract.SharedInterfaces;

namespace PelveTix.Auth.Client.Code.ApiClients
{
    public interface IClientAuthService
    {
        bool ValidateUser(string clientId, string userName, string password);
        AuthUserInfoAndClaimsModel GetUserByUserName(string clientId, string userName, string tenantId = null);
        IEnumerable<AuthSharedUserBaseModel> GetAllActiveUsers(string tenantId);
        bool IsUserInRole(string clientId, string userName, string roleName);
        bool RoleExists(string clientId, string roleName);
        IEnumerable<AuthSharedUserBaseModel> GetUsersInRole(string clientId, string roleName);
        IEnumerable<ApplicationConfig> GetApplicationsSync(ApplicationSyncParams applicationSyncParams);
    }

    public interface IClientLoggingService
    {
        bool SendHeartbeatMessage(HeartbeatMessage heartbeatMessage);
    }

    public interface IClientReportInfoService
    {
        bool SendCommandMessage(CommandMessageWebContract commandMessage);
    }

    public interface IClientMaintenanceService
    {
    }

    public interface IClientHealthService
    {
    }

    public interface IClientNewsService
    {
    }

    public class AuthApiHelper
    {
        public AuthApiHelper(IAuthContractJsonConverter jsonConverter)
        {
        }

        // The name shown for a user whose real user name is not handed out.
        public static string GetHiddenUserName(string userId)
        {
            return "user_" + userId;
        }
    }
}

namespace PelveTix.Auth.Client.SharedInterfaces
{
    public interface IAuthClientHelper
    {
        T PostJson<T>(string url, object body);
    }

    public interface IAuthClientAccessTokenManager
    {
    }
}
