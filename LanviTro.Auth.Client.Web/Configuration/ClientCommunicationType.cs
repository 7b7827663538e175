/*
 * Chooses how the client communicates: none, GraphQL, REST or test.
 */
namespace LanviTro.Auth.Client.Web.Configuration
{
    public enum ClientCommunicationType
    {
        None,
        GraphQL,
        Rest,
        Test
    }
}
