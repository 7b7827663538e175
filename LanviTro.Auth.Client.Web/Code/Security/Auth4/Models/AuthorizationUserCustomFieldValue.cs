/*
 * Holds a user's value for one custom field in a tenant, with descriptive details in
 * AdditionalInfo.
 */
using System;

namespace LanviTro.Auth.Client.Web.Code.Security.Auth4.Models
{
    public class AuthorizationUserCustomFieldValue
    {
        public AuthorizationUserCustomFieldValue()
        {
            // AdditionalInfo starts non-null so its members can be set directly.
            AdditionalInfo = new AuthorizationUserCustomFieldValueAdditionalInfo();
        }

        public string TenantId { get; set; }

        public string CustomFieldId { get; set; }

        public string Value { get; set; }

        public AuthorizationUserCustomFieldValueAdditionalInfo AdditionalInfo { get; set; }

        /// <summary>
        /// Value is printed under the label StringValue, and AdditionalInfo is not included.
        /// </summary>
        public override string ToString()
        {
            var toString = string.Empty;
            toString += $"TenantId: {TenantId}{Environment.NewLine}";
            toString += $"CustomFieldId: {CustomFieldId}{Environment.NewLine}";
            toString += $"StringValue: {Value}{Environment.NewLine}";

            return toString;
        }
    }
}
