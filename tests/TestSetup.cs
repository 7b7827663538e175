/*
 * Builds a shared fake environment for the auth client tests, with one application, one tenant and
 * two users. Because the configuration handler and the service factory are used statically, the
 * assembly turns off parallel tests, and UseTestData resets both before loading new data.
 * UseTestData builds the application, adds users made by User and registers everything with the
 * handler. AppConfigDefinition hands that same application instance to the active configuration.
 */
using System.Collections.Generic;
using System.Linq;
using LanviTro.Auth.Client.Web.Code.Security.Auth4;
using LanviTro.Auth.Client.Web.Code.Security.Auth4.Models;
using LanviTro.Auth.Client.Web.Configuration;
using PelveTix.Auth.Client.Code.ApiClients.InMemory.TestData;
using PelveTix.Auth.Contract.ConfigEntities.Applications;
using PelveTix.Auth.Contract.ConfigEntities.Tenants;
using PelveTix.Auth.Contract.Definitions.AppConfigs;
using PelveTix.Auth.Contract.Models;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LanviTro.Auth.Tests
{
    /// <summary>
    /// Resets the static settings and factory, and makes the application, tenant and users that the
    /// in-memory sign-in service answers from.
    /// </summary>
    public static class TestSetup
    {
        /// <summary>
        /// Default tenant for the tenant config and for each user's "tid" claim; ClientId is the
        /// only client registered on the application.
        /// </summary>
        public const string TenantId = "c1_crm_tenant_main";
        public const string ClientId = "c1_crm_client_sync";

        public static void Reset()
        {
            // Clears the static settings and then resets the factory, so no settings or factory
            // state from an earlier test carries into the next one.
            ClientConfigurationHandler.ClearSettings();
            Auth4ClientServiceFactory.Reset();
        }

        public static ApplicationConfig Application(string applicationId = "c1_crm_app_main")
        {
            return new ApplicationConfig
            {
                ApplicationId = applicationId,
                PrefixName = "Crm",
                Roles = { new RoleConfig { RoleId = "c1_crm_ApplicationRole_admin", Name = "Admin" }, new RoleConfig { RoleId = "c1_crm_ApplicationRole_reader", Name = "Reader" } },
                Activities = { new ActivityConfig { ActivityId = "c1_crm_activity_edit", Name = "Edit", ClaimValue = "crm_edit" } },
                ApplicationClients = { new ApplicationClientConfig { ClientId = ClientId, Secret = "secret", AllowedScopes = new List<string> { "openid", "crm_api" } } }
            };
        }

        /// <summary>
        /// roleId must match one of the two roles from Application(), or Single throws. For
        /// example, User("u3", "carol", "pw", "c1_crm_ApplicationRole_reader") gives "carol
        /// display", account "acc-u3", the role name "Reader" and a tid claim of TenantId.
        /// </summary>
        public static AuthUserInfoAndClaimsModel User(string userId, string userName, string password, string roleId, string tenantId = TenantId)
        {
            return new AuthUserInfoAndClaimsModel
            {
                UserId = userId,
                DisplayName = userName + " display",
                Detail = new AuthUserDetailModel { FirstName = userName + " first", LastName = userName + " last" },
                Accounts = { new AuthAccountModel { AccountId = "acc-" + userId, Username = userName, Password = password, UserClaims = { new AuthClaimModel { Type = "tid", Value = tenantId } } } },
                Roles = { new AuthRoleModel { RoleId = roleId, Name = Application().Roles.Single(x => x.RoleId == roleId).Name } }
            };
        }

        /// <summary>
        /// Communication type Test with alice (Admin) and bob (Reader) in the tenant.
        /// </summary>
        public static InMemoryTestDataParams UseTestData(params AuthUserInfoAndClaimsModel[] extraUsers)
        {
            // Resets first so the communication type, test data and configurations below replace
            // anything left from before.
            Reset();
            ClientConfigurationHandler.SetClientCommunicationType(ClientCommunicationType.Test);
            var application = Application();
            var data = new InMemoryTestDataParams
            {
                Application = application,
                Tenants = { new TenantConfig { TenantId = TenantId, Name = "Main" } },
                Users = { User("u1", "alice", "alice-pw", "c1_crm_ApplicationRole_admin"), User("u2", "bob", "bob-pw", "c1_crm_ApplicationRole_reader") }
            };
            // Extra users come after alice and bob, and duplicate user ids are not checked.
            data.Users.AddRange(extraUsers);
            ClientConfigurationHandler.SetTestData(data);
            // Uses the same application instance as the test data; the tenant here is a separate
            // object with the same values.
            ClientConfigurationHandler.SetActiveConfigurations(new AppConfigDefinition(application),
                new[] { new AuthorizationActivityType(1, "Crm", "Edit", "Edit items", false, true, "edit") },
                new[] { new AuthorizationRoleType { Id = "1", Name = "Admin" }, new AuthorizationRoleType { Id = "2", Name = "Reader" } },
                new TenantConfig { TenantId = TenantId, Name = "Main" });
            return data;
        }
    }

    /// <summary>
    /// Returns the application it was constructed with, unchanged, on every call.
    /// </summary>
    public class AppConfigDefinition : IAppConfigDefinition
    {
        private readonly ApplicationConfig _application;

        public AppConfigDefinition(ApplicationConfig application)
        {
            _application = application;
        }

        public ApplicationConfig GetApplication()
        {
            return _application;
        }
    }
}
