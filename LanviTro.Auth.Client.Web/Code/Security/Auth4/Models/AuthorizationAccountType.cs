/*
 * Holds one user account with its claims and renders it as multi-line text.
 */
using System;
using System.Collections.Generic;

namespace LanviTro.Auth.Client.Web.Code.Security.Auth4.Models
{
        public class AuthorizationAccountType
        {
            public AuthorizationAccountType()
            {
                // UserClaims starts as an empty list so claims can be added without a null check;
                // the setter can still replace it with null.
                UserClaims = new List<AuthorizationClaimType>();
            }

            public string AccountId { get; set; }

            public string UserName { get; set; }

            public string TestPassword { get; set; }

            public List<AuthorizationClaimType> UserClaims { get; set; }

            /// <summary>
            /// Writes one labeled line per scalar property. Only when claims exist, it adds a
            /// header followed by each claim's own two-line text, with no separators between
            /// claims.
            /// </summary>
            public override string ToString()
            {
                var toString = String.Empty;
                toString += $"AccountId: {AccountId}{Environment.NewLine}";
                toString += $"UserName: {UserName}{Environment.NewLine}";
                toString += $"TestPassword: {TestPassword}{Environment.NewLine}";

                if (UserClaims != null && UserClaims.Count > 0)
                {
                    toString += $"*** USERCLAIMS ***{Environment.NewLine}";

                    foreach (var claims in UserClaims)
                    {
                        toString += claims;
                    }
                }

                return toString;
            }
        }

}
