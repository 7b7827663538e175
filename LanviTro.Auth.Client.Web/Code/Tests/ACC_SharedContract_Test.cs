/*
 * Bundles the shared contract and client helper objects a test needs as settable properties, each
 * null until assigned. The date-time provider, file handler and logger each have an
 * interface-typed property beside a Test-prefixed concrete one. The two members of a pair are
 * separate properties, so assigning one leaves the other unchanged. The access token settings and
 * token manager use the same types the service factory builds from configuration.
 */
using PelveTix.Auth.Client.Code.ApiClients.AccessToken;
using PelveTix.Auth.Client.SharedInterfaces;
using PelveTix.Auth.Contract.SharedInterfaces;
using LanviTro.Auth.Shared.SharedImplementations.AuthContract;
using LanviTro.Auth.Shared.SharedImplementations.AuthClient;

namespace LanviTro.Auth.Client.Web.Code.Tests
{
    public class ACC_SharedContract_Test
    {
        public IAuthContractAssemblyHandler AuthContractAssemblyHandler { get; set; }
        public IAuthContractCryptionHandler AuthContractCryptionHandler { get; set; }
        public IAuthContractDateTimeProvider AuthContractDateTimeProvider { get; set; }
        public TestAuthContractDateTimeProvider TestAuthContractDateTimeProvider { get; set; }
        public IAuthContractFileHandler AuthContractFileHandler { get; set; }
        public TestAuthContractFileHandler TestAuthContractFileHandler { get; set; }
        public IAuthContractJsonConverter AuthContractJsonConverter { get; set; }
        public IAuthContractLogger AuthContractLogger { get; set; }
        public TestAuthContractLogger TestAuthContractLogger { get; set; }
        public IAuthContractThreading AuthContractThreading { get; set; }
        public AccessTokenSettings AccessTokenSettings { get; set; }
        public IAuthClientAccessTokenManager AuthClientAccessTokenManager { get; set; }
        public IAuthClientHelper AuthClientHelper { get; set; }
        public ACC_SharedContract_Test()
        {
        }
    }
}
