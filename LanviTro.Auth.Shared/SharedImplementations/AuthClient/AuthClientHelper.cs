/*
 * Each PostJson call creates and disposes its own UTF-8 WebClient, serializes the body with the
 * injected converter, and converts the reply text back into T with the same converter.
 */
using System.Net;
using System.Text;
using PelveTix.Auth.Client.SharedInterfaces;
using PelveTix.Auth.Contract.SharedInterfaces;

namespace LanviTro.Auth.Shared.SharedImplementations.AuthClient
{
    /// <summary>
    /// Posts an object as JSON over HTTP and reads the JSON reply.
    /// </summary>
    public class AuthClientHelper : IAuthClientHelper
    {
        private readonly IAuthContractJsonConverter _jsonConverter;

        public AuthClientHelper(IAuthContractJsonConverter jsonConverter)
        {
            _jsonConverter = jsonConverter;
        }

        public T PostJson<T>(string url, object body)
        {
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                var reply = client.UploadString(url, _jsonConverter.SerializeObject(body));
                // For a non-success HTTP status UploadString throws WebException, so this line
                // runs only when a reply body came back.
                return _jsonConverter.DeserializeObject<T>(reply);
            }
        }
    }
}
