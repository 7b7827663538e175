// Stand-in for the outside authorization SDK: builds the sections of a system-info report and its command message.
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using PelveTix.Auth.Client.Models;
using PelveTix.Auth.Client.Models.ReportInfos;
using PelveTix.Auth.Contract.SharedInterfaces;

namespace PelveTix.Auth.Client.Code.Services
{
    public class ReportSystemInfoService
    {
        private readonly IAuthContractAssemblyHandler _assemblyHandler;
        private readonly IAuthContractJsonConverter _jsonConverter;
        private readonly IAuthContractCryptionHandler _cryptionHandler;

        public ReportSystemInfoService(IAuthContractAssemblyHandler assemblyHandler, IAuthContractJsonConverter jsonConverter,
            IAuthContractCryptionHandler cryptionHandler, IAuthContractLogger logger)
        {
            _assemblyHandler = assemblyHandler;
            _jsonConverter = jsonConverter;
            _cryptionHandler = cryptionHandler;
        }

        public IEnumerable<AppSettingInfoItem> EncryptAppSettingInfoItems(IEnumerable<AppSettingInfoItem> items)
        {
            return items.Select(x => new AppSettingInfoItem { Name = x.Name, Value = _cryptionHandler.Encrypt(x.Value) }).ToList();
        }

        public IEnumerable<ConnectionStringItem> EncryptConnectionStringItem(IEnumerable<ConnectionStringItem> items)
        {
            return items.Select(x => new ConnectionStringItem
            {
                Name = x.Name,
                ConnectionString = _cryptionHandler.Encrypt(x.ConnectionString),
                ProviderName = x.ProviderName
            }).ToList();
        }

        public IEnumerable<DependencyInfoItem> CreateSqlDependencyInfos(string applicationId, IEnumerable<ConnectionStringItem> items)
        {
            return items.Where(x => x.ProviderName == "System.Data.SqlClient").Select(x =>
            {
                var builder = new SqlConnectionStringBuilder(x.ConnectionString);
                return new DependencyInfoItem { ApplicationId = applicationId, Name = x.Name, Server = builder.DataSource, Database = builder.InitialCatalog };
            }).ToList();
        }

        public ReportSystemInfoContract CreateBaseReportSystemInfoContract(ReportSystemInfoContractParams pms)
        {
            var contract = new ReportSystemInfoContract();
            foreach (var property in typeof(ReportSystemInfoContractParams).GetProperties())
            {
                property.SetValue(contract, property.GetValue(pms));
            }
            return contract;
        }

        public SystemInfoItem GetSystemInfoItem(ReportSystemInfoDefintion definition, object data)
        {
            return GetSystemInfoItem(definition.Id, definition.Title, data);
        }

        public SystemInfoItem GetSystemInfoItem(string id, string title, object data)
        {
            return new SystemInfoItem { Id = id, Title = title, JsonData = GetObjectAsJsonData(data) };
        }

        public SystemConfigurationSettingsStringList GetVersions(ProductInfo productInfo)
        {
            return ToSettingsList(productInfo, name => name.StartsWith("Version"));
        }

        public SystemConfigurationSettingsStringList GetProductInfos(ProductInfo productInfo)
        {
            return ToSettingsList(productInfo, name => !name.StartsWith("Version"));
        }

        public SystemConfigurationSettingsStringList GetCodeRepoInfos(CodeRepoInfo codeRepoInfo)
        {
            return ToSettingsList(codeRepoInfo, name => true);
        }

        public SystemConfigurationSettingsStringList GetAppSettingsInfos(IEnumerable<AppSettingInfoItem> items)
        {
            return new SystemConfigurationSettingsStringList { Settings = items.ToDictionary(x => x.Name, x => x.Value) };
        }

        public SystemConfigurationSettingsStringList GetConnectionStrings(IEnumerable<ConnectionStringItem> items)
        {
            return new SystemConfigurationSettingsStringList { Settings = items.ToDictionary(x => x.Name, x => x.ConnectionString) };
        }

        public SystemConfigurationSettingsStringList GetDependencyInfos(DependencyInfo dependencyInfo)
        {
            return ToSettingsList(dependencyInfo, name => true);
        }

        public SystemConfigurationSettingsStringList GetLocalizationInfos(LocalizationInfo localizationInfo)
        {
            return ToSettingsList(localizationInfo, name => true);
        }

        public string GetObjectAsJsonData(object data)
        {
            return _jsonConverter.SerializeObject(data);
        }

        public CommandMessageWebContract CreateCommandMessageContract(string json)
        {
            return new CommandMessageWebContract { CommandType = "ReportSystemInfo", ContractVersion = _assemblyHandler.GetVersion(), JsonData = json };
        }

        // One setting per property: plain values as text, anything else as JSON.
        private SystemConfigurationSettingsStringList ToSettingsList(object source, Func<string, bool> include)
        {
            var list = new SystemConfigurationSettingsStringList();
            foreach (var property in source.GetType().GetProperties().Where(p => include(p.Name)))
            {
                var value = property.GetValue(source);
                list.Settings[property.Name] = value == null ? null
                    : value is string || value.GetType().IsValueType ? value.ToString() : _jsonConverter.SerializeObject(value);
            }
            return list;
        }
    }

    public abstract class ReportSystemInfoDefintion
    {
        protected ReportSystemInfoDefintion(string id, string title)
        {
            Id = id;
            Title = title;
        }

        public string Id { get; }
        public string Title { get; }
    }

    public static class ReportSystemInfoDefintionFactory
    {
        public static T CreateInstance<T>() where T : ReportSystemInfoDefintion, new()
        {
            return new T();
        }
    }
}

namespace PelveTix.Auth.Client.Code.Services.ReportSystemInfoDefintions
{
    public class PelveTixVersions : ReportSystemInfoDefintion { public PelveTixVersions() : base("PelveTixVersions", "Versions") { } }
    public class PelveTixProductInfos : ReportSystemInfoDefintion { public PelveTixProductInfos() : base("PelveTixProductInfos", "Product Info") { } }
    public class CodeRepoInfos : ReportSystemInfoDefintion { public CodeRepoInfos() : base("CodeRepoInfos", "Code Repo Info") { } }
    public class AppSettingInfos : ReportSystemInfoDefintion { public AppSettingInfos() : base("AppSettingInfos", "App Settings") { } }
    public class ConnectionStringInfos : ReportSystemInfoDefintion { public ConnectionStringInfos() : base("ConnectionStringInfos", "Connection Strings") { } }
    public class DependencyInfos : ReportSystemInfoDefintion { public DependencyInfos() : base("DependencyInfos", "Dependencies") { } }
    public class LocalizationInfos : ReportSystemInfoDefintion { public LocalizationInfos() : base("LocalizationInfos", "Localization") { } }
}
