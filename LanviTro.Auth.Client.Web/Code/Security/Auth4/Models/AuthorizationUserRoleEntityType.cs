/*
 * Plain data holder linking a role id and name to one entity id.
 */
namespace LanviTro.Auth.Client.Web.Code.Security.Auth4.Models
{
public class AuthorizationUserRoleEntityType
    {
        public string RoleId { get; set; }

        public string Name { get; set; }

        public string EntityId { get; set; }        
    }
}
