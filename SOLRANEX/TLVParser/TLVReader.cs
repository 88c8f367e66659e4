/*
 * Turns hex text into bytes, walks them as BER-TLV and lists each primitive data object. Templates
 * are opened in place, so their children appear in reading order and the templates themselves are
 * not listed. Malformed input throws FormatException.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace SOLRANEX.TLVParser
{
    /// <summary>
    /// Reads EMV BER-TLV data (hex text) into a flat list of data objects; constructed objects
    /// (templates such as 70, 77, E1) are opened and their children listed.
    /// </summary>
    public static class TLVReader
    {
        public static List<TLVObject> Parse(string hex)
        {
            var list = new List<TLVObject>();
            // Blank input gives an empty list rather than an error.
            if (string.IsNullOrWhiteSpace(hex)) return list;
            byte[] data = HexToBytes(hex.Trim());
            Read(data, 0, data.Length, list);
            return list;
        }

        private static void Read(byte[] data, int pos, int end, List<TLVObject> list)
        {
            while (pos < end)
            {
                // padding between objects
                if (data[pos] == 0x00 || data[pos] == 0xFF)
                {
                    pos++;
                    continue;
                }

                int tagStart = pos;
                // Bit 0x20 of the first tag byte marks a constructed object.
                bool constructed = (data[pos] & 0x20) != 0;
                // When the low five bits are all set, more tag bytes follow; each has bit 0x80 set
                // except the last. Example: 9F 34 gives tag 9F34.
                if ((data[pos] & 0x1F) == 0x1F)
                {
                    pos++;
                    while (pos < end && (data[pos] & 0x80) != 0) pos++;
                }
                pos++;
                if (pos > end) throw new FormatException("EMV data ends inside a tag");
                string tag = BytesToHex(data, tagStart, pos - tagStart);

                if (pos >= end) throw new FormatException("EMV tag " + tag + " has no length");
                // Below 0x80, the byte is the length itself. Otherwise its low bits give the
                // number of length bytes, from one to three. Example: 81 90 gives 144.
                int len = data[pos++];
                if ((len & 0x80) != 0)
                {
                    int count = len & 0x7F;
                    if (count == 0 || count > 3 || pos + count > end) throw new FormatException("EMV tag " + tag + " has a bad length");
                    len = 0;
                    for (int i = 0; i < count; i++) len = (len << 8) | data[pos++];
                }
                if (pos + len > end) throw new FormatException("EMV tag " + tag + " is longer than the data");

                // The child range ends at pos + len, so children cannot be read past the end of
                // their template.
                if (constructed)
                    Read(data, pos, pos + len, list);
                else
                    list.Add(new TLVObject(tag, BytesToHex(data, pos, len)));
                pos += len;
            }
        }

        public static byte[] HexToBytes(string hex)
        {
            if (string.IsNullOrEmpty(hex)) return new byte[0];
            // An odd number of digits throws here. A non-hex pair throws from Convert.ToByte.
            if (hex.Length % 2 != 0) throw new FormatException("EMV data has an odd number of hex digits");
            byte[] b = new byte[hex.Length / 2];
            for (int i = 0; i < b.Length; i++)
                b[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            return b;
        }

        public static string BytesToHex(byte[] data, int offset, int length)
        {
            var sb = new StringBuilder(length * 2);
            for (int i = 0; i < length; i++) sb.Append(data[offset + i].ToString("X2"));
            return sb.ToString();
        }
    }
}
