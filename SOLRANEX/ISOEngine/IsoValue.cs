using System;
using System.Globalization;
using System.Text;

namespace SOLRANEX.ISOEngine
{
    /// <summary>
    /// One field of an ISO 8583 message: its type, its length (for fixed fields) and its value
    /// (a string, a number, a date or a byte array).
    /// </summary>
    public class IsoValue
    {
        public IsoType Type { get; private set; }

        public object Value { get; set; }

        /// <summary>
        /// Length of a fixed field (characters, digits or bytes); for variable fields the length of the value.
        /// </summary>
        public int Length
        {
            get
            {
                // A fixed field always reports the declared length, whatever the value holds; a
                // variable field reports its value's length.
                if (IsFixed(Type)) return length;
                if (Value == null) return 0;
                // Bytes count as bytes, not as the hex ToText gives: 3 bytes give 3, not 6.
                if (Value is byte[]) return ((byte[])Value).Length;
                return ToText().Length;
            }
        }

        private readonly int length;

        /// <summary>
        /// length is read only for fixed types; for variable types Length ignores it and measures
        /// the value.
        /// </summary>
        public IsoValue(IsoType type, object value, int length = 0)
        {
            Type = type;
            Value = value;
            this.length = length;
        }

        /// <summary>
        /// Every LL, LLL and LLLL kind is variable; DATE and AMOUNT kinds are fixed.
        /// </summary>
        public static bool IsFixed(IsoType type)
        {
            switch (type)
            {
                case IsoType.NUMERIC:
                case IsoType.ALPHA:
                case IsoType.ALPHANUMERIC:
                case IsoType.DATE10:
                case IsoType.DATE4:
                case IsoType.DATE_EXP:
                case IsoType.TIME:
                case IsoType.AMOUNT:
                case IsoType.BINARY:
                    return true;
                default:
                    return false;
            }
        }

        public static bool IsBinary(IsoType type)
        {
            // LLBCD and LLLBCD are not counted here.
            return type == IsoType.BINARY || type == IsoType.LLBIN || type == IsoType.LLLBIN || type == IsoType.LLLLBIN;
        }

        /// <summary>
        /// The value as text: dates and amounts in their ISO form, bytes as upper-case hex.
        /// </summary>
        public string ToText()
        {
            if (Value == null) return string.Empty;
            if (Value is byte[]) return BytesToHex((byte[])Value);
            if (Value is DateTime)
            {
                DateTime d = (DateTime)Value;
                // The format follows the field type; a DateTime under any other type gets the
                // 12-digit yyMMddHHmmss form.
                switch (Type)
                {
                    case IsoType.DATE10: return d.ToString("MMddHHmmss", CultureInfo.InvariantCulture);
                    case IsoType.DATE4: return d.ToString("MMdd", CultureInfo.InvariantCulture);
                    case IsoType.DATE_EXP: return d.ToString("yyMM", CultureInfo.InvariantCulture);
                    case IsoType.TIME: return d.ToString("HHmmss", CultureInfo.InvariantCulture);
                    default: return d.ToString("yyMMddHHmmss", CultureInfo.InvariantCulture);
                }
            }
            // Only a decimal is scaled to minor units: 12.34 gives "1234". decimal.Round rounds
            // half to even, so 1234.5 gives "1234" and 1235.5 gives "1236". No padding to the
            // fixed length is done here.
            if (Value is decimal && Type == IsoType.AMOUNT)
                return decimal.Round((decimal)Value * 100m).ToString("0", CultureInfo.InvariantCulture);
            // Invariant culture, so 1.5 is written "1.5" and never "1,5".
            return Convert.ToString(Value, CultureInfo.InvariantCulture);
        }

        public override string ToString()
        {
            return ToText();
        }

        #region BCD / hex helpers

        /// <summary>
        /// Packs a PAN or track 2 (digits, '=' as nibble D) two digits to a byte into buf, left-aligned:
        /// an odd count and the unused rest of buf are filled with F nibbles.
        /// </summary>
        public static void ToBcd(string value, byte[] buf)
        {
            // A null value or buffer leaves buf as it was.
            if (value == null || buf == null) return;
            PackLeft(value, buf);
        }

        /// <summary>
        /// As ToBcd, for track 2 read from a magnetic stripe: the start and end sentinels (';', '?')
        /// and spaces are dropped first.
        /// </summary>
        public static void ToBcdCustom(string value, byte[] buf)
        {
            if (value == null || buf == null) return;
            // Spaces go first, so " ;123?" still loses its sentinels; a leading '%' is also
            // trimmed.
            PackLeft(value.Replace(" ", string.Empty).TrimStart(';', '%').TrimEnd('?'), buf);
        }

        private static void PackLeft(string value, byte[] buf)
        {
            int nibbles = buf.Length * 2;
            // Longer values are cut to buf.Length * 2 digits without notice. Into 3 bytes, "12345"
            // becomes "12345F", packed as 12 34 5F.
            string digits = value.Length >= nibbles ? value.Substring(0, nibbles) : value.PadRight(nibbles, 'F');
            for (int i = 0; i < buf.Length; i++)
                buf[i] = (byte)((Nibble(digits[2 * i]) << 4) | Nibble(digits[2 * i + 1]));
        }

        /// <summary>
        /// Packs a number right-aligned into buf (an odd count gets a leading 0 nibble).
        /// </summary>
        internal static void PackRight(string value, byte[] buf)
        {
            int nibbles = buf.Length * 2;
            // Keeps the rightmost digits. "123" into 2 bytes becomes "0123", packed as 01 23.
            string digits = value.Length >= nibbles ? value.Substring(value.Length - nibbles) : value.PadLeft(nibbles, '0');
            for (int i = 0; i < buf.Length; i++)
                buf[i] = (byte)((Nibble(digits[2 * i]) << 4) | Nibble(digits[2 * i + 1]));
        }

        /// <summary>
        /// Hex text to packed bytes (an odd count gets a leading 0).
        /// </summary>
        public static byte[] HexToBcd(string hex)
        {
            if (hex == null) return null;
            // Rounds up: 3 hex characters take 2 bytes; an empty string gives an empty array.
            byte[] buf = new byte[(hex.Length + 1) / 2];
            PackRight(hex, buf);
            return buf;
        }

        /// <summary>
        /// Unpacks length nibbles from buf starting at offset (a value of odd length is right-aligned
        /// unless leftAligned).
        /// </summary>
        public static string BcdToString(byte[] buf, int offset, int length, bool leftAligned = false)
        {
            // length counts nibbles. An odd length reads one extra nibble and drops it: the first
            // when right-aligned, the last when leftAligned. buf must hold offset + (length + 1) /
            // 2 bytes or indexing throws.
            int bytes = (length + 1) / 2;
            var sb = new StringBuilder(bytes * 2);
            for (int i = 0; i < bytes; i++)
            {
                sb.Append(HexDigit(buf[offset + i] >> 4));
                sb.Append(HexDigit(buf[offset + i] & 0x0F));
            }
            string s = sb.ToString();
            if (s.Length > length)
                s = leftAligned ? s.Substring(0, length) : s.Substring(s.Length - length);
            return s;
        }

        public static string BytesToHex(byte[] bytes)
        {
            if (bytes == null) return null;
            var sb = new StringBuilder(bytes.Length * 2);
            foreach (byte b in bytes) sb.Append(b.ToString("X2"));
            return sb.ToString();
        }

        public static byte[] HexToBytes(string hex)
        {
            if (hex == null) return null;
            // An odd count is taken as having a leading 0: "ABC" gives 0A BC.
            if (hex.Length % 2 != 0) hex = "0" + hex;
            byte[] buf = new byte[hex.Length / 2];
            for (int i = 0; i < buf.Length; i++)
                buf[i] = (byte)((Nibble(hex[2 * i]) << 4) | Nibble(hex[2 * i + 1]));
            return buf;
        }

        internal static int Nibble(char c)
        {
            if (c >= '0' && c <= '9') return c - '0';
            if (c >= 'A' && c <= 'F') return c - 'A' + 10;
            if (c >= 'a' && c <= 'f') return c - 'a' + 10;
            // '=' packs as D so a track 2 separator survives; the 'F' padding packs as 15. Any
            // other character, 'G' to 'Z' included, throws.
            if (c == '=') return 0x0D;
            throw new FormatException("'" + c + "' can't be packed as BCD");
        }

        private static char HexDigit(int n)
        {
            // n must be 0 to 15; letters come out upper case.
            return (char)(n < 10 ? '0' + n : 'A' + n - 10);
        }

        #endregion
    }
}
