namespace SOLRANEX.ISOEngine
{
    /// <summary>
    /// Definition of one field in a message layout: its type and, for fixed fields, its length
    /// (characters or digits; bytes for BINARY). For variable fields Length is the maximum.
    /// </summary>
    public class IsoFieldTemplate
    {
        public IsoType Type { get; private set; }

        /// <summary>
        /// This is the exact size for fixed types and an upper bound for the LL and LLL types;
        /// BINARY counts bytes, the others count characters or digits.
        /// </summary>
        public int Length { get; private set; }

        /// <summary>
        /// Length is stored as given, without any check against its type.
        /// </summary>
        public IsoFieldTemplate(IsoType type, int length)
        {
            Type = type;
            Length = length;
        }

        public static IsoFieldTemplate N(int length) { return new IsoFieldTemplate(IsoType.NUMERIC, length); }
        public static IsoFieldTemplate A(int length) { return new IsoFieldTemplate(IsoType.ALPHANUMERIC, length); }
        public static IsoFieldTemplate B(int length) { return new IsoFieldTemplate(IsoType.BINARY, length); }
        /// <summary>
        /// LL and LLL name the digits of the length prefix, so max has to fit in 99 or 999
        /// respectively.
        /// </summary>
        public static IsoFieldTemplate LL(int max) { return new IsoFieldTemplate(IsoType.LLVAR, max); }
        public static IsoFieldTemplate LLL(int max) { return new IsoFieldTemplate(IsoType.LLLVAR, max); }
        public static IsoFieldTemplate LLBin(int max) { return new IsoFieldTemplate(IsoType.LLBIN, max); }
        public static IsoFieldTemplate LLLBin(int max) { return new IsoFieldTemplate(IsoType.LLLBIN, max); }
        public static IsoFieldTemplate LLBcd(int max) { return new IsoFieldTemplate(IsoType.LLBCD, max); }
        public static IsoFieldTemplate LLLBcd(int max) { return new IsoFieldTemplate(IsoType.LLLBCD, max); }
    }
}
