/*
 * Exposes users from a remote auth service through the ASP.NET membership API, for the client and
 * tenant in the client configuration. ValidateUser sends credentials straight to the service.
 * GetUser and GetAllUsers check a cache service first, and only on a miss do they call the
 * service, map the result to Auth4MembershipUser objects and store it back. The single-user
 * mapping keeps only accounts for the current tenant and resolves roles and activities through the
 * application config and the immutable type lists. The bulk mapping builds lighter users with one
 * made-up account each. Writes and searches throw NotSupportedException, and UpdateUser does
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Configuration.Provider;
using System.Linq;
using System.Web.Security;
using PelveTix.Auth.Client.Code.ApiClients;
using PelveTix.Auth.Contract.ConfigEntities.Applications;
using PelveTix.Auth.Contract.Models;
using LanviTro.Auth.Client.Web.Code.Security.Auth4.Models;
using LanviTro.Auth.Client.Web.Configuration;

namespace LanviTro.Auth.Client.Web.Code.Security.Auth4
{
    public class Auth4MembershipProvider : MembershipProvider
    {
        #region		Private Properties

        /// <summary>
        /// The factory is called on every read, and the provider stores no service reference of its
        /// own.
        /// </summary>
        private IClientAuthService ClientAuthService
        {
            get
            {
                return Auth4ClientServiceFactory.CreateClientAuthService();
            }
        }

        /// <summary>
        /// Yields a new empty list on each read.
        /// </summary>
        private IEnumerable<string> CustomFieldIds
        {
            get { return new List<string>(); }
        }

        #endregion

        #region		Public Properties

        /// <summary>
        /// These get-only auto-properties have no initializer, and the class has no constructor to
        /// assign them, so they keep their defaults: false, 0, null and
        /// MembershipPasswordFormat.Clear.
        /// </summary>
        public override bool EnablePasswordRetrieval { get; }

        public override bool EnablePasswordReset { get; }

        public override bool RequiresQuestionAndAnswer { get; }

        public override string ApplicationName { get; set; }

        public override int MaxInvalidPasswordAttempts { get; }

        public override int PasswordAttemptWindow { get; }

        public override bool RequiresUniqueEmail { get; }

        public override MembershipPasswordFormat PasswordFormat { get; }

        public override int MinRequiredPasswordLength { get; }

        public override int MinRequiredNonAlphanumericCharacters { get; }

        public override string PasswordStrengthRegularExpression { get; }

        #endregion

        #region		Public Methods

        /// <summary>
        /// Results are cached per page index and page size pair. The tenant's active users are only
        /// fetched and mapped when the cache has no entry for that pair; the requested page is then
        /// taken from them, and totalRecords is the number of those users.
        /// </summary>
        public override MembershipUserCollection GetAllUsers(int pageIndex, int pageSize, out int totalRecords)
        {
            var cacheService = Auth4ClientServiceFactory.CreateCacheService();

            // The cache key is the page pair, but the value stored under it is the full unpaged
            // list. Two different pairs therefore each trigger their own service call and hold
            // their own copy of the same users.
            var membershipUserCollection = cacheService.TryGet_GetAllUsers(pageIndex, pageSize);

            if (membershipUserCollection == null)
            {
                var tenantId = ClientConfigurationHandler.GetTenantId();
                var result = ClientAuthService.GetAllActiveUsers(tenantId);

                membershipUserCollection = GetAllUsers(result, tenantId);

                // The private overload returns a new collection or throws, so any list it produces
                // gets cached.
                if (membershipUserCollection != null)
                {
                    cacheService.Add_GetAllUsers(pageIndex, pageSize, membershipUserCollection);
                }
            }

            totalRecords = membershipUserCollection.Count;

            // Paging copies users into a new collection, which leaves the cached full list
            // unchanged for later calls.
            var page = new MembershipUserCollection();
            // For example, with pageIndex 2 and pageSize 10, the first 20 users are skipped and
            // the next 10 are taken. With 25 users, the page holds 5 and totalRecords is 25. A
            // page past the end, or a pageSize of 0, gives an empty page.
            foreach (var user in membershipUserCollection.Cast<MembershipUser>().Skip(pageIndex * pageSize).Take(pageSize))
            {
                page.Add(user);
            }

            return page;
        }

        /// <summary>
        /// Only lookup by user name is supported. Every method here whose body throws
        /// NotSupportedException fails on each call, so callers of the membership API must avoid
        /// those members.
        /// </summary>
        public override MembershipUser GetUser(object providerUserKey, bool userIsOnline)
        {
            throw new NotSupportedException();
        }

        public override MembershipUser CreateUser(string username, string password, string email, string passwordQuestion, string passwordAnswer, bool isApproved, object providerUserKey, out MembershipCreateStatus status)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The cache key includes userIsOnline, so one name requested with true and with false is
        /// cached as two entries. The flag has no other effect here.
        /// </summary>
        public override MembershipUser GetUser(string username, bool userIsOnline)
        {
            var cacheService = Auth4ClientServiceFactory.CreateCacheService();

            var membershipUser = cacheService.TryGet_GetUser(username, userIsOnline);

            if (membershipUser == null)
            {
                var clientId = ClientConfigurationHandler.GetClientId();
                var tenantId = ClientConfigurationHandler.GetTenantId();

                var user = ClientAuthService.GetUserByUserName(clientId, username, tenantId);

                // When the service returns null, the mapping still builds a user with just the
                // name and empty lists. An unknown name therefore yields a non-null user, and it
                // is cached like a real one.
                membershipUser = CreateMembershipUser(username, user, tenantId);

                if (membershipUser != null)
                {
                    cacheService.Add_GetUser(username, userIsOnline, membershipUser);
                }
            }

            return membershipUser;
        }

        public override bool DeleteUser(string username, bool deleteAllRelatedData)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// This call is never cached, and only the configured client id goes with the credentials;
        /// no tenant is passed.
        /// </summary>
        public override bool ValidateUser(string username, string password)
        {
            var clientId = ClientConfigurationHandler.GetClientId();
            var result = ClientAuthService.ValidateUser(clientId, username, password);

            return result;
        }

        public override bool ChangePasswordQuestionAndAnswer(string username, string password, string newPasswordQuestion, string newPasswordAnswer)
        {
            throw new NotSupportedException();
        }

        public override string GetPassword(string username, string answer)
        {
            throw new NotSupportedException();
        }

        public override bool ChangePassword(string username, string oldPassword, string newPassword)
        {
            throw new NotSupportedException();
        }

        public override string ResetPassword(string username, string answer)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The user is accepted and dropped: nothing is sent to the service or written to the
        /// cache.
        /// </summary>
        public override void UpdateUser(MembershipUser user)
        {
        }

        public override bool UnlockUser(string userName)
        {
            throw new NotSupportedException();
        }

        public override string GetUserNameByEmail(string email)
        {
            throw new NotSupportedException();
        }

        public override int GetNumberOfUsersOnline()
        {
            throw new NotSupportedException();
        }

        public override MembershipUserCollection FindUsersByName(string usernameToMatch, int pageIndex, int pageSize, out int totalRecords)
        {
            throw new NotSupportedException();
        }

        public override MembershipUserCollection FindUsersByEmail(string emailToMatch, int pageIndex, int pageSize, out int totalRecords)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region		Private Methods

        /// <summary>
        /// Turns one service user into an Auth4MembershipUser scoped to tenantId. Any null list on
        /// the model is replaced with an empty list on the passed-in object itself, so the caller's
        /// model is changed. An exception is thrown when a role or activity that is active in the
        /// application config has no matching immutable type.
        /// </summary>
        private MembershipUser CreateMembershipUser(string userName, AuthUserInfoAndClaimsModel user, string tenantId)
        {
            #region          Create empty user if no user was found

            if (user == null)
            {
                // Without a service user, the user id, display name, first name and last name are
                // all empty strings.
                return new Auth4MembershipUser(userName, "", "", "", "",
                    new List<AuthorizationAccountType>(),
                    new List<AuthorizationRoleType>(),
                    new List<AuthorizationActivityType>(),
                    new List<AuthorizationUserCustomFieldValue>(),
                    new List<AuthorizationClaimType>());
            }

            #endregion

            #region          Check for necessary properties present within the user

            // Normalising these lists lets each mapping loop below run without its own null check.
            if (user.Accounts == null)
            {
                user.Accounts = new List<AuthAccountModel>();
            }

            if (user.Roles == null)
            {
                user.Roles = new List<AuthRoleModel>();
            }

            if (user.RoleClaims == null)
            {
                user.RoleClaims = new List<AuthClaimModel>();
            }

            if (user.CustomFieldValues == null)
            {
                user.CustomFieldValues = new List<AuthCustomFieldWithValueModel>();
            }

            if (user.Claims == null)
            {
                user.Claims = new List<AuthClaimModel>();
            }

            #endregion

            #region          Prepare needed entities and values

            var accounts = new List<AuthorizationAccountType>();
            var roles = new List<AuthorizationRoleType>();
            var activities = new List<AuthorizationActivityType>();
            var customFieldValues = new List<AuthorizationUserCustomFieldValue>();
            var claims = new List<AuthorizationClaimType>();

            // Roles and activities are resolved in two steps. The application config decides which
            // role ids or claim values are active, and the immutable type lists supply the objects
            // actually stored on the user.
            var applicationRoles = ClientConfigurationHandler.GetActiveApplicationConfig().Roles;
            var immutableRoles = ClientConfigurationHandler.GetActiveRoleTypes();
            var applicationActivities = ClientConfigurationHandler.GetActiveApplicationConfig().Activities;
            var immutableActivities = ClientConfigurationHandler.GetActiveActivityTypes();
            var claimTypePrefix = ClientConfigurationHandler.GetClaimTypePrefix();

            #endregion

            #region          Files accounts

            foreach (var account in user.Accounts)
            {
                // An account is kept only if one of its claims has type "tid" and a value equal to
                // tenantId. For example, an account holding tid claims for A and B is kept when
                // tenantId is B, and all its claims, including A, are copied.
                var filterClaim = account.UserClaims.Any(x => x.Type == "tid" && x.Value == tenantId);

                if (filterClaim)
                {
                    var customAccount = new AuthorizationAccountType
                    {
                        AccountId = account.AccountId,
                        UserName = account.Username,
                        UserClaims = account.UserClaims.Select(x => new AuthorizationClaimType
                        {
                            Type = x.Type,
                            Value = x.Value
                        }).ToList()
                    };

                    accounts.Add(customAccount);
                }
            }

            #endregion

            #region          Files roles

            foreach (var role in user.Roles)
            {
                // A role missing from the application config is skipped without error. A
                // configured role is then matched to an immutable type by name, not by id.
                var activeRole = applicationRoles.FirstOrDefault(x => x.RoleId == role.RoleId);

                if (activeRole == null) continue;

                var roleType = immutableRoles.FirstOrDefault(x => x.Name == activeRole.Name);

                if (roleType == null)
                {
                    throw new Exception("Can't find role type with id: " + activeRole.RoleId);
                }
                // Matches are deduplicated by type id, so two user roles that resolve to the same
                // immutable type add it once.
                if (roles.Any(x => x.Id == roleType.Id) == false)
                {
                    roles.Add(roleType);
                }
            }

            #endregion

            #region          Files activities

            // Only role claims of type "activity" are mapped; claims of any other type are ignored
            // here.
            foreach (var roleClaim in user.RoleClaims)
            {
                if (roleClaim.Type != "activity") continue;

                // The config is matched on the full claim value, prefix included, while the
                // immutable lookup below uses the stripped value.
                var activityConfig = applicationActivities.FirstOrDefault(x => x.ClaimValue == roleClaim.Value);

                if (activityConfig == null) continue;

                // The immutable activity types are keyed without the claim type prefix, so the
                // leading prefix is removed before the lookup. For example, with prefix "p_",
                // "p_edit" is looked up as "edit".
                var activityClaimValue = roleClaim.Value.StartsWith(claimTypePrefix, StringComparison.Ordinal) ? roleClaim.Value.Substring(claimTypePrefix.Length) : roleClaim.Value;
                var activityType = immutableActivities.FirstOrDefault(x => x.ClaimValue == activityClaimValue);

                if (activityType == null)
                {
                    throw new Exception("Can't find activity type with claimvalue: " + activityClaimValue);
                }
                // As with roles, an activity type reached through several role claims is added
                // once.
                if (activities.Any(x => x.Id == activityType.Id) == false)
                {
                    activities.Add(activityType);
                }
            }

            #endregion

            #region          Files custom field values

            foreach (var customFieldValue in user.CustomFieldValues)
            {
                // Value comes from CustomFieldValueHelper.GetValue, while the additional info
                // keeps the raw typed fields. Null int, bool and decimal values become empty
                // strings rather than null.
                var value = CustomFieldValueHelper.GetValue(customFieldValue);

                customFieldValues.Add(new AuthorizationUserCustomFieldValue
                {
                    TenantId = tenantId,
                    CustomFieldId = customFieldValue.CustomFieldId,
                    Value = value,
                    AdditionalInfo = new AuthorizationUserCustomFieldValueAdditionalInfo
                    {
                        CustomFieldValueId = customFieldValue.CustomFieldValueId,
                        CustomFieldEntityId = customFieldValue.CustomFieldEntityId,
                        CustomFieldEntityName = customFieldValue.CustomFieldEntityName,
                        Title = customFieldValue.Title,
                        TabName = customFieldValue.TabName,
                        DataType = customFieldValue.DataType.ToString(),
                        IntValue = customFieldValue.IntValue == null ? string.Empty : customFieldValue.IntValue.ToString(),
                        BoolValue = customFieldValue.BoolValue == null ? string.Empty : customFieldValue.BoolValue.ToString(),
                        StringValue = customFieldValue.StringValue,
                        DecimalValue = customFieldValue.DecimalValue == null ? string.Empty : customFieldValue.DecimalValue.ToString(),
                        DateTimeValue = customFieldValue.DateTimeValue,
                        TimeSpanValue = customFieldValue.TimeSpanValue,
                        OptionFieldsJson = customFieldValue.OptionFieldsJson,
                        OptionValuesJson = customFieldValue.OptionValuesJson
                    }
                });
            }

            #endregion

            #region          Files claims

            // User claims are copied as they are, with no tenant, type or prefix filtering.
            foreach (var claim in user.Claims)
            {
                claims.Add(new AuthorizationClaimType
                {
                    Type = claim.Type,
                    Value = claim.Value
                });
            }

            #endregion

            // The userName argument, not a name from the model, becomes the membership name.
            // Auth4MembershipUser.TenantId later matches it against account user names.
            var currentUser = new Auth4MembershipUser(userName, user.UserId, user.DisplayName,
                user.Detail.FirstName, user.Detail.LastName, accounts, roles, activities, customFieldValues, claims);

            return currentUser;
        }

        /// <summary>
        /// Builds lighter users from the bulk model. Each gets exactly one account, no activities
        /// and no claims, and its roles and custom fields come straight from the model.
        /// </summary>
        private MembershipUserCollection GetAllUsers(IEnumerable<AuthSharedUserBaseModel> users, string tenantId)
        {
            var membershipUsers = new MembershipUserCollection();

            foreach (var user in users)
            {
                var userName = AuthApiHelper.GetHiddenUserName(user.UserId);
                // The first entry of UserNames wins when the list has one. For example, ["ann",
                // "a.b"] gives "ann"; otherwise the hidden name derived from UserId is used.
                if (user.UserNames != null && user.UserNames.Count > 0)
                {
                    userName = user.UserNames.ElementAt(0);
                }

                var userId = user.UserId;
                var displayName = user.DisplayName;
                var firstName = user.FirstName;
                var lastName = user.LastName;
                // The account's UserName equals the membership name and its only claim is the
                // tenant claim. Because of this, Auth4MembershipUser.TenantId returns tenantId for
                // every user built here.
                var accounts = new List<AuthorizationAccountType>
                {
                    new AuthorizationAccountType
                    {
                        AccountId = "?",
                        UserName = userName,
                        TestPassword = "?",
                        UserClaims = new List<AuthorizationClaimType>
                        {
                            new AuthorizationClaimType
                            {
                                Type = "tid",
                                Value = tenantId
                            }
                        }
                    }
                };
                // Unlike the single-user mapping, roles skip the application config filter and the
                // immutable type lookup, and they are not deduplicated.
                var roles = user.Roles.Select(x => new AuthorizationRoleType { Id = x.RoleId, Name = x.RoleName }).ToList();

                // Only the id, value, tenant, entity id, value id and data type are kept. The
                // other additional-info fields stay unset.
                var customFieldValues = user.CustomFieldWithStringValueModels.Select(x => new AuthorizationUserCustomFieldValue
                {
                    CustomFieldId = x.CustomFieldId,
                    Value = x.Value,
                    TenantId = tenantId,
                    AdditionalInfo = new AuthorizationUserCustomFieldValueAdditionalInfo
                    {
                        CustomFieldEntityId = x.CustomFieldEntityId,
                        CustomFieldValueId = x.CustomFieldValueId,
                        DataType = x.DataType.ToString()
                    }
                }).ToList();

                var activities = new List<AuthorizationActivityType>();

                var claims = new List<AuthorizationClaimType>();

                var authMembershipUser = new Auth4MembershipUser(userName, userId, displayName, firstName, lastName, accounts, roles, activities, customFieldValues, claims);

                // MembershipUserCollection is keyed by user name, so adding a second user with the
                // same name throws. That user is logged and skipped, and the loop goes on with the
                // rest.
                try
                {
                    membershipUsers.Add(authMembershipUser);
                }
                catch (Exception exception)
                {
                    Auth4ClientServiceFactory.AuthContractLogger.LogError("Failed to add user: " + userName + " to MembershipUserCollection using GetAllUsers!", exception);
                }
            }

            return membershipUsers;
        }

        #endregion

    }
}
