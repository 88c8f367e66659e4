using System;
using System.Text;

namespace SOLRANEX.Utilities
{
    /// <summary>
    /// Conversions between bytes, hexadecimal text and the characters hex bytes stand for (ISO 8583 fields).
    /// </summary>
    public static class HexConverter
    {
        /// <summary>Bytes to upper-case hexadecimal text; null gives null.</summary>
        public static string ByteArrayToString(byte[] bytes)
        {
            if (bytes == null)
                return null;
            var hex = new StringBuilder(bytes.Length * 2);
            foreach (byte b in bytes)
                hex.Append(b.ToString("X2"));
            return hex.ToString();
        }

        /// <summary>Hexadecimal text (an odd length is padded with a leading 0) to bytes; null gives null.</summary>
        public static byte[] StringToByteArray(string hex)
        {
            if (hex == null)
                return null;
            // Only surrounding whitespace is dropped. Inner spaces or non-hex characters make
            // Convert.ToByte throw FormatException.
            hex = hex.Trim();
            // Example: "ABC" becomes "0ABC", which gives the bytes 0x0A and 0xBC.
            if (hex.Length % 2 != 0)
                hex = "0" + hex;
            var bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            return bytes;
        }

        /// <summary>Hexadecimal text to the string of the characters its bytes stand for (one char per byte).</summary>
        public static string HexToAsciiString(string hex)
        {
            byte[] bytes = StringToByteArray(hex);
            if (bytes == null)
                return null;
            var text = new StringBuilder(bytes.Length);
            foreach (byte b in bytes)
                text.Append((char)b);
            return text.ToString();
        }

        /// <summary>Same as HexToAsciiString: the bytes of the hex text as a string.</summary>
        public static string HexToByteString(string hex)
        {
            return HexToAsciiString(hex);
        }

        /// <summary>The characters of a string (one byte each) as upper-case hexadecimal text.</summary>
        public static string AsciiToHexString(string text)
        {
            if (text == null)
                return null;
            var hex = new StringBuilder(text.Length * 2);
            foreach (char c in text)
                hex.Append(((byte)c).ToString("X2"));
            return hex.ToString();
        }
    }
}
