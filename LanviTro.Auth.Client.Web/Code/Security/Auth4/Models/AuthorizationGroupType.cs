/*
 * Plain data holder for a group's id, name and tenant.
 */
namespace LanviTro.Auth.Client.Web.Code.Security.Auth4.Models
{
public class AuthorizationGroupType
    {

        public string GroupId { get; set; }

        public string GroupName { get; set; }

        public string TenantId { get; set; }        
    }
}
