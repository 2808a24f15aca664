using System;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace valtara.DataAccess.Common.KeyHelper
{
    /// <summary>
    /// Encodings of request fields: Base64 of a value, and the login body encrypted under the
    /// request's unique id (AES, key SHA-256 of the id, IV the id's MD5), sent as a JSON string.
    /// </summary>
    internal static class RequestEncoding
    {
        public static string Encode(this string value)
        {
            return value == null ? null : TextCrypto.ToBase64(value);
        }

        public static string Encrypted(this object request, string uniqueId)
        {
            byte[] plain = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(request));
            using (Aes aes = Aes.Create())
            {
                aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(uniqueId));
                aes.IV = MD5.HashData(Encoding.UTF8.GetBytes(uniqueId));
                return JsonConvert.SerializeObject(Convert.ToBase64String(aes.EncryptCbc(plain, aes.IV)));
            }
        }
    }
}
