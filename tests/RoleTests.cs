/*
 * Checks Auth4RoleProvider against the in-memory auth service that TestSetup.UseTestData seeds and
 * that Auth4ClientServiceFactory hands out. Each test reseeds, so the provider sees one user
 * holding Admin, one holding Reader, and an application defining both roles. Role checks go by
 * role name, user listings return hidden names, and GetAllRoles parses client and application ids
 * split on underscores to pick the applications of the client's area.
 */
using System;
using LanviTro.Auth.Client.Web.Code.Security.Auth4;
using PelveTix.Auth.Client.Code.InMemory;
using Xunit;

namespace LanviTro.Auth.Tests
{
    public class RoleTests
    {
        [Fact]
        public void IsUserInRole_ChecksTheUsersRoleNames()
        {
            TestSetup.UseTestData();
            var provider = new Auth4RoleProvider();

            Assert.True(provider.IsUserInRole("alice", "Admin"));
            // The second user holds only Reader, so the Admin check fails for them.
            Assert.False(provider.IsUserInRole("bob", "Admin"));
        }

        [Fact]
        public void GetRolesForUser_ListsRolesAndIsEmptyForAnUnknownUser()
        {
            TestSetup.UseTestData();
            var provider = new Auth4RoleProvider();

            Assert.Equal(new[] { "Reader" }, provider.GetRolesForUser("bob"));
            // An unknown user yields an empty list rather than null or an exception.
            Assert.Empty(provider.GetRolesForUser("nobody"));
        }

        [Fact]
        public void RoleExists_LooksAtTheApplicationsRoles()
        {
            TestSetup.UseTestData();
            var provider = new Auth4RoleProvider();

            Assert.True(provider.RoleExists("Reader"));
            // Only roles of the configured application count, so a name that none of them defines
            // gives false.
            Assert.False(provider.RoleExists("Owner"));
        }

        [Fact]
        public void GetUsersInRole_GivesHiddenNames()
        {
            TestSetup.UseTestData();

            // User names are not exposed here: each member is listed as user_ followed by its user
            // id.
            Assert.Equal(new[] { "user_u1" }, new Auth4RoleProvider().GetUsersInRole("Admin"));
        }

        [Fact]
        public void GetAllRoles_ListsRolesOfTheClientsArea()
        {
            TestSetup.UseTestData();
            // This second application's id differs in the second part. Its first role is renamed
            // so that any leak into the result would show up as HrAdmin.
            var otherArea = TestSetup.Application("c1_hr_app_main");
            otherArea.Roles[0].Name = "HrAdmin";
            ((InMemoryClientAuthService)Auth4ClientServiceFactory.CreateClientAuthService()).Applications.Add(otherArea);

            Assert.Equal(new[] { "Admin", "Reader" }, new Auth4RoleProvider().GetAllRoles());
        }

        [Fact]
        public void GetAllRoles_ThrowsForIdsNotInFourParts()
        {
            var data = TestSetup.UseTestData();
            // A client id of two parts is enough to make GetAllRoles throw before any roles are
            // read.
            data.Application.ApplicationClients[0].ClientId = "crm_sync";
            var clientError = Assert.Throws<Exception>(() => new Auth4RoleProvider().GetAllRoles());
            Assert.Equal("GetAllRoles error! ClientId seems to be in invalid format!", clientError.Message);

            TestSetup.UseTestData();
            var service = (InMemoryClientAuthService)Auth4ClientServiceFactory.CreateClientAuthService();
            // An application id of three parts also throws, even when it sits next to the valid
            // one, so every application id is parsed.
            service.Applications.Add(TestSetup.Application("c1_crm_main"));
            var applicationError = Assert.Throws<Exception>(() => new Auth4RoleProvider().GetAllRoles());
            Assert.Equal("GetAllRoles error! ApplicationId seems to be in invalid format!", applicationError.Message);
        }
    }
}
