// Stand-in for the outside authorization SDK: report, heartbeat and type models.
using System;
using System.Collections.Generic;
using PelveTix.Auth.Client.Types;

namespace PelveTix.Auth.Client.Models
{
    public class AppSettingInfoItem
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class ConnectionStringItem
    {
        public string Name { get; set; }
        public string ConnectionString { get; set; }
        public string ProviderName { get; set; }
    }

    public class CommandMessageWebContract
    {
        public string CommandType { get; set; }
        public string ContractVersion { get; set; }
        public string JsonData { get; set; }
    }

    public class ProductInfo
    {
        public string ProductFullName { get; set; }
        public string SystemDescription { get; set; }
        public string LicenseKey { get; set; }
        public int EnvironmentModeFlag { get; set; }
        public List<ProductInfoTenant> Tenants { get; set; }
        public string CustomerIdPart { get; set; }
        public int VersionPelveTix { get; set; }
        public string VersionBase { get; set; }
        public string VersionAuthContract { get; set; }
        public string VersionModule { get; set; }
        public string VersionEnvironment { get; set; }
    }

    public class ProductInfoTenant
    {
        public string TenantId { get; set; }
        public string TenantName { get; set; }
    }

    public class CodeRepoInfo
    {
        public string ShortVersionHash { get; set; }
        public string BranchName { get; set; }
        public string RepoUrl { get; set; }
        public DateTime? BuildDate { get; set; }
        public string BuildUser { get; set; }
        public string Tag { get; set; }
        public string LastCommitMessage { get; set; }
    }

    public class SettingInfo
    {
        public SettingInfo(string encryptId)
        {
            EncryptId = encryptId;
        }

        public string EncryptId { get; }
        public List<AppSettingInfoItem> AppSettingsListXml { get; set; }
        public string AppSettingsJson { get; set; }
        public List<ConnectionStringItem> ConnectionStrings { get; set; }
    }

    public class DependencyInfo
    {
        public string ApplicationId { get; set; }
        public ApplicationEnvironment ApplicationEnvironment { get; set; }
        public List<DependencyInfoItem> DependencyInfoItems { get; set; } = new List<DependencyInfoItem>();
    }

    public class DependencyInfoItem
    {
        public string ApplicationId { get; set; }
        public string Name { get; set; }
        public string Server { get; set; }
        public string Database { get; set; }
    }

    public class LocalizationInfo
    {
        public string IPAddress { get; set; }
        public string Domain { get; set; }
    }

    public class ReportSystemInfoContractParams
    {
        public string AppName { get; set; }
        public DateTime DateNowUtc { get; set; }
        public int NumberOfUsers { get; set; }
        public string Version { get; set; }
        public int NumberOfSyncUsers { get; set; }
        public ProductInfo ProductInfo { get; set; }
        public CodeRepoInfo CodeRepoInfo { get; set; }
        public SettingInfo SettingInfo { get; set; }
        public DependencyInfo DependencyInfo { get; set; }
        public LocalizationInfo LocalizationInfo { get; set; }
        public string ApplicationId { get; set; }
        public string FriendlyAppName { get; set; }
        public SystemApplicationType ApplicationType { get; set; }
    }
}

namespace PelveTix.Auth.Client.Models.ReportInfos
{
    public class ReportSystemInfoContract : Models.ReportSystemInfoContractParams
    {
        public List<SystemInfoItem> SystemInfoItems { get; set; } = new List<SystemInfoItem>();
    }

    public class SystemInfoItem
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string JsonData { get; set; }
    }

    public class SystemConfigurationSettingsBooleanList
    {
        public Dictionary<string, bool> Settings { get; set; } = new Dictionary<string, bool>();
    }

    public class SystemConfigurationSettingsStringList
    {
        public Dictionary<string, string> Settings { get; set; } = new Dictionary<string, string>();
    }
}

namespace PelveTix.Auth.Client.Models.Logging
{
    public class HeartbeatMessage
    {
        public string ApplicationName { get; set; }
        public string AdditionalInformation { get; set; }
        public string SecretVPMonitorPassword { get; set; }
        public List<string> TenantIds { get; set; }
        public string ApplicationId { get; set; }
        public SystemApplicationType ApplicationType { get; set; }
        public string FriendlyAppName { get; set; }
        public string Identifier { get; set; }
        public DateTime HearbeatMessageDate { get; set; }
        public int? IntervalInSeconds { get; set; }
        public DateTime HearbeatMessageUtcDate { get; set; }
    }

    public enum LoggingMessageEntityType
    {
        Vendor,
        Customer,
        Others
    }
}

namespace PelveTix.Auth.Client.Types
{
    public enum SystemApplicationType
    {
        MainWebApplication,
        ApiAuth4
    }

    public enum ApplicationEnvironment
    {
        Unknown,
        Development,
        Staging,
        Production
    }
}

namespace PelveTix.Auth.Client
{
    public static class PelveTixEnvironment
    {
        public enum EnvironmentModeType
        {
            Development = 1,
            Staging = 2,
            Production = 4
        }
    }
}
