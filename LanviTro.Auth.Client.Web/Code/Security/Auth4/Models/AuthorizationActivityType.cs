/*
 * Describes an authorization activity. The identity fields are readonly and fixed at construction,
 * while Active and ClaimValue stay writable afterwards.
 */
using System;

namespace LanviTro.Auth.Client.Web.Code.Security.Auth4.Models
{
    public class AuthorizationActivityType
    {
        public readonly int Id;
        public readonly string Category;
        public readonly string Name;
        public readonly string Description;
        public readonly bool EntityCheckSupported;
        public bool Active;
        /// <summary>
        /// Optional; it is null when the constructor argument is omitted.
        /// </summary>
        public string ClaimValue { get; set; }

        public AuthorizationActivityType(int id, string category, string name, string description, bool entityCheckSupported, bool active, string claimValue = null)
        {
            Id = id;
            Category = category;
            Name = name;
            Description = description;
            EntityCheckSupported = entityCheckSupported;
            Active = active;
            ClaimValue = claimValue;
        }

        /// <summary>
        /// Writes one labeled line each for Id, Category, Name, Description, EntityCheckSupported
        /// and Active; ClaimValue is left out.
        /// </summary>
        public override string ToString()
        {
            var toString = string.Empty;
            toString += $"Id: {Id}{Environment.NewLine}";
            toString += $"Category: {Category}{Environment.NewLine}";
            toString += $"Name: {Name}{Environment.NewLine}";
            toString += $"Description: {Description}{Environment.NewLine}";
            toString += $"EntityCheckSupported: {EntityCheckSupported}{Environment.NewLine}";
            toString += $"Active: {Active}{Environment.NewLine}";

            return toString;
        }
    }
}
