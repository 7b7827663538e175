/*
 * Groups two enums: the data types a custom field value can have and the kinds of field it can be
 * shown as.
 */
namespace LanviTro.Auth.Client.Web.Code.Security.Auth4.Models
{
    public class CustomFieldDefinitions
    {
        /// <summary>
        /// Declared without explicit values, so members number from 0 in order: String is 0 and
        /// DateTime is 6.
        /// </summary>
        public enum CustomFieldDataType
        {
            String,
            Int,
            Decimal,
            Date,
            Bool,
            Time,
            DateTime
        }

        public enum CustomFieldType
        {
            Input,
            Checkbox,
            DropDown,
            MultiDropDown,
            Email,
            Phone
        }
    }
}
