/*
 * Describes a role with its display data, sort position, active flag and entity settings.
 */
using System;

namespace LanviTro.Auth.Client.Web.Code.Security.Auth4.Models
{
    public class AuthorizationRoleType
    {
        public string Id { get; set; }
        
        public string Name { get; set; }
        
        public string Description { get; set; }
        
        public int SortOrder { get; set; }
        
        public bool Active { get; set; }

        public string EntityType { get; set; }

        public string SupportedEntityConnection { get; set; }

        /// <summary>
        /// Covers Id, Name, Description, SortOrder and Active only; EntityType and
        /// SupportedEntityConnection are left out of the text.
        /// </summary>
        public override string ToString()
        {
            var toString = string.Empty;
            toString += $"Id: {Id}{Environment.NewLine}";
            toString += $"Name: {Name}{Environment.NewLine}";
            toString += $"Description: {Description}{Environment.NewLine}";
            toString += $"SortOrder: {SortOrder}{Environment.NewLine}";
            toString += $"Active: {Active}{Environment.NewLine}";

            return toString;
        }
    }
}
