/*
 * Extends MembershipUser with the auth service's user id, display and personal names, and the
 * account, role, activity, custom field and claim lists that Auth4MembershipProvider builds. The
 * tenant is derived from the account whose user name matches the membership name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Security;
using LanviTro.Auth.Client.Web.Code.Security.Auth4.Models;

namespace LanviTro.Auth.Client.Web.Code.Security.Auth4
{
    public class Auth4MembershipUser : MembershipUser
    {
        /// <summary>
        /// The base receives the provider name "CustomMembershipProvider" and the user name as both
        /// name and provider key. Email, password question and comment are empty, the user is
        /// approved and not locked out, and every date is DateTime.MinValue.
        /// </summary>
        public Auth4MembershipUser(string userName, string userId, string displayName, string firstName, string lastName, IEnumerable<AuthorizationAccountType> userAccounts, IEnumerable<AuthorizationRoleType> userRoles,
            IEnumerable<AuthorizationActivityType> userUserActivities, IEnumerable<AuthorizationUserCustomFieldValue> userCustomFieldValues, IEnumerable<AuthorizationClaimType> userClaims)
            : base("CustomMembershipProvider", userName, userName, string.Empty, string.Empty, string.Empty, true, false, DateTime.MinValue, DateTime.MinValue, DateTime.MinValue, DateTime.MinValue, DateTime.MinValue)
        {
            UserId = userId;
            DisplayName = displayName;
            FirstName = firstName;
            LastName = lastName;
            UserAccounts = userAccounts;
            UserRoles = userRoles;
            UserActivities = userUserActivities;
            UserCustomFieldValues = userCustomFieldValues;
            UserClaims = userClaims;
        }

        public string UserId { get; set; }

        public string DisplayName { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public IEnumerable<AuthorizationAccountType> UserAccounts { get; set; }

        public IEnumerable<AuthorizationRoleType> UserRoles { get; set; }

        public IEnumerable<AuthorizationActivityType> UserActivities { get; set; }

        public IEnumerable<AuthorizationClaimType> UserClaims { get; set; }

        /// <summary>
        /// Returns the first "tid" claim value of the first account whose user name equals
        /// UserName, ignoring case. For example, user "Ann" with an account "ann" holding tid T1
        /// returns T1. Null accounts, no matching account or no such claim give an empty string.
        /// </summary>
        public string TenantId
        {
            get
            {
                if (UserAccounts != null)
                {
                    var account = UserAccounts.FirstOrDefault(x => x.UserName.ToLower() == this.UserName.ToLower());

                    if (account != null)
                    {
                        var tenantIds = account.UserClaims.Where(a => a.Type == "tid").Select(a => a.Value).ToList();
                        if (tenantIds.Count >= 1)
                        {
                            return tenantIds.ElementAt(0);
                        }
                    }
                }

                return string.Empty;
            }
        }

        public IEnumerable<AuthorizationUserCustomFieldValue> UserCustomFieldValues { get; set; }
    }
}
