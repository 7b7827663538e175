/*
 * Implements the ASP.NET RoleProvider by reading roles and users from the client auth service,
 * using the client id from configuration. Read operations delegate to IClientAuthService, which
 * the factory creates anew on each property access. GetAllRoles also filters tenant applications
 * down to those in the same area as the client. CreateRole, DeleteRole, AddUsersToRoles,
 * RemoveUsersFromRoles and FindUsersInRole throw NotImplementedException, so role data can only be
 * read through this provider.
 */
using System;
using System.Collections.Generic;
using PelveTix.Auth.Client.Code.ApiClients;
using LanviTro.Auth.Client.Web.Configuration;
using System.Linq;
using System.Web.Security;
using PelveTix.Auth.Contract.Models;
using PelveTix.Auth.Contract.Models.SyncParams;

namespace LanviTro.Auth.Client.Web.Code.Security.Auth4
{
    public class Auth4RoleProvider : RoleProvider
    {
        #region Role methods

        public override bool IsUserInRole(string username, string roleName)
        {
            var clientId = ClientConfigurationHandler.GetClientId();
            return ClientAuthService.IsUserInRole(clientId, username, roleName);
        }

        public override string[] GetRolesForUser(string username)
        {
            var clientId = ClientConfigurationHandler.GetClientId();
            var user = ClientAuthService.GetUserByUserName(clientId, username);
            // A user that is not found yields an empty array rather than null.
            var roles = (user != null) ? user.Roles.Select(x => x.Name).ToArray() : new List<string>().ToArray();
            return roles;
        }

        public override void CreateRole(string roleName)
        {
            throw new NotImplementedException();
        }
        public override bool DeleteRole(string roleName, bool throwOnPopulatedRole)
        {
            throw new NotImplementedException();
        }
        
        public override bool RoleExists(string roleName)
        {
            var clientId = ClientConfigurationHandler.GetClientId();
            return ClientAuthService.RoleExists(clientId, roleName);
        }

        public override void AddUsersToRoles(string[] usernames, string[] roleNames)
        {
            throw new NotImplementedException();
        }

        public override void RemoveUsersFromRoles(string[] usernames, string[] roleNames)
        {
            throw new NotImplementedException();
        }

        public override string[] GetUsersInRole(string roleName)
        {
            List<string> userNameList = new List<string>();

            var clientId = ClientConfigurationHandler.GetClientId();
            
            // A null result from the service gives an empty array.
            var users = ClientAuthService.GetUsersInRole(clientId, roleName);

            if (users != null)
            {
                foreach (var user in users)
                {
                    // Each name is built from the user's UserId by
                    // AuthApiHelper.GetHiddenUserName.
                    var userName = AuthApiHelper.GetHiddenUserName(user.UserId);
 
                    userNameList.Add(userName);
                }
            }

            return userNameList.ToArray();
        }

        /// <summary>
        /// The client id must split on '_' into exactly four parts, and the second part is the area
        /// id. For "a_b_c_d" the area is "b", and only applications whose id also has four parts
        /// with "b" second contribute role names. Any application id without four parts throws and
        /// ends the whole call. Role names from several matching applications are concatenated,
        /// duplicates included.
        /// </summary>
        public override string[] GetAllRoles()
        {
            List<string> rolelist = new List<string>();

            var clientId = ClientConfigurationHandler.GetClientId();
            var splitClientId = clientId.Split('_');
            var areaId = String.Empty;
           
            if(splitClientId.Length == 4)
            {
                areaId = splitClientId.ElementAt(1);
            }
            else
            {
                throw new Exception("GetAllRoles error! ClientId seems to be in invalid format!");
            }

            var applicationSyncParams = new ApplicationSyncParams();
            var tenantId = ClientConfigurationHandler.GetTenantId();
            applicationSyncParams.TenantIds = new List<string>() { tenantId };
            var applications = ClientAuthService.GetApplicationsSync(applicationSyncParams);

            foreach (var application in applications)
            {
                // An empty area id, as from a client id like "a__c_d", skips every application, so
                // the result is empty.
                if (!String.IsNullOrEmpty(areaId))
                {
                    var splitApplicationId = application.ApplicationId.Split('_');
                    
                    if (splitApplicationId.Length == 4)
                    {
                        if (splitApplicationId.ElementAt(1) == areaId)
                        {                            
                            rolelist.AddRange(application.Roles.Select(x => x.Name).ToArray());
                        }
                    }
                    else
                    {
                        throw new Exception("GetAllRoles error! ApplicationId seems to be in invalid format!");
                    }                    
                }
            }

            return rolelist.ToArray();
        }

        public override string[] FindUsersInRole(string roleName, string usernameToMatch)
        {
            throw new NotImplementedException();
        }

        public override string ApplicationName { get; set; }
        #endregion

        /// <summary>
        /// Each access builds a new service through the factory; no instance is kept between calls.
        /// </summary>
        private IClientAuthService ClientAuthService
        {
            get { return Auth4ClientServiceFactory.CreateClientAuthService(); }
        }
    }
}
