using Common.Constants;

namespace SOLRANEX.ISOEngine
{
    /// <summary>
    /// Names the MessageFormat each ISO 8583 version is laid out by; being const, these can serve
    /// as switch case labels.
    /// </summary>
    public static class ISOEngineConstants
    {
        /// <summary>
        /// Message layout of ISO 8583:1993 in ASCII (MTI 1xxx, function code in field 24), as the
        /// SYRINEX host speaks it.
        /// </summary>
        public const MessageFormat ISO8583v1993Index = MessageFormat.SYRINEX;

        /// <summary>
        /// Message layout of ISO 8583:1987 in ASCII.
        /// </summary>
        public const MessageFormat ISO8583v1987Index = MessageFormat.Ascii;
    }
}
