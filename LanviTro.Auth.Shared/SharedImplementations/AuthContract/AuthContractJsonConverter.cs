/*
 * Adapts Json.NET's static JsonConvert to the contract's converter interface, using its default
 * settings for both serializing and deserializing.
 */
using Newtonsoft.Json;
using PelveTix.Auth.Contract.SharedInterfaces;

namespace LanviTro.Auth.Shared.SharedImplementations.AuthContract
{
    public class AuthContractJsonConverter : IAuthContractJsonConverter
    {
        public string SerializeObject(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public T DeserializeObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }
}
