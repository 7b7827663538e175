/*
 * Plain data holder for a tenant's id and name.
 */
namespace LanviTro.Auth.Client.Web.Code.Security.Auth4.Models
{
public class AuthorizationTenantType
    {
        public string TenantId { get; set; }

        public string Name { get; set; }
    }
}
