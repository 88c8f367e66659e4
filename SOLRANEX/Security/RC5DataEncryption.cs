using System;
using System.Configuration;
using System.Security.Cryptography;
using System.Text;

namespace SOLRANEX.Security
{
    /// <summary>
    /// RC5-32/12/16 encryption of logged messages and other data at rest: UTF-8 text, PKCS#7
    /// padding, CBC mode with a random IV written before the cipher text, all as Base64.
    /// The key is appSettings "RC5EncryptionKey" (16 bytes of its UTF-8 text, zero-filled).
    /// </summary>
    public static class RC5DataEncryption
    {
        private const int Rounds = 12;
        private const int BlockSize = 8;
        private const uint P32 = 0xB7E15163;
        private const uint Q32 = 0x9E3779B9;

        public static string EncryptData(string data)
        {
            if (string.IsNullOrEmpty(data))
                return data;
            uint[] s = ExpandKey();
            byte[] plain = Encoding.UTF8.GetBytes(data);
            int pad = BlockSize - plain.Length % BlockSize;
            var buffer = new byte[BlockSize + plain.Length + pad];
            using (var rng = RandomNumberGenerator.Create())
            {
                var iv = new byte[BlockSize];
                rng.GetBytes(iv);
                Buffer.BlockCopy(iv, 0, buffer, 0, BlockSize);
            }
            Buffer.BlockCopy(plain, 0, buffer, BlockSize, plain.Length);
            for (int i = BlockSize + plain.Length; i < buffer.Length; i++)
                buffer[i] = (byte)pad;

            for (int offset = BlockSize; offset < buffer.Length; offset += BlockSize)
            {
                for (int i = 0; i < BlockSize; i++)
                    buffer[offset + i] ^= buffer[offset - BlockSize + i];
                EncryptBlock(s, buffer, offset);
            }
            return Convert.ToBase64String(buffer);
        }

        public static string DecryptData(string data)
        {
            if (string.IsNullOrEmpty(data))
                return data;
            uint[] s = ExpandKey();
            byte[] buffer = Convert.FromBase64String(data.Trim());
            if (buffer.Length < 2 * BlockSize || buffer.Length % BlockSize != 0)
                throw new CryptographicException("Invalid RC5 cipher text length.");

            var plain = new byte[buffer.Length - BlockSize];
            var block = new byte[BlockSize];
            for (int offset = BlockSize; offset < buffer.Length; offset += BlockSize)
            {
                Buffer.BlockCopy(buffer, offset, block, 0, BlockSize);
                DecryptBlock(s, block, 0);
                for (int i = 0; i < BlockSize; i++)
                    plain[offset - BlockSize + i] = (byte)(block[i] ^ buffer[offset - BlockSize + i]);
            }

            int pad = plain[plain.Length - 1];
            if (pad < 1 || pad > BlockSize)
                throw new CryptographicException("Invalid RC5 padding.");
            return Encoding.UTF8.GetString(plain, 0, plain.Length - pad);
        }

        private static uint[] ExpandKey()
        {
            string keyText = ConfigurationManager.AppSettings["RC5EncryptionKey"];
            if (string.IsNullOrEmpty(keyText))
                throw new ConfigurationErrorsException("The RC5EncryptionKey app setting is required.");
            var key = new byte[16];
            byte[] keyBytes = Encoding.UTF8.GetBytes(keyText);
            Buffer.BlockCopy(keyBytes, 0, key, 0, Math.Min(keyBytes.Length, key.Length));

            var l = new uint[key.Length / 4];
            for (int i = key.Length - 1; i >= 0; i--)
                l[i / 4] = (l[i / 4] << 8) + key[i];

            var s = new uint[2 * Rounds + 2];
            s[0] = P32;
            for (int i = 1; i < s.Length; i++)
                s[i] = s[i - 1] + Q32;

            uint a = 0, b = 0;
            for (int k = 0, i = 0, j = 0; k < 3 * Math.Max(s.Length, l.Length); k++)
            {
                a = s[i] = RotateLeft(s[i] + a + b, 3);
                b = l[j] = RotateLeft(l[j] + a + b, (int)(a + b));
                i = (i + 1) % s.Length;
                j = (j + 1) % l.Length;
            }
            return s;
        }

        private static void EncryptBlock(uint[] s, byte[] data, int offset)
        {
            uint a = BitConverter.ToUInt32(data, offset) + s[0];
            uint b = BitConverter.ToUInt32(data, offset + 4) + s[1];
            for (int i = 1; i <= Rounds; i++)
            {
                a = RotateLeft(a ^ b, (int)b) + s[2 * i];
                b = RotateLeft(b ^ a, (int)a) + s[2 * i + 1];
            }
            WriteWords(data, offset, a, b);
        }

        private static void DecryptBlock(uint[] s, byte[] data, int offset)
        {
            uint a = BitConverter.ToUInt32(data, offset);
            uint b = BitConverter.ToUInt32(data, offset + 4);
            for (int i = Rounds; i >= 1; i--)
            {
                b = RotateRight(b - s[2 * i + 1], (int)a) ^ a;
                a = RotateRight(a - s[2 * i], (int)b) ^ b;
            }
            WriteWords(data, offset, a - s[0], b - s[1]);
        }

        private static void WriteWords(byte[] data, int offset, uint a, uint b)
        {
            for (int i = 0; i < 4; i++)
            {
                data[offset + i] = (byte)(a >> (8 * i));
                data[offset + 4 + i] = (byte)(b >> (8 * i));
            }
        }

        private static uint RotateLeft(uint value, int shift)
        {
            shift &= 31;
            return (value << shift) | (value >> ((32 - shift) & 31));
        }

        private static uint RotateRight(uint value, int shift)
        {
            shift &= 31;
            return (value >> shift) | (value << ((32 - shift) & 31));
        }
    }
}
