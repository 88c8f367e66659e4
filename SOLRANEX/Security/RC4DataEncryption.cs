using System;
using System.Configuration;
using System.Text;

namespace SOLRANEX.Security
{
    /// <summary>
    /// RC4 encryption of short secrets (secret keys, passwords) kept in the database:
    /// UTF-8 text encrypted with the key of appSettings "RC4EncryptionKey", written as Base64.
    /// </summary>
    public static class RC4DataEncryption
    {
        private static byte[] Key
        {
            get
            {
                string key = ConfigurationManager.AppSettings["RC4EncryptionKey"];
                if (string.IsNullOrEmpty(key))
                    throw new ConfigurationErrorsException("The appSettings value \"RC4EncryptionKey\" is not configured.");
                return Encoding.UTF8.GetBytes(key);
            }
        }

        public static string EncryptData(string data)
        {
            if (string.IsNullOrEmpty(data))
                return data;
            return Convert.ToBase64String(Apply(Key, Encoding.UTF8.GetBytes(data)));
        }

        public static string DecryptData(string data)
        {
            if (string.IsNullOrEmpty(data))
                return data;
            return Encoding.UTF8.GetString(Apply(Key, Convert.FromBase64String(data.Trim())));
        }

        /// <summary>RC4 key scheduling and keystream XOR (the same operation encrypts and decrypts).</summary>
        private static byte[] Apply(byte[] key, byte[] input)
        {
            var s = new byte[256];
            for (int i = 0; i < 256; i++)
                s[i] = (byte)i;
            for (int i = 0, j = 0; i < 256; i++)
            {
                j = (j + s[i] + key[i % key.Length]) & 0xFF;
                byte t = s[i]; s[i] = s[j]; s[j] = t;
            }

            var output = new byte[input.Length];
            for (int k = 0, i = 0, j = 0; k < input.Length; k++)
            {
                i = (i + 1) & 0xFF;
                j = (j + s[i]) & 0xFF;
                byte t = s[i]; s[i] = s[j]; s[j] = t;
                output[k] = (byte)(input[k] ^ s[(s[i] + s[j]) & 0xFF]);
            }
            return output;
        }
    }
}
