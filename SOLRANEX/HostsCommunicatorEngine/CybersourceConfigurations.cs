using Common.Constants;

namespace SOLRANEX.HostsCommunicatorEngine
{
    /// <summary>
    /// What a CyberSource host needs besides the message: the merchant's CyberSource account (merchant id, key id and
    /// shared secret key, decrypted) and the kind of CyberSource transaction to run.
    /// </summary>
    public class CybersourceConfigurations : AdditionalConfigurations
    {
        public string CyberMerchantId { get; set; }

        public string CyberSourceKeyId { get; set; }

        /// <summary>
        /// Holds the decrypted shared secret in plain text for the call, so it must not be written
        /// to logs or messages.
        /// </summary>
        public string CyberSourceSecretKey { get; set; }

        public bool IsWebRequest { get; set; }

        public CyberSourceConstants.TrasnactionType TxnTypeId { get; set; }
    }
}
