/*
 * Holds an auth client service and an in-memory auth service for a test; both stay null until
 * assigned.
 */
using PelveTix.Auth.Client.Code.ApiClients;
using PelveTix.Auth.Client.Code.InMemory;

namespace LanviTro.Auth.Client.Web.Code.Tests
{
    public class ACC_CommunicationService_Test
    {
        public IClientAuthService ClientAuthService { get; set; }
        public InMemoryClientAuthService InMemoryClientAuthService { get; set; }
        public ACC_CommunicationService_Test()
        {
        }
    }
}
