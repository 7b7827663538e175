/*
 * Pairs an account id with the activity types that belong to that account.
 */
using System.Collections.Generic;
using LanviTro.Auth.Client.Web.Code.Security.Auth4.Models;

namespace LanviTro.Auth.Client.Web.Code.Security.Auth4
{
    public class CustomUserAccount
    {
        public string AccountId { get; set; }

        public List<AuthorizationActivityType> Activities { get; set; }
    }
}
