/*
 * Has no DataContract attributes, unlike the Cube messages, and derives from ExternalRequestBase.
 * Its members fall into merchant and terminal identity with the SecureHash and web flag, card and
 * amount data, and the ReturnURL and ResponseURL addresses.
 */
using Common.Message.IntegrationMessages;

namespace Common.Message.CubeMessages
{
    /// <summary>
    /// A web card payment sent to the CYDAREL host with the merchant's CYDAREL account (3-D Secure by the host).
    /// </summary>
    public class ExecuteCYDARELCardTransactionReq : ExternalRequestBase
    {
        public string MerchantId { get; set; }
        public string TerminalId { get; set; }
        public string CardAcceptorIDcode { get; set; }
        public string CardAcceptorTerminalID { get; set; }
        public string DateTimeLocalTrxn { get; set; }
        public string SecureHash { get; set; }
        public bool IsWebRequest { get; set; }

        public string PAN { get; set; }
        public string cvv2 { get; set; }
        public string DateExpiration { get; set; }
        public string CardHolderName { get; set; }
        public string email { get; set; }
        /// <summary>
        /// The amount is a string here, while Check3DSReq carries AmountTrxn as a decimal, so
        /// moving it between them needs a conversion.
        /// </summary>
        public string AmountTrxn { get; set; }
        public string CurrencyCodeTrxn { get; set; }
        public string SystemTraceNr { get; set; }
        public string MerchantReference { get; set; }
        public string FingerPrintReference { get; set; }
        public string ReturnURL { get; set; }
        public string ResponseURL { get; set; }
    }
}
