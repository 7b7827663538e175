/*
 * Holds one claim as a type and value pair.
 */
namespace LanviTro.Auth.Client.Web.Code.Security.Auth4.Models
{
public class AuthorizationClaimType
    {
        public string Type { get; set; }

        public string Value { get; set; }

        /// <summary>
        /// Writes two labeled lines, each ending in a newline, so claims appended in sequence stay
        /// on separate lines.
        /// </summary>
        public override string ToString()
        {
            var toString = string.Empty;
            toString += $"Type: {Type}{System.Environment.NewLine}";
            toString += $"Value: {Value}{System.Environment.NewLine}";

            return toString;
        }
    }
}
