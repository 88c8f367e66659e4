using Common.Constants;

namespace Portal.Models
{
    /// <summary>
    /// MDR kinds and terminal types the merchant screens compare an aggregator's MDR with (MerchantMDR.MDRType, TerminalTypeId).
    /// </summary>
    public static class MDRListEnum
    {
        /// <summary>MerchantMDR.MDRType: fixed is the Visa/MasterCard MDR, variable the domestic card MDR.</summary>
        public enum MDRType
        {
            Fixed = PaymentCardType.Visa_Master,
            Variable = PaymentCardType.Domestic
        }

        /// <summary>MerchantMDR.TerminalTypeId; the values of MerchantTerminalType.</summary>
        public enum TerminalTypeListEnum
        {
            Web = MerchantTerminalType.WebTerminal,
            POS = MerchantTerminalType.Pos,
            MPOS = MerchantTerminalType.Mpos,
            QR = MerchantTerminalType.QR,
            VPOSCardPresent = MerchantTerminalType.VPOSCardPresent,
            VPOSCardNotPresent = MerchantTerminalType.VPOSCardNotPresent
        }
    }
}
