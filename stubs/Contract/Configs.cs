// Stand-in for the outside authorization SDK: application, tenant and config-folder definitions.
using System.Collections.Generic;
using PelveTix.Auth.Contract.ConfigEntities.Applications;

namespace PelveTix.Auth.Contract.ConfigEntities
{
    public enum ConfigEntityType
    {
        ApplicationRole
    }

    public class ConfigIdHelper
    {
        // Ids have four parts: customer_module_entity_name.
        public static string GetId(string customerId, string moduleName, ConfigEntityType entityType, string name)
        {
            return string.Join("_", customerId, moduleName, entityType, name);
        }
    }

    public class ConfigConverter
    {
    }

    public class ConfigHandler
    {
    }
}

namespace PelveTix.Auth.Contract.ConfigEntities.Applications
{
    public class ApplicationConfig
    {
        public string ApplicationId { get; set; }
        public string PrefixName { get; set; }
        public List<RoleConfig> Roles { get; set; } = new List<RoleConfig>();
        public List<ActivityConfig> Activities { get; set; } = new List<ActivityConfig>();
        public List<ApplicationClientConfig> ApplicationClients { get; set; } = new List<ApplicationClientConfig>();
    }

    public class RoleConfig
    {
        public string RoleId { get; set; }
        public string Name { get; set; }
    }

    public class ActivityConfig
    {
        public string ActivityId { get; set; }
        public string Name { get; set; }
        public string ClaimValue { get; set; }
    }

    public class ActivityRolesConfig
    {
        public string ActivityId { get; set; }
        public List<string> RoleIds { get; set; }
    }

    public class ApplicationClientConfig
    {
        public string ClientId { get; set; }
        public string Secret { get; set; }
        public List<string> AllowedScopes { get; set; }
    }
}

namespace PelveTix.Auth.Contract.ConfigEntities.Tenants
{
    public class TenantConfig
    {
        public string TenantId { get; set; }
        public string Name { get; set; }
    }
}

namespace PelveTix.Auth.Contract.Definitions.AppConfigs
{
    // Handed in by the host application through SetActiveConfigurations.
    public interface IAppConfigDefinition
    {
        ApplicationConfig GetApplication();
    }
}

namespace PelveTix.Auth.Contract.Definitions.TenantConfigs
{
    public interface ITenantConfigDefinition
    {
    }
}

namespace PelveTix.Auth.Contract.Files
{
    public class ConfigFolderFileHandlerSettings
    {
        public string FileExtension { get; set; }
        public int MinFileLenSize { get; set; }
        public string PhysicalPath { get; set; }
    }
}
