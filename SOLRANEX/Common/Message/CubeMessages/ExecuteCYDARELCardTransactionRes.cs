/*
 * Has no DataContract attributes and derives from ExternalResponseBase. Its members form three
 * groups. The first is the outcome, with MW-prefixed codes and messages beside ActionCode and
 * Message. The second is the references that identify the transaction. The third is the 3-D Secure
 * members, whose flags, URLs, JWT and CyberSource values describe the authentication step when one
 * is needed.
 */
using Common.Constants;
using Common.Message.IntegrationMessages;

namespace Common.Message.CubeMessages
{
    /// <summary>
    /// The CYDAREL host's answer to a web card payment: the outcome, or the 3-D Secure step (Cardinal / CyberSource data) to run.
    /// </summary>
    public class ExecuteCYDARELCardTransactionRes : ExternalResponseBase
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public string ActionCode { get; set; }
        public string MWActionCode { get; set; }
        public string MWMessage { get; set; }

        /// <summary>
        /// SystemReference is a long and reads 0 when unset, while every other reference here is a
        /// string.
        /// </summary>
        public long SystemReference { get; set; }
        public string TransactionNo { get; set; }
        public string NetworkReference { get; set; }
        public string ReceiptNumber { get; set; }
        public string RefNumber { get; set; }
        public string OrderNumber { get; set; }
        public string DisplayData { get; set; }

        public string GatewayType { get; set; }
        public string ThreeDSUrl { get; set; }
        public string ThreeDSTxnId { get; set; }
        public string PaReq { get; set; }
        public string ResponseURL { get; set; }
        public string ReturnURL { get; set; }
        /// <summary>
        /// These five flags are independent bools; nothing in the class keeps more than one from
        /// being true at once.
        /// </summary>
        public bool ChallengeRequired { get; set; }
        public bool PreChallengeRequired { get; set; }
        public bool CardinalChallengeComplete { get; set; }
        public bool CardinalChallengeRequiredWithoutCardinalSDK { get; set; }
        public bool CardinalNotChallengeRequired { get; set; }
        public string CardinalCruiseJWT { get; set; }
        public string _3dHostCardinalJSUrl { get; set; }
        public string authenticationTransactionId { get; set; }
        public string CyberSourceFingerPrintOrgId { get; set; }
        public string CyberSourceFingerPrintReference { get; set; }
        public string CyberSourceMerchantId { get; set; }
        public string CyberSourceOrgUnitId { get; set; }
        public string FingerPrintServerUrl { get; set; }
    }
}
