/*
 * Aggregates a user's identity with accounts, roles, role claims, groups, role entity links and
 * custom field values, and renders the main parts as text. The constructor gives every collection
 * an empty list. GetRoles reduces Roles to an array of names.
 */
using System;
using System.Collections.Generic;

namespace LanviTro.Auth.Client.Web.Code.Security.Auth4.Models
{
    public class AuthorizationUserType
    {
        public AuthorizationUserType()
        {
            // All six lists start empty so callers can add without null checks; the setters can
            // still assign null.
            Accounts = new List<AuthorizationAccountType>();
            Roles = new List<AuthorizationRoleType>();
            RoleClaims = new List<AuthorizationClaimType>();
            Groups = new List<AuthorizationGroupType>();
            RoleEntityTypes = new List<AuthorizationUserRoleEntityType>();
            CustomFieldValues = new List<AuthorizationUserCustomFieldValue>();
        }

        public string UserId { get; set; }

        public string DisplayName { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public List<AuthorizationAccountType> Accounts { get; set; }

        public List<AuthorizationRoleType> Roles { get; set; }

        public List<AuthorizationClaimType> RoleClaims { get; set; }

        public List<AuthorizationGroupType> Groups { get; set; }

        public List<AuthorizationUserRoleEntityType> RoleEntityTypes { get; set; }

        public List<AuthorizationUserCustomFieldValue> CustomFieldValues { get; set; }

        /// <summary>
        /// Returns role names in list order, with duplicates kept, and an empty list gives an empty
        /// array. Roles must not be null here, whereas ToString checks for null.
        /// </summary>
        public string[] GetRoles()
        {
            var roles = new List<string>();
            foreach (var role in Roles)
            {
                roles.Add(role.Name);
            }

            return roles.ToArray();
        }
        
        /// <summary>
        /// Writes four labeled scalar lines, then a header and the entries for each non-empty
        /// collection among Accounts, Roles, RoleClaims and CustomFieldValues. Groups and
        /// RoleEntityTypes are not printed. Each entry's own ToString is appended, so an account
        /// brings its claims section with it.
        /// </summary>
        public override string ToString()
        {
            var toString = string.Empty;
            toString += $"UserId: {UserId}{Environment.NewLine}";
            toString += $"DisplayName: {DisplayName}{Environment.NewLine}";
            toString += $"FirstName: {FirstName}{Environment.NewLine}";
            toString += $"LastName: {LastName}{Environment.NewLine}";

            if (Accounts != null && Accounts.Count > 0)
            {
                toString += $"*** ACCOUNTS ***{Environment.NewLine}";

                foreach (var account in Accounts)
                {
                    toString += account;
                }
            }
            

            if (Roles != null && Roles.Count > 0)
            {
                toString += $"*** ROLES ***{Environment.NewLine}";

                foreach (var role in Roles)
                {
                    toString += role;
                }
            }

            if (RoleClaims != null && RoleClaims.Count > 0)
            {
                toString += $"*** ROLECLAIMS ***{Environment.NewLine}";

                foreach (var roleClaim in RoleClaims)
                {
                    toString += roleClaim;
                }
            }
            if (CustomFieldValues != null && CustomFieldValues.Count > 0)
            {
                toString += $"*** CUSTOMFIELDVALUES ***{Environment.NewLine}";

                foreach (var customFieldValue in CustomFieldValues)
                {
                    toString += customFieldValue;
                }
            }            

            return toString;
        }
    }
}
