using System;
using System.Security.Cryptography;

namespace SOLRANEX.Security
{
    /// <summary>
    /// Password hashes of webpages_Membership.Password in the ASP.NET web pages (SimpleMembership) form:
    /// base64 of a 0x00 format marker, a random 16-byte salt and the 32-byte PBKDF2 (HMAC-SHA1, 1000 iterations) key.
    /// </summary>
    public static class PasswordHash
    {
        private const int SaltSize = 16, KeySize = 32, Iterations = 1000;

        public static string HashPassword(string password)
        {
            if (password == null)
                throw new ArgumentNullException(nameof(password));
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, SaltSize, Iterations))
            {
                var result = new byte[1 + SaltSize + KeySize];
                Buffer.BlockCopy(pbkdf2.Salt, 0, result, 1, SaltSize);
                Buffer.BlockCopy(pbkdf2.GetBytes(KeySize), 0, result, 1 + SaltSize, KeySize);
                return Convert.ToBase64String(result);
            }
        }

        public static bool VerifyHashedPassword(string hashedPassword, string password)
        {
            if (string.IsNullOrEmpty(hashedPassword) || password == null)
                return false;
            byte[] stored;
            try
            {
                stored = Convert.FromBase64String(hashedPassword);
            }
            catch (FormatException)
            {
                return false;
            }
            if (stored.Length != 1 + SaltSize + KeySize || stored[0] != 0)
                return false;

            var salt = new byte[SaltSize];
            Buffer.BlockCopy(stored, 1, salt, 0, SaltSize);
            byte[] key;
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, salt, Iterations))
                key = pbkdf2.GetBytes(KeySize);

            int difference = 0;
            for (int i = 0; i < KeySize; i++)
                difference |= key[i] ^ stored[1 + SaltSize + i];
            return difference == 0;
        }
    }
}
