/*
 * Builds id prefixes for roles and claim types, and rewrites the short activity and role ids of an
 * auth matrix into the full ids of active activities and roles. GetRoleIdPrefixFromApplicationId
 * splits an application id and passes its first two parts to GetRoleIdPrefix, which asks
 * ConfigIdHelper for an application-role id with an empty final part. TransformToValidIds matches
 * ids by suffix and throws at the first entry that has no match.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using PelveTix.Auth.Contract.ConfigEntities;
using PelveTix.Auth.Contract.ConfigEntities.Applications;

namespace LanviTro.Auth.Client.Web.Definitions
{
    public class ConfigDefinitionsHelper
    {
        public static string GetRoleIdPrefix(string customerId, string moduleName)
        {
            var prefix = ConfigIdHelper.GetId(customerId, moduleName, ConfigEntityType.ApplicationRole, string.Empty);

            return prefix;
        }
        
        public static string GetRoleIdPrefixFromApplicationId(string applicationId)
        {
            // The id must have exactly four underscore-separated parts, so "a_b_c_d" gives
            // customer "a" and module "b". Three or five parts, including ids whose parts
            // themselves contain underscores, fall through to the exception below.
            var splitValues = applicationId.Split('_');

            if(splitValues.Length == 4)
            {
                var customerId = splitValues.ElementAt(0);

                var moduleName = splitValues.ElementAt(1);

                var prefix = ConfigDefinitionsHelper.GetRoleIdPrefix(customerId, moduleName);

                return prefix;
            }

            throw new Exception("GetRoleIdPrefixFromApplicationId Error. ApplicationId seems invalid!");
        }

        public static string GetClaimTypePrefix(string moduleName)
        {
            // For example, "Sales" gives "sales_". ToLower uses the current culture, and a null
            // module name throws before any prefix is built.
            var prefix = moduleName.ToLower() + "_";

            return prefix;
        }

        /// <summary>
        /// Changes the items of the passed list in place and returns that same list, not a copy.
        /// </summary>
        public static List<ActivityRolesConfig> TransformToValidIds(List<ActivityRolesConfig> activityRoleConfigs, IEnumerable<ActivityConfig> activeActivities, IEnumerable<RoleConfig> activeRoles)
        {
            foreach (var activityRoleConfig in activityRoleConfigs)
            {
                // Takes the first active activity whose full id ends with the short id. If several
                // end the same way, the order of activeActivities decides, and an empty short id
                // matches the first activity.
                var matchedActivity = activeActivities.FirstOrDefault(x => x.ActivityId.EndsWith(activityRoleConfig.ActivityId));

                if (matchedActivity != null)
                {
                    activityRoleConfig.ActivityId = matchedActivity.ActivityId;
                }
                else
                {
                    throw new Exception("The AppConfigDefinition seems invalid! The auth matrix contains an activity not refered in the activity list! Id: " + activityRoleConfig.ActivityId + ". Also check if the activity is blacklisted! Can't use blacklisted activities!");
                }

                // Role ids are collected into a new list and swapped in only after every one has
                // matched. A throw partway still leaves this entry's ActivityId and all earlier
                // entries already rewritten.
                var newRoleIds = new List<string>();

                foreach (var roleId in activityRoleConfig.RoleIds)
                {
                    var matchedRole = activeRoles.FirstOrDefault(x => x.RoleId.EndsWith(roleId));

                    if (matchedRole != null)
                    {
                        newRoleIds.Add(matchedRole.RoleId);
                    }
                    else
                    {
                        throw new Exception("The AppConfigDefinition seems invalid! The auth matrix contains a role not refered in the role list! Id: " + roleId + ". Also check if the role is blacklisted! Can't use blacklisted roles!");
                    }
                }

                activityRoleConfig.RoleIds = newRoleIds;
            }

            return activityRoleConfigs;
        }
    }
}
