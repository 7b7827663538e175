/*
 * Pairs an activity with the roles allowed for it.
 */
using System.Collections.Generic;
using System.Linq;

namespace LanviTro.Auth.Client.Web.Code.Security.Auth4.Models
{
public class AuthorizationActivityRoles
    {
        public AuthorizationActivityRoles(AuthorizationActivityType activity, AuthorizationRoleType[] roles)
        {
            Activity = activity;           
            // ToList copies the array into a new list, so later changes to the caller's array are
            // not seen; a null roles argument throws.
            Roles = roles.ToList();
        }		
		
        public  AuthorizationActivityType Activity { get; private set; }
        public List<AuthorizationRoleType> Roles { get; private set; }
    }
}
