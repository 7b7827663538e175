/*
 * Carries descriptive and typed details for a custom field value, all held as strings: entity and
 * display data, the data type name, one text member per kind of value, plus option fields and
 * option values.
 */
namespace LanviTro.Auth.Client.Web.Code.Security.Auth4.Models
{
    public class AuthorizationUserCustomFieldValueAdditionalInfo
    {
        public string CustomFieldValueId { get; set; }

        public string CustomFieldEntityId { get; set; }

        public string CustomFieldEntityName { get; set; }
        
        public string Title { get; set; }
        
        public string TabName { get; set; }
        
        public string DataType { get; set; }
        
        public string IntValue { get; set; }
        
        public string BoolValue { get; set; }
        
        public string StringValue { get; set; }
        
        public string DecimalValue { get; set; }
        
        public string DateTimeValue { get; set; }
        
        public string TimeSpanValue { get; set; }

        public string OptionFieldsJson { get; set; }
        
        public string OptionValuesJson { get; set; }
    }
}
