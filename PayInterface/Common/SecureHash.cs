using System.Collections.Generic;

namespace PayInterface.Common
{
    /// <summary>The pay page's secure hashes: SOLRANEX.Security.SecureHash (HMAC-SHA256 of the sorted name=value pairs).</summary>
    public static class SecureHash
    {
        public static string GenerateSecureHash(string data, string secretKey)
        {
            return SOLRANEX.Security.SecureHash.GenerateSecureHash(data, secretKey);
        }

        public static string ComposeData(Dictionary<string, string> parameters)
        {
            return SOLRANEX.Security.SecureHash.ComposeData(parameters);
        }
    }
}
