using System.Configuration;

namespace Common.Constants
{
    /// <summary>
    /// Fixed entries of the terminal configuration XML: where terminals download their
    /// configuration and software (appSettings keys of the same names) and the ids of the
    /// parameters added to every profile (EMV tags of terminal and merchant identifier).
    /// </summary>
    public static class TerminalConfStaticParams
    {
        /// <summary>
        /// These are read once, when the class is first used. A missing key gives null, and later
        /// changes to the config are not picked up.
        /// </summary>
        public static readonly string HOST_URI = ConfigurationManager.AppSettings["HOST_URI"];
        public static readonly string TMSSW = ConfigurationManager.AppSettings["TMSSW"];
        public static readonly string TMSCONF = ConfigurationManager.AppSettings["TMSCONF"];

        /// <summary>
        /// EMV tag ids are written as hex text.
        /// </summary>
        public const string EMVCardAcceptorTerminalID = "9F1C";
        public const string EMVCardAcceptorMerchantID = "9F16";
        public const string TerminalID = "TerminalID";
    }
}
