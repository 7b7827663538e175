/*
 * Holds settable test inputs: an application config definition, a tenant config with its
 * definition, and a communication type; the constructor assigns nothing.
 */
using PelveTix.Auth.Contract.ConfigEntities.Tenants;
using PelveTix.Auth.Contract.Definitions.AppConfigs;
using PelveTix.Auth.Contract.Definitions.TenantConfigs;
using LanviTro.Auth.Client.Web.Configuration;

namespace LanviTro.Auth.Client.Web.Code.Tests
{
    public class ACC_Base_Test
    {
        public IAppConfigDefinition AppConfigDefinition { get; set; }
        public TenantConfig TenantConfig { get; set; }
        public ITenantConfigDefinition TenantConfigDefinition { get; set; }
        public ClientCommunicationType ClientCommunicationType { get; set; }
        public ACC_Base_Test()
        {

        }
    }
}
