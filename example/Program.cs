/*
 * Runs a console walk-through of the sign-in stack. It parses a JSON test-data file and registers
 * the application, numbered activities and roles, and the file's first tenant as the active
 * configuration. It then loads the test data and sets up logging, all before the first Membership
 * or Roles call. Next it prints the results of user and role queries. Finally it sends a system
 * report, writes one customer log line and sends a heartbeat.
 */
using System;
using System.IO;
using System.Linq;
using System.Web.Security;
using LanviTro.Auth.Client.Web.Code.Logging.VPLogs;
using LanviTro.Auth.Client.Web.Code.Security.Auth4;
using LanviTro.Auth.Client.Web.Code.Security.Auth4.Models;
using LanviTro.Auth.Client.Web.Configuration;
using LanviTro.Auth.Client.Web.Definitions;
using LanviTro.Auth.Client.Web.Services;
using LanviTro.Auth.Shared.SharedImplementations.AuthContract;
using PelveTix.Auth.Client.Code.ApiClients.InMemory.TestData;
using PelveTix.Auth.Contract.ConfigEntities.Applications;
using PelveTix.Auth.Contract.Definitions.AppConfigs;

namespace Security.Example
{
    /// <summary>
    /// Does the ASP.NET host's part: App.config registers the providers, and this program applies
    /// the application's configuration, then signs a user in and calls the library's services.
    /// </summary>
    public class Program
    {
        /// <summary>
        /// Serves the application parsed from the data file as the active application definition;
        /// GetApplication returns that same instance on every call.
        /// </summary>
        private class AppConfigDefinition : IAppConfigDefinition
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

        /// <summary>
        /// Expects exactly three arguments: data file path, user name and password. It returns 1
        /// after printing the usage line when the count differs, and 0 after a full run.
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.WriteLine("Usage: Security.Example.exe <data.json> <user name> <password>");
                return 1;
            }
            var userName = args[1];
            // The whole file must parse as InMemoryTestDataParams, holding the application, users
            // and tenants in that shape.
            var data = new AuthContractJsonConverter().DeserializeObject<InMemoryTestDataParams>(File.ReadAllText(args[0]));
            var application = data.Application;
            var claimTypePrefix = ConfigDefinitionsHelper.GetClaimTypePrefix(application.PrefixName);

            // Activity and role ids are list positions plus one, so the first of each gets 1
            // (roles get the string "1"). Replace strips every occurrence of the claim-type
            // prefix, not just a leading one. For example, with prefix "p/", a claim value
            // "p/edit" becomes "edit". First needs at least one tenant in the file.
            ClientConfigurationHandler.SetActiveConfigurations(new AppConfigDefinition(application),
                application.Activities.Select((x, i) => new AuthorizationActivityType(i + 1, application.PrefixName, x.Name, x.Name, false, true, x.ClaimValue.Replace(claimTypePrefix, ""))).ToList(),
                application.Roles.Select((x, i) => new AuthorizationRoleType { Id = (i + 1).ToString(), Name = x.Name, Active = true }).ToList(),
                data.Tenants.First());
            ClientConfigurationHandler.SetTestData(data);
            // Must run before the VPLogManager.GetLogger call further down.
            VPLogManager.Configure();

            // The result is only printed and used in the log text; the lookups below run whether
            // or not sign-in succeeded.
            var valid = Membership.ValidateUser(userName, args[2]);
            Console.WriteLine($"ValidateUser: {valid}");
            // The cast requires the configured membership provider to return an
            // Auth4MembershipUser; any other type throws InvalidCastException.
            var user = (Auth4MembershipUser)Membership.GetUser(userName);
            Console.WriteLine($"GetUser: id '{user.UserId}', name '{user.DisplayName}', tenant '{user.TenantId}'");
            Console.WriteLine($"  roles: {string.Join(", ", user.UserRoles.Select(x => x.Name))}");
            Console.WriteLine($"  activities: {string.Join(", ", user.UserActivities.Select(x => x.Name))}");
            Console.WriteLine($"  custom fields: {string.Join(", ", user.UserCustomFieldValues.Select(x => x.CustomFieldId + "=" + x.Value))}");

            // The application's first role serves as the sample role for the role queries, so the
            // application needs at least one role.
            var role = application.Roles.First().Name;
            Console.WriteLine($"GetRolesForUser: {string.Join(", ", Roles.GetRolesForUser(userName))}");
            Console.WriteLine($"IsUserInRole({role}): {Roles.IsUserInRole(userName, role)}");
            Console.WriteLine($"GetAllRoles: {string.Join(", ", Roles.GetAllRoles())}");
            Console.WriteLine($"GetUsersInRole({role}): {string.Join(", ", Roles.GetUsersInRole(role))}");
            // MembershipUserCollection is non-generic, so Cast is needed before Select.
            Console.WriteLine($"GetAllUsers: {string.Join(", ", Membership.GetAllUsers().Cast<MembershipUser>().Select(x => x.UserName))}");

            // The supplied function passes its argument to a new TestReportSendInfoAddData and
            // always reports success by returning true.
            var report = ClientReportSendInfoService.SendInfo(new ReportSendInfoParams
            {
                IpAdress = "127.0.0.1",
                ReportSendInfoFunction = x => { new TestReportSendInfoAddData().Add(x); return true; }
            });
            Console.WriteLine($"SendInfo: success {report.IsSuccess}, errors [{string.Join("; ", report.Errors)}]");
            Console.WriteLine($"  items: {string.Join(", ", report.ReportSystemInfoContract.SystemInfoItems.Select(x => x.Title))}");

            // The message reads, for example, "Sign-in failed: ann" when validation returned
            // false, followed by the user's id, the user's tenant id and the configured tenant
            // name.
            VPLogManager.GetLogger(typeof(Program)).LogCustomer(LogItemType.Info, (valid ? "Sign-in succeeded: " : "Sign-in failed: ") + userName, user.UserId, user.TenantId, ClientConfigurationHandler.GetTenantName());

            var heartbeatClient = Auth4ClientServiceFactory.CreateHeartbeatClient();
            heartbeatClient.Heartbeat("example run", "example", 60);
            // Printing the runtime type shows which client implementation the factory chose.
            Console.WriteLine($"Heartbeat: sent through {heartbeatClient.GetType().Name}");
            return 0;
        }
    }
}
