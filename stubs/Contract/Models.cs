// Stand-in for the outside authorization SDK: the user, role, claim and custom field models the service returns.
using System.Collections.Generic;

namespace PelveTix.Auth.Contract.Models
{
    public class AuthUserInfoAndClaimsModel
    {
        public string UserId { get; set; }
        public string DisplayName { get; set; }
        public AuthUserDetailModel Detail { get; set; } = new AuthUserDetailModel();
        public List<AuthAccountModel> Accounts { get; set; } = new List<AuthAccountModel>();
        public List<AuthRoleModel> Roles { get; set; } = new List<AuthRoleModel>();
        public List<AuthClaimModel> RoleClaims { get; set; } = new List<AuthClaimModel>();
        public List<AuthCustomFieldWithValueModel> CustomFieldValues { get; set; } = new List<AuthCustomFieldWithValueModel>();
        public List<AuthClaimModel> Claims { get; set; } = new List<AuthClaimModel>();
    }

    public class AuthUserDetailModel
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
    }

    public class AuthAccountModel
    {
        public string AccountId { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public List<AuthClaimModel> UserClaims { get; set; } = new List<AuthClaimModel>();
    }

    public class AuthRoleModel
    {
        public string RoleId { get; set; }
        public string Name { get; set; }
    }

    public class AuthClaimModel
    {
        public string Type { get; set; }
        public string Value { get; set; }
    }

    public enum AuthCustomFieldDataType
    {
        String,
        Int,
        Decimal,
        Date,
        Bool,
        Time,
        DateTime
    }

    public class AuthCustomFieldWithValueModel
    {
        public string CustomFieldId { get; set; }
        public string CustomFieldValueId { get; set; }
        public string CustomFieldEntityId { get; set; }
        public string CustomFieldEntityName { get; set; }
        public string Title { get; set; }
        public string TabName { get; set; }
        public AuthCustomFieldDataType DataType { get; set; }
        public int? IntValue { get; set; }
        public bool? BoolValue { get; set; }
        public string StringValue { get; set; }
        public decimal? DecimalValue { get; set; }
        public string DateTimeValue { get; set; }
        public string TimeSpanValue { get; set; }
        public string OptionFieldsJson { get; set; }
        public string OptionValuesJson { get; set; }
    }

    public class AuthSharedUserBaseModel
    {
        public string UserId { get; set; }
        public List<string> UserNames { get; set; }
        public string DisplayName { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public List<AuthSharedRoleModel> Roles { get; set; }
        public List<AuthCustomFieldWithStringValueModel> CustomFieldWithStringValueModels { get; set; }
    }

    public class AuthSharedRoleModel
    {
        public string RoleId { get; set; }
        public string RoleName { get; set; }
    }

    public class AuthCustomFieldWithStringValueModel
    {
        public string CustomFieldId { get; set; }
        public string Value { get; set; }
        public string CustomFieldEntityId { get; set; }
        public string CustomFieldValueId { get; set; }
        public AuthCustomFieldDataType DataType { get; set; }
    }
}

namespace PelveTix.Auth.Contract.Models.SyncParams
{
    public class ApplicationSyncParams
    {
        public List<string> TenantIds { get; set; }
    }
}
