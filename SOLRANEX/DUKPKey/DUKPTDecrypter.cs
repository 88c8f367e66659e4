using System;
using System.Security.Cryptography;
using System.Text;

namespace SOLRANEX.DUKPKey
{
    /// <summary>
    /// Triple-DES (ECB, no padding) on hex data, with DUKPT key derivation (ANSI X9.24-1) when the
    /// terminal gives a key serial number instead of an encrypted key.
    /// </summary>
    public static class DUKPTDecrypter
    {
        /// <summary>
        /// 20 hex characters are a 10-byte key serial number.
        /// </summary>
        private const int KsnHexLength = 20;

        /// <summary>
        /// Decrypts data (hex) under key (hex, double or triple length). When data is a 10-byte key
        /// serial number, the result is the DUKPT PIN encryption key of that serial number derived from
        /// key as base derivation key.
        /// </summary>
        public static string Dcrypt3DES(string key, string data)
        {
            byte[] k = Hex(key, "key");
            // The trimmed length picks the path: 20 hex characters derive a key, and anything else
            // is decrypted and must be a multiple of 16 hex characters.
            if (data != null && data.Trim().Length == KsnHexLength)
                return ToHex(DerivePinKey(k, Hex(data, "KSN")));
            return ToHex(TripleDes(k, Hex(data, "data"), false));
        }

        /// <summary>
        /// Encrypts data (hex, a multiple of 8 bytes) under key (hex, double or triple length).
        /// </summary>
        public static string Encrypt3DES(string data, string key)
        {
            return ToHex(TripleDes(Hex(key, "key"), Hex(data, "data"), true));
        }

        /// <summary>
        /// DUKPT PIN key of a key serial number: initial key from the base derivation key, then the
        /// non-reversible derivation for each bit of the transaction counter, then the PIN variant.
        /// </summary>
        public static byte[] DerivePinKey(byte[] bdk, byte[] ksn)
        {
            byte[] key = DeriveTransactionKey(bdk, ksn);
            // PIN variant: the last byte of each key half is XORed with 0xFF.
            key[7] ^= 0xFF;
            key[15] ^= 0xFF;
            return key;
        }

        public static byte[] DeriveTransactionKey(byte[] bdk, byte[] ksn)
        {
            if (ksn.Length != 10) throw new ArgumentException("KSN must be 10 bytes", "ksn");
            byte[] key = InitialKey(bdk, ksn);

            byte[] register = new byte[8];
            Array.Copy(ksn, 2, register, 0, 8);
            // The register starts as the rightmost 8 KSN bytes with the 21 counter bits cleared
            // (the low 5 bits of byte 5, and bytes 6 and 7).
            register[5] &= 0xE0;
            register[6] = 0;
            register[7] = 0;
            // The 21-bit transaction counter is the low 5 bits of ksn[7] followed by ksn[8] and
            // ksn[9].
            int counter = ((ksn[7] & 0x1F) << 16) | (ksn[8] << 8) | ksn[9];

            // Walks the counter bits from bit 20 down, doing one derivation per set bit and adding
            // that bit to the register first. Counter 5 (binary 101) gives register 0x04, then
            // 0x05: two derivations.
            for (int shift = 0x100000; shift > 0; shift >>= 1)
            {
                if ((counter & shift) == 0) continue;
                register[5] |= (byte)(shift >> 16);
                register[6] |= (byte)(shift >> 8);
                register[7] |= (byte)shift;
                key = NonReversibleKey(key, register);
            }
            return key;
        }

        private static byte[] InitialKey(byte[] bdk, byte[] ksn)
        {
            byte[] k = new byte[16];
            // Only the first 16 bytes of bdk are used; a shorter bdk leaves the remaining bytes
            // zero.
            Array.Copy(bdk, k, Math.Min(16, bdk.Length));
            byte[] data = new byte[8];
            Array.Copy(ksn, data, 8);
            // The first 8 KSN bytes, with the counter's top 5 bits cleared.
            data[7] &= 0xE0;

            // The left half encrypts under the base key, the right half under the base key XORed
            // with the mask.
            byte[] left = TripleDes(k, data, true);
            byte[] masked = (byte[])k.Clone();
            byte[] mask = { 0xC0, 0xC0, 0xC0, 0xC0, 0, 0, 0, 0, 0xC0, 0xC0, 0xC0, 0xC0, 0, 0, 0, 0 };
            for (int i = 0; i < 16; i++) masked[i] ^= mask[i];
            byte[] right = TripleDes(masked, data, true);

            byte[] ipek = new byte[16];
            Array.Copy(left, 0, ipek, 0, 8);
            Array.Copy(right, 0, ipek, 8, 8);
            return ipek;
        }

        private static byte[] NonReversibleKey(byte[] key, byte[] data)
        {
            byte[] result = new byte[16];
            // The right half uses the key as given and the left half the masked key; swapping them
            // changes the result layout.
            byte[] right = Half(key, data);
            byte[] masked = (byte[])key.Clone();
            byte[] mask = { 0xC0, 0xC0, 0xC0, 0xC0, 0, 0, 0, 0, 0xC0, 0xC0, 0xC0, 0xC0, 0, 0, 0, 0 };
            for (int i = 0; i < 16; i++) masked[i] ^= mask[i];
            byte[] left = Half(masked, data);
            Array.Copy(left, 0, result, 0, 8);
            Array.Copy(right, 0, result, 8, 8);
            return result;
        }

        private static byte[] Half(byte[] key, byte[] data)
        {
            byte[] kl = new byte[8];
            byte[] kr = new byte[8];
            Array.Copy(key, 0, kl, 0, 8);
            Array.Copy(key, 8, kr, 0, 8);
            byte[] block = new byte[8];
            // Each half is XORed with the key's right half, single-DES encrypted under its left
            // half, then XORed again.
            for (int i = 0; i < 8; i++) block[i] = (byte)(data[i] ^ kr[i]);
            block = Des(kl, block);
            for (int i = 0; i < 8; i++) block[i] ^= kr[i];
            return block;
        }

        private static byte[] Des(byte[] key, byte[] data, bool encrypt = true)
        {
            using (var des = DES.Create())
            {
                des.Mode = CipherMode.ECB;
                des.Padding = PaddingMode.None;
                // ECB ignores the zero IV; it only fills the CreateEncryptor argument.
                using (var t = encrypt ? des.CreateEncryptor(key, new byte[8]) : des.CreateDecryptor(key, new byte[8]))
                    return t.TransformFinalBlock(data, 0, data.Length);
            }
        }

        /// <summary>
        /// TDES in ECB as three DES passes (E K1, D K2, E K3), so double-length keys with equal halves
        /// (single-DES compatible keys used by test hosts) are accepted.
        /// </summary>
        private static byte[] TripleDes(byte[] key, byte[] data, bool encrypt)
        {
            // With no padding, input must be whole 8-byte blocks; empty data throws too.
            if (data.Length == 0 || data.Length % 8 != 0)
                throw new ArgumentException("3DES data must be a multiple of 8 bytes", "data");
            byte[] k = NormalizeKey(key);
            byte[] k1 = new byte[8], k2 = new byte[8], k3 = new byte[8];
            Array.Copy(k, 0, k1, 0, 8);
            Array.Copy(k, 8, k2, 0, 8);
            Array.Copy(k, 16, k3, 0, 8);
            byte[] result = new byte[data.Length];
            byte[] block = new byte[8];
            for (int i = 0; i < data.Length; i += 8)
            {
                Array.Copy(data, i, block, 0, 8);
                // Encrypt runs E(K1), D(K2), E(K3); decrypt runs the reverse, D(K3), E(K2), D(K1).
                byte[] r = encrypt
                    ? Des(k3, Des(k2, Des(k1, block, true), false), true)
                    : Des(k1, Des(k2, Des(k3, block, false), true), false);
                Array.Copy(r, 0, result, i, 8);
            }
            return result;
        }

        private static byte[] NormalizeKey(byte[] key)
        {
            // An 8-byte key becomes K,K,K, which behaves as single DES; a 16-byte key becomes
            // K1,K2,K1.
            if (key.Length == 8)
                return Concat(key, key, key);
            if (key.Length == 16)
            {
                byte[] k1 = new byte[8];
                byte[] k2 = new byte[8];
                Array.Copy(key, 0, k1, 0, 8);
                Array.Copy(key, 8, k2, 0, 8);
                return Concat(k1, k2, k1);
            }
            if (key.Length == 24) return key;
            throw new ArgumentException("3DES key must be 8, 16 or 24 bytes", "key");
        }

        private static byte[] Concat(byte[] a, byte[] b, byte[] c)
        {
            byte[] r = new byte[24];
            Array.Copy(a, 0, r, 0, 8);
            Array.Copy(b, 0, r, 8, 8);
            Array.Copy(c, 0, r, 16, 8);
            return r;
        }

        private static byte[] Hex(string hex, string what)
        {
            if (string.IsNullOrWhiteSpace(hex)) throw new ArgumentException("No " + what + " given", what);
            hex = hex.Trim();
            // An odd length throws here; non-hex characters throw a FormatException from
            // Convert.ToByte.
            if (hex.Length % 2 != 0) throw new ArgumentException(what + " is not hex", what);
            byte[] b = new byte[hex.Length / 2];
            for (int i = 0; i < b.Length; i++)
                b[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            return b;
        }

        private static string ToHex(byte[] b)
        {
            var sb = new StringBuilder(b.Length * 2);
            // Upper-case hex, two characters per byte.
            foreach (byte x in b) sb.Append(x.ToString("X2"));
            return sb.ToString();
        }
    }
}
