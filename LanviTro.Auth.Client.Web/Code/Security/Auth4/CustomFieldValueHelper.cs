/*
 * Converts a typed custom field value to a single string by choosing the stored member that
 * matches its DataType.
 */
using System;
using PelveTix.Auth.Contract.Models;

namespace LanviTro.Auth.Client.Web.Code.Security.Auth4
{
    public class CustomFieldValueHelper
    {
        public static string GetValue(AuthCustomFieldWithValueModel customFieldValue)
        {            
            // The argument must not be null. String, Time and DateTime values are returned as
            // stored, even when null. Int, Decimal and Bool give an empty string when missing and
            // otherwise their ToString text, such as "True" for a bool; decimal text follows the
            // current culture. Other data types return null.
            switch (customFieldValue.DataType)
            {
                case AuthCustomFieldDataType.String:
                    return customFieldValue.StringValue;
                case AuthCustomFieldDataType.Int:
                    return (customFieldValue.IntValue == null) ? String.Empty : customFieldValue.IntValue.ToString(); ;
                case AuthCustomFieldDataType.Decimal:
                    return (customFieldValue.DecimalValue == null) ? String.Empty : customFieldValue.DecimalValue.ToString(); ;
                case AuthCustomFieldDataType.Date:
                    DateTime dateTime;
                    // The stored text is parsed and reduced to its date part in yyyy-MM-dd form; a
                    // null or unparseable value throws.
                    if (DateTime.TryParse(customFieldValue.DateTimeValue, out dateTime))
                    {
                        return dateTime.ToString("yyyy-MM-dd");
                    }
                    throw new Exception("Can't parse custom field to DateTime!");
                case AuthCustomFieldDataType.Bool:
                    return (customFieldValue.BoolValue == null) ? String.Empty : customFieldValue.BoolValue.ToString();
                case AuthCustomFieldDataType.Time:
                    return customFieldValue.TimeSpanValue;
                case AuthCustomFieldDataType.DateTime:
                    return customFieldValue.DateTimeValue;                
                default:
                    return null;
            }
        }
    }
}
