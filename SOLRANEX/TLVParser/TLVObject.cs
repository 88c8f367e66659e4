using System;
using System.Globalization;

namespace SOLRANEX.TLVParser
{
    /// <summary>
    /// One EMV BER-TLV data object: tag and value as upper-case hex. ToString gives the encoded
    /// object (tag, BER length, value) as hex.
    /// </summary>
    public class TLVObject
    {
        public string TagStr { get; private set; }

        public int TagInt
        {
            // Hex tag as a number: "9F34" gives 40756.
            get { return int.Parse(TagStr, NumberStyles.HexNumber, CultureInfo.InvariantCulture); }
        }

        /// <summary>
        /// Value as hex.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Length of the value in bytes.
        /// </summary>
        public int Length
        {
            // Two hex digits per byte: "0102" gives 2.
            get { return (Value ?? string.Empty).Length / 2; }
        }

        public byte[] ValueBytes
        {
            get { return TLVReader.HexToBytes(Value); }
        }

        public TLVObject(string tag, string value)
        {
            if (string.IsNullOrWhiteSpace(tag)) throw new ArgumentException("EMV tag is empty", "tag");
            TagStr = tag.Trim().ToUpperInvariant();
            Value = (value ?? string.Empty).Trim().ToUpperInvariant();
            // An odd-length value gets a leading zero: "ABC" becomes "0ABC". This keeps Length and
            // ValueBytes whole.
            if (Value.Length % 2 != 0) Value = "0" + Value;
        }

        /// <summary>
        /// Formatted to 2, 4 or 6 hex digits by size: 0x57 gives "57", 0x5F20 gives "5F20".
        /// </summary>
        public TLVObject(int tag, string value) : this(tag.ToString(tag > 0xFF ? (tag > 0xFFFF ? "X6" : "X4") : "X2"), value)
        {
        }

        /// <summary>
        /// BER length of the value as hex: one byte below 128, else 81 xx or 82 xxxx.
        /// </summary>
        public string LengthStr
        {
            get
            {
                int len = Length;
                // For example, 200 bytes gives "81C8" and 300 bytes gives "82012C".
                if (len < 0x80) return len.ToString("X2");
                if (len <= 0xFF) return "81" + len.ToString("X2");
                return "82" + len.ToString("X4");
            }
        }

        public override string ToString()
        {
            // Tag "5F34" with value "01" gives "5F340101".
            return TagStr + LengthStr + Value;
        }
    }
}
