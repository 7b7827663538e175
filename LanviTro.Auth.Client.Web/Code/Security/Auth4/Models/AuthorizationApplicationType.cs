/*
 * Plain data holder for an application's id, name, system URL and owning tenant.
 */
namespace LanviTro.Auth.Client.Web.Code.Security.Auth4.Models
{
public class AuthorizationApplicationType
    {

        public string ApplicationId { get; set; }

        public string Name { get; set; }

        public string SystemUrl { get; set; }

        public string TenantId { get; set; }        
    }
}
