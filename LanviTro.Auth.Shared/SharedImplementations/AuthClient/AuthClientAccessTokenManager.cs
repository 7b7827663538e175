/*
 * Implements the client library's access-token manager interface; each instance is constructed
 * from access-token settings.
 */
using PelveTix.Auth.Client.Code.ApiClients.AccessToken;
using PelveTix.Auth.Client.SharedInterfaces;

namespace LanviTro.Auth.Shared.SharedImplementations.AuthClient
{
    public class AuthClientAccessTokenManager : IAuthClientAccessTokenManager
    {
        public AuthClientAccessTokenManager(AccessTokenSettings settings)
        {
        }
    }
}
