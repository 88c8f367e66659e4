using Common.Constants;

namespace SOLRANEX.HostsCommunicatorEngine
{
    /// <summary>
    /// What an MPGS host needs besides the message: the merchant's MPGS account (URL, merchant name, API user and
    /// password, decrypted), the MPGS call to make and the order / transaction ids (TranactionNo) it is made for.
    /// </summary>
    public class MPGSConfigurations : AdditionalConfigurations
    {
        public string URL { get; set; }
        public string MerchantName { get; set; }
        public string MPGSUser { get; set; }
        public string MPGSPass { get; set; }

        /// <summary>
        /// TrxnType picks the MPGS call; OrderId, AuthCode and _3DSecureId carry the ids that call
        /// is made for.
        /// </summary>
        public MPGSConstants.TransactionType TrxnType { get; set; }
        public string OrderId { get; set; }
        public string AuthCode { get; set; }
        public string _3DSecureId { get; set; }

        public string POSEntryMode { get; set; }
        public bool IsWebRequest { get; set; }
        public bool MerchantIsAuthCapture { get; set; }
        public bool MerchantIsAuthCaptureOneShot { get; set; }
        /// <summary>
        /// Nullable, unlike the other flags, so an unset value stays distinct from false.
        /// </summary>
        public bool? IsSubMerchant { get; set; }
        public bool Is3ds2 { get; set; }

        public decimal TerminalId { get; set; }
        public decimal MerchantId { get; set; }
    }
}
