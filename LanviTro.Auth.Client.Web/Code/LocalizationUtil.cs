/*
 * Works out the caller's IP address for a request by trying, in order, the CF-CONNECTING-IP
 * header, the first entry of the HTTP_X_FORWARDED_FOR server variable, and then the direct peer
 * address, with the IPv6 loopback mapped to the IPv4 one.
 */
#region

using System;
using System.Resources;
using System.Web;

#endregion

namespace LanviTro.Auth.Client.Web.Code
{
    public class LocalizationUtil
    {

        public static string GetIPAddress(HttpRequest Request)
        {
            // If IP goes through Cloudflare, fetch client outside IP
            if (Request.Headers["CF-CONNECTING-IP"] != null)
            {
                return Request.Headers["CF-CONNECTING-IP"].ToString();
            }

            if (Request.ServerVariables["HTTP_X_FORWARDED_FOR"] != null)
            {
                var ipAddress = Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
                if (!string.IsNullOrEmpty(ipAddress))
                {
                    // A forwarded list like "client, proxy1, proxy2" yields "client"; entries are
                    // not trimmed, and an empty first entry is returned as is.
                    var addresses = ipAddress.Split(',');
                    if (addresses.Length != 0)
                    {
                        return addresses[0];
                    }
                }
            }

            var ipAdd = Request.UserHostAddress;

            // A null or empty UserHostAddress skips the loopback mapping and is returned
            // unchanged.
            if (!string.IsNullOrEmpty(ipAdd) && ipAdd.Equals("::1"))
            {
                // For Local Host
                return "127.0.0.1";
            }
            return ipAdd;
        }
    }
}
