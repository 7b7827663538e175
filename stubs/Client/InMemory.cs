// Stand-in for the outside authorization SDK: the in-memory sign-in service (communication type Test),
// answering from the lists it is given, and the in-memory report, logging and other services.
using System;
using System.Collections.Generic;
using System.Linq;
using PelveTix.Auth.Client.Code.ApiClients;
using PelveTix.Auth.Client.Models;
using PelveTix.Auth.Client.Models.Logging;
using PelveTix.Auth.Contract.ConfigEntities.Applications;
using PelveTix.Auth.Contract.ConfigEntities.Tenants;
using PelveTix.Auth.Contract.Models;
using PelveTix.Auth.Contract.Models.SyncParams;
using PelveTix.Auth.Contract.SharedInterfaces;

namespace PelveTix.Auth.Client.Code.InMemory
{
    public class InMemoryClientAuthService : IClientAuthService
    {
        private readonly int _sleepMs;
        private readonly IAuthContractThreading _threading;

        public InMemoryClientAuthService(int sleepMs, IAuthContractThreading threading)
        {
            _sleepMs = sleepMs;
            _threading = threading;
        }

        public List<ApplicationConfig> Applications { get; } = new List<ApplicationConfig>();
        public List<AuthUserInfoAndClaimsModel> Users { get; } = new List<AuthUserInfoAndClaimsModel>();
        public List<object> Groups { get; } = new List<object>();
        public List<object> Companies { get; } = new List<object>();
        public List<TenantConfig> Tenants { get; } = new List<TenantConfig>();

        public bool ValidateUser(string clientId, string userName, string password)
        {
            Wait();
            return !string.IsNullOrEmpty(password) &&
                Users.Any(u => u.Accounts.Any(a => IsName(a, userName) && a.Password == password));
        }

        public AuthUserInfoAndClaimsModel GetUserByUserName(string clientId, string userName, string tenantId = null)
        {
            Wait();
            return Users.FirstOrDefault(u => u.Accounts.Any(a => IsName(a, userName)));
        }

        public IEnumerable<AuthSharedUserBaseModel> GetAllActiveUsers(string tenantId)
        {
            Wait();
            return Users.Where(u => u.Accounts.Any(a => a.UserClaims.Any(c => c.Type == "tid" && c.Value == tenantId)))
                .Select(ToSharedUser).ToList();
        }

        public bool IsUserInRole(string clientId, string userName, string roleName)
        {
            var user = GetUserByUserName(clientId, userName);
            return user != null && user.Roles.Any(r => r.Name == roleName);
        }

        public bool RoleExists(string clientId, string roleName)
        {
            Wait();
            return Applications.Any(a => a.Roles.Any(r => r.Name == roleName));
        }

        public IEnumerable<AuthSharedUserBaseModel> GetUsersInRole(string clientId, string roleName)
        {
            Wait();
            return Users.Where(u => u.Roles.Any(r => r.Name == roleName)).Select(ToSharedUser).ToList();
        }

        public IEnumerable<ApplicationConfig> GetApplicationsSync(ApplicationSyncParams applicationSyncParams)
        {
            Wait();
            var known = Tenants.Any(t => applicationSyncParams.TenantIds.Contains(t.TenantId));
            return known ? Applications.ToList() : new List<ApplicationConfig>();
        }

        private void Wait()
        {
            if (_sleepMs > 0)
            {
                _threading.Sleep(_sleepMs);
            }
        }

        private static bool IsName(AuthAccountModel account, string userName)
        {
            return string.Equals(account.Username, userName, StringComparison.OrdinalIgnoreCase);
        }

        private static AuthSharedUserBaseModel ToSharedUser(AuthUserInfoAndClaimsModel user)
        {
            return new AuthSharedUserBaseModel
            {
                UserId = user.UserId,
                UserNames = user.Accounts.Select(a => a.Username).Where(n => !string.IsNullOrEmpty(n)).ToList(),
                DisplayName = user.DisplayName,
                FirstName = user.Detail?.FirstName,
                LastName = user.Detail?.LastName,
                Roles = user.Roles.Select(r => new AuthSharedRoleModel { RoleId = r.RoleId, RoleName = r.Name }).ToList(),
                CustomFieldWithStringValueModels = user.CustomFieldValues.Select(c => new AuthCustomFieldWithStringValueModel
                {
                    CustomFieldId = c.CustomFieldId,
                    Value = c.StringValue ?? c.IntValue?.ToString() ?? c.DecimalValue?.ToString() ?? c.BoolValue?.ToString() ?? c.DateTimeValue ?? c.TimeSpanValue,
                    CustomFieldEntityId = c.CustomFieldEntityId,
                    CustomFieldValueId = c.CustomFieldValueId,
                    DataType = c.DataType
                }).ToList()
            };
        }
    }
}

namespace PelveTix.Auth.Client.Code.ApiClients.InMemory
{
    public class InMemoryClientLoggingService : IClientLoggingService
    {
        public List<HeartbeatMessage> HeartbeatMessages { get; } = new List<HeartbeatMessage>();

        public bool SendHeartbeatMessage(HeartbeatMessage heartbeatMessage)
        {
            lock (HeartbeatMessages)
            {
                HeartbeatMessages.Add(heartbeatMessage);
            }
            return true;
        }
    }

    public class InMemoryClientReportSystemInfoService : IClientReportInfoService
    {
        public List<CommandMessageWebContract> CommandMessages { get; } = new List<CommandMessageWebContract>();

        public bool SendCommandMessage(CommandMessageWebContract commandMessage)
        {
            CommandMessages.Add(commandMessage);
            return true;
        }
    }

    public class InMemoryClientMaintenanceService : IClientMaintenanceService
    {
    }

    public class InMemoryClientHealthService : IClientHealthService
    {
    }

    public class InMemoryClientNewsService : IClientNewsService
    {
    }
}

namespace PelveTix.Auth.Client.Code.ApiClients.InMemory.TestData
{
    public class InMemoryTestDataParams
    {
        public ApplicationConfig Application { get; set; }
        public List<AuthUserInfoAndClaimsModel> Users { get; set; } = new List<AuthUserInfoAndClaimsModel>();
        public List<object> Groups { get; set; } = new List<object>();
        public List<object> Companies { get; set; } = new List<object>();
        public List<TenantConfig> Tenants { get; set; } = new List<TenantConfig>();
    }

    public class InMemoryBaseTestData
    {
        private readonly ApplicationConfig _application;
        private readonly TenantConfig _tenant;

        public InMemoryBaseTestData(ApplicationConfig application, TenantConfig tenant)
        {
            _application = application;
            _tenant = tenant;
        }

        public InMemoryTestDataParams CreateBaseTestDataParams()
        {
            return new InMemoryTestDataParams
            {
                Application = _application,
                Tenants = new List<TenantConfig> { _tenant }
            };
        }
    }
}

namespace PelveTix.Auth.Client.Code.ApiClients.NotImplemented
{
    public class NotImplementedClientReportSystemInfoService : IClientReportInfoService
    {
        public bool SendCommandMessage(CommandMessageWebContract commandMessage)
        {
            return false;
        }
    }

    public class NotImplementedClientLoggingService : IClientLoggingService
    {
        public bool SendHeartbeatMessage(HeartbeatMessage heartbeatMessage)
        {
            return false;
        }
    }

    public class NotImplementedClientMaintenanceService : IClientMaintenanceService
    {
    }

    public class NotImplementedClientHealthService : IClientHealthService
    {
    }

    public class NotImplementedClientNewsService : IClientNewsService
    {
    }
}
