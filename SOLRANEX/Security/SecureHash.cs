using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace SOLRANEX.Security
{
    /// <summary>
    /// Secure hash of requests exchanged with terminals, merchants and hosts: HMAC-SHA256 of the
    /// composed data ("name=value" pairs sorted by name, joined with '&amp;') as upper-case hex.
    /// The secret key is hex text (used as bytes) or, when it is not hex, its UTF-8 bytes.
    /// </summary>
    public static class SecureHash
    {
        public static string GenerateSecureHash(string data, string secretKey)
        {
            using (var hmac = new HMACSHA256(KeyBytes(secretKey ?? string.Empty)))
            {
                byte[] hash = hmac.ComputeHash(Encoding.UTF8.GetBytes(data ?? string.Empty));
                return BitConverter.ToString(hash).Replace("-", string.Empty);
            }
        }

        /// <summary>The pairs with a value, sorted by name, as "name=value&amp;name=value".</summary>
        public static string ComposeData(this Dictionary<string, string> parameters)
        {
            if (parameters == null)
                return string.Empty;
            return string.Join("&", parameters
                .Where(p => !string.IsNullOrWhiteSpace(p.Value))
                .OrderBy(p => p.Key)
                .Select(p => p.Key + "=" + p.Value));
        }

        private static byte[] KeyBytes(string secretKey)
        {
            bool isHex = secretKey.Length > 0 && secretKey.Length % 2 == 0 && secretKey.All(Uri.IsHexDigit);
            if (!isHex)
                return Encoding.UTF8.GetBytes(secretKey);
            var key = new byte[secretKey.Length / 2];
            for (int i = 0; i < key.Length; i++)
                key[i] = Convert.ToByte(secretKey.Substring(i * 2, 2), 16);
            return key;
        }
    }
}
