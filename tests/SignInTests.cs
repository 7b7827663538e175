/*
 * Checks Auth4MembershipProvider against the in-memory auth service seeded by TestSetup. It covers
 * password checks, how a user from the service is mapped to an Auth4MembershipUser for the
 * configured tenant and active configurations, paging through all users, and the user cache. The
 * cache tests swap in a test clock through ClientConfigurationHandler and move it by hand across
 * the expiry. The last test covers how CustomFieldValueHelper turns each custom field data type
 * into a string.
 */
using System;
using System.Linq;
using LanviTro.Auth.Client.Web.Code.Security.Auth4;
using LanviTro.Auth.Client.Web.Code.Security.Auth4.Models;
using LanviTro.Auth.Client.Web.Configuration;
using LanviTro.Auth.Shared.SharedImplementations.AuthContract;
using PelveTix.Auth.Client.Code.InMemory;
using PelveTix.Auth.Contract.ConfigEntities.Tenants;
using PelveTix.Auth.Contract.Models;
using Xunit;

namespace LanviTro.Auth.Tests
{
    public class SignInTests
    {
        /// <summary>
        /// Cast on every access; the factory keeps one instance, so this is the same seeded service
        /// the provider uses.
        /// </summary>
        private static InMemoryClientAuthService Service
        {
            get { return (InMemoryClientAuthService)Auth4ClientServiceFactory.CreateClientAuthService(); }
        }

        /// <summary>
        /// Sets a fixed clock and enables the user cache with the given lifetime. It returns the
        /// clock so a test can move time forward.
        /// </summary>
        private static TestAuthContractDateTimeProvider UseCache(int validInSeconds)
        {
            var clock = new TestAuthContractDateTimeProvider { UtcNow = new DateTime(2026, 1, 1, 12, 0, 0, DateTimeKind.Utc) };
            ClientConfigurationHandler.SetAuthContractDateTimeProvider(clock);
            ClientConfigurationHandler.SetUserCacheEnabled(true);
            ClientConfigurationHandler.SetUserCacheValidInSeconds(validInSeconds);
            return clock;
        }

        [Fact]
        public void ValidateUser_AcceptsOnlyTheRightPassword()
        {
            TestSetup.UseTestData();
            var provider = new Auth4MembershipProvider();

            Assert.True(provider.ValidateUser("alice", "alice-pw"));
            Assert.False(provider.ValidateUser("alice", "bob-pw"));
            // An empty password is rejected like a wrong one.
            Assert.False(provider.ValidateUser("alice", ""));
            Assert.False(provider.ValidateUser("nobody", "alice-pw"));
        }

        [Fact]
        public void GetUser_MapsTheUserForTheConfiguredTenant()
        {
            var data = TestSetup.UseTestData();
            var alice = data.Users[0];
            // An account whose tid claim names another tenant, which the mapping must drop.
            alice.Accounts.Add(new AuthAccountModel { AccountId = "acc-other", Username = "alice.other", UserClaims = { new AuthClaimModel { Type = "tid", Value = "c1_crm_tenant_other" } } });
            // A role whose id carries another prefix is dropped, instead of raising the missing
            // role type error shown further down.
            alice.Roles.Add(new AuthRoleModel { RoleId = "c1_other_ApplicationRole_x", Name = "Unknown to the application" });
            // Only claims of type activity count as activities. Here crm_edit loses its crm_
            // prefix and edit maps to activity type 1, while the same value under type role is
            // ignored.
            alice.RoleClaims.Add(new AuthClaimModel { Type = "activity", Value = "crm_edit" });
            alice.RoleClaims.Add(new AuthClaimModel { Type = "role", Value = "crm_edit" });
            // A Date field keeps only its date part and is given the tenant id and the data type
            // name.
            alice.CustomFieldValues.Add(new AuthCustomFieldWithValueModel { CustomFieldId = "cf1", DataType = AuthCustomFieldDataType.Date, DateTimeValue = "2024-03-05T10:00:00" });
            alice.Claims.Add(new AuthClaimModel { Type = "email", Value = "alice@example.org" });

            var user = (Auth4MembershipUser)new Auth4MembershipProvider().GetUser("alice", false);

            Assert.Equal("alice", user.UserName);
            Assert.Equal(new[] { "u1", "alice display", "alice first", "alice last" }, new[] { user.UserId, user.DisplayName, user.FirstName, user.LastName });
            Assert.Equal(new[] { "alice" }, user.UserAccounts.Select(x => x.UserName));
            Assert.Equal(TestSetup.TenantId, user.TenantId);
            // Of the user's roles, only the application's Admin role is mapped, by its role type
            // id.
            Assert.Equal(new[] { "1" }, user.UserRoles.Select(x => x.Id));
            Assert.Equal(new[] { 1 }, user.UserActivities.Select(x => x.Id));
            var customField = user.UserCustomFieldValues.Single();
            Assert.Equal(new[] { "cf1", "2024-03-05", TestSetup.TenantId, "Date" }, new[] { customField.CustomFieldId, customField.Value, customField.TenantId, customField.AdditionalInfo.DataType });
            Assert.Equal("alice@example.org", user.UserClaims.Single(x => x.Type == "email").Value);
        }

        [Fact]
        public void GetUser_UnknownUserGivesTheEmptyUser()
        {
            TestSetup.UseTestData();

            // An unknown user still yields a user object with the given name and an empty id,
            // accounts and tenant, not null.
            var user = (Auth4MembershipUser)new Auth4MembershipProvider().GetUser("nobody", false);

            Assert.Equal("nobody", user.UserName);
            Assert.Equal("", user.UserId);
            Assert.Empty(user.UserAccounts);
            Assert.Equal("", user.TenantId);
        }

        [Fact]
        public void GetUser_AccountOnlyInAnotherTenantIsDropped()
        {
            // The extra argument puts this user's only account in another tenant.
            TestSetup.UseTestData(TestSetup.User("u3", "carol", "carol-pw", "c1_crm_ApplicationRole_reader", "c1_crm_tenant_other"));

            var user = (Auth4MembershipUser)new Auth4MembershipProvider().GetUser("carol", false);

            Assert.Equal("u3", user.UserId);
            Assert.Empty(user.UserAccounts);
            // The user id survives, but with no account in the configured tenant the tenant id
            // stays empty.
            Assert.Equal("", user.TenantId);
        }

        [Fact]
        public void GetUser_ThrowsWhenTheConfigurationIsInconsistent()
        {
            TestSetup.UseTestData();
            // Active configurations are replaced with a single role type, so the second user's
            // reader role has no type.
            ClientConfigurationHandler.SetActiveConfigurations(new AppConfigDefinition(TestSetup.Application()),
                new AuthorizationActivityType[0], new[] { new AuthorizationRoleType { Id = "1", Name = "Admin" } });
            var provider = new Auth4MembershipProvider();

            var roleError = Assert.Throws<Exception>(() => provider.GetUser("bob", false));
            // Unlike roles of other applications, a role with the application's prefix but no
            // matching type throws.
            Assert.Equal("Can't find role type with id: c1_crm_ApplicationRole_reader", roleError.Message);

            Service.Users[0].RoleClaims.Add(new AuthClaimModel { Type = "activity", Value = "crm_edit" });
            var activityError = Assert.Throws<Exception>(() => provider.GetUser("alice", false));
            // The message shows the claim value after its prefix is removed.
            Assert.Equal("Can't find activity type with claimvalue: edit", activityError.Message);
        }

        [Fact]
        public void GetUser_IsServedFromCacheUntilItExpires()
        {
            TestSetup.UseTestData();
            // Trace with a 60-second lifetime: the first call fills the cache and the service is
            // then emptied. At 60 seconds later the cached object is still returned, so an entry
            // stays valid up to and including its lifetime.
            var clock = UseCache(60);
            var provider = new Auth4MembershipProvider();

            var first = provider.GetUser("alice", false);
            Service.Users.Clear();
            clock.UtcNow = clock.UtcNow.AddSeconds(60);
            Assert.Same(first, provider.GetUser("alice", false));
            // Passing true as the second argument does not return the cached object, and the empty
            // id shows that the emptied service was asked.
            Assert.Equal("", ((Auth4MembershipUser)provider.GetUser("alice", true)).UserId);

            clock.UtcNow = clock.UtcNow.AddSeconds(1);
            // At 61 seconds a plain call also gives the empty user.
            Assert.Equal("", ((Auth4MembershipUser)provider.GetUser("alice", false)).UserId);
        }

        [Fact]
        public void GetUser_WithCacheDisabledAsksTheServiceEachTime()
        {
            TestSetup.UseTestData();
            var provider = new Auth4MembershipProvider();

            provider.GetUser("alice", false);
            Service.Users.Clear();

            // Without the cache, the second call already sees the emptied service.
            Assert.Equal("", ((Auth4MembershipUser)provider.GetUser("alice", false)).UserId);
        }

        [Fact]
        public void GetAllUsers_NamesTheTenantsUsersAndSkipsDuplicates()
        {
            // Three extra users: one with an empty name, one reusing an existing name, and one
            // whose account is in another tenant.
            var noName = TestSetup.User("u3", "", "pw", "c1_crm_ApplicationRole_reader");
            var duplicate = TestSetup.User("u4", "bob", "pw", "c1_crm_ApplicationRole_reader");
            var otherTenant = TestSetup.User("u5", "dave", "pw", "c1_crm_ApplicationRole_reader", "c1_crm_tenant_other");
            TestSetup.UseTestData(noName, duplicate, otherTenant);
            var logger = new TestAuthContractLogger();
            ClientConfigurationHandler.SetAuthContractLogger(logger);
            UseCache(60);
            var provider = new Auth4MembershipProvider();
            int total;

            var users = provider.GetAllUsers(0, 10, out total).Cast<Auth4MembershipUser>().ToList();

            // Trace: of five users, the other-tenant user is skipped and the duplicate name is
            // skipped with an error logged, leaving three. The empty name is replaced by user_
            // plus the user id.
            Assert.Equal(new[] { "alice", "bob", "user_u3" }, users.Select(x => x.UserName));
            Assert.Equal(new[] { "u1", "u2", "u3" }, users.Select(x => x.UserId));
            Assert.All(users, x => Assert.Equal(TestSetup.TenantId, x.TenantId));
            Assert.Equal("Admin", users[0].UserRoles.Single().Name);
            Assert.Contains(logger.LogItems, x => x.StartsWith("ERROR: Failed to add user: bob"));
            Assert.Equal(3, total);
            // Pages count from zero, so page 1 with size 2 covers only the third user, while total
            // still counts all three.
            Assert.Equal(new[] { "user_u3" }, provider.GetAllUsers(1, 2, out total).Cast<Auth4MembershipUser>().Select(x => x.UserName));
            Assert.Equal(3, total);

            Service.Users.Clear();
            // With the cache on, the list survives emptying the service. Page 1 of size 10 lies
            // past the three users and is empty.
            Assert.Equal(3, provider.GetAllUsers(0, 10, out total).Count);
            Assert.Empty(provider.GetAllUsers(1, 10, out total));
        }

        [Fact]
        public void CustomFieldValueHelper_FormatsEachDataType()
        {
            Func<AuthCustomFieldDataType, Action<AuthCustomFieldWithValueModel>, string> value = (type, set) =>
            {
                var field = new AuthCustomFieldWithValueModel { DataType = type };
                set(field);
                return CustomFieldValueHelper.GetValue(field);
            };

            Assert.Equal("text", value(AuthCustomFieldDataType.String, x => x.StringValue = "text"));
            Assert.Equal("42", value(AuthCustomFieldDataType.Int, x => x.IntValue = 42));
            // Unset Int, Decimal and Bool values give an empty string.
            Assert.Equal("", value(AuthCustomFieldDataType.Int, x => { }));
            // Decimals are formatted with the current culture, so the expectation is built the
            // same way.
            Assert.Equal(2.5m.ToString(), value(AuthCustomFieldDataType.Decimal, x => x.DecimalValue = 2.5m));
            Assert.Equal("", value(AuthCustomFieldDataType.Decimal, x => { }));
            // Date keeps only the date part of the stored text, even late in the day.
            Assert.Equal("2024-03-05", value(AuthCustomFieldDataType.Date, x => x.DateTimeValue = "2024-03-05T23:10:00"));
            Assert.Equal("True", value(AuthCustomFieldDataType.Bool, x => x.BoolValue = true));
            Assert.Equal("", value(AuthCustomFieldDataType.Bool, x => { }));
            Assert.Equal("10:30", value(AuthCustomFieldDataType.Time, x => x.TimeSpanValue = "10:30"));
            // DateTime values are returned as stored.
            Assert.Equal("2024-03-05T23:10:00", value(AuthCustomFieldDataType.DateTime, x => x.DateTimeValue = "2024-03-05T23:10:00"));
            // An unknown data type gives null instead of throwing.
            Assert.Null(value((AuthCustomFieldDataType)99, x => { }));
            // Date text that cannot be parsed throws.
            var error = Assert.Throws<Exception>(() => value(AuthCustomFieldDataType.Date, x => x.DateTimeValue = "not a date"));
            Assert.Equal("Can't parse custom field to DateTime!", error.Message);
        }
    }
}
