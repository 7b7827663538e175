using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using PelveTix.Auth.Contract.SharedInterfaces;

namespace LanviTro.Auth.Shared.SharedImplementations.AuthContract
{
    /// <summary>
    /// AES with a 256-bit key hashed from the added key; the output is Base64 of the random IV
    /// followed by the cipher text.
    /// </summary>
    public class AuthContractCryptionHandler : IAuthContractCryptionHandler
    {
        private byte[] _key;

        public void AddUsingKey(string key)
        {
            using (var sha = SHA256.Create())
            {
                _key = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
            }
        }

        public string Encrypt(string value)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = _key;
                aes.GenerateIV();
                using (var encryptor = aes.CreateEncryptor())
                {
                    var plain = Encoding.UTF8.GetBytes(value);
                    var cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                    return Convert.ToBase64String(aes.IV.Concat(cipher).ToArray());
                }
            }
        }
    }
}
