namespace SOLRANEX.ISOEngine
{
    /// <summary>
    /// How an ISO 8583 field is written: fixed-length text/number, variable length with a 2 or 3 digit
    /// length prefix, dates and amounts, or raw bytes.
    /// </summary>
    public enum IsoType
    {
        NUMERIC,
        ALPHA,
        ALPHANUMERIC,
        /// <summary>
        /// LLVAR to LLLLVAR put a 2, 3 or 4 digit length before the value; the BIN kinds hold
        /// bytes.
        /// </summary>
        LLVAR,
        LLLVAR,
        LLLLVAR,
        DATE10,
        DATE4,
        DATE_EXP,
        TIME,
        AMOUNT,
        BINARY,
        LLBIN,
        LLLBIN,
        LLLLBIN,
        LLBCD,
        LLLBCD
    }
}
