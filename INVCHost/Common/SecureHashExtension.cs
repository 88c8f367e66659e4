using System;
using System.Security.Cryptography;

namespace INVCHost.Common
{
    /// <summary>Random keys: GetUniqueKey gives a payment order's key (POID), 32 hex digits from a cryptographic source.</summary>
    public static class SecureHashExtension
    {
        public static string GetUniqueKey()
        {
            var bytes = new byte[16];
            using (var random = RandomNumberGenerator.Create())
                random.GetBytes(bytes);
            return BitConverter.ToString(bytes).Replace("-", string.Empty);
        }
    }
}
