/*
 * Has no DataContract attributes and derives from ExternalCYDARELResponseBase. Its members give
 * the outcome with codes and RoutingResult, the transaction identifiers and references, the QR
 * data and the receiver's details.
 */
using Common.Constants;
using Common.Message.IntegrationMessages;

namespace Common.Message.CubeMessages
{
    /// <summary>
    /// The CYDAREL host's answer to an ExecuteCYDARELTransactionReq.
    /// </summary>
    public class ExecuteCYDARELTransactionRes : ExternalCYDARELResponseBase
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public string ResCode { get; set; }
        public string ActionCode { get; set; }
        public string AuthCode { get; set; }
        public RoutingResult RoutingResult { get; set; }

        public string TxnId { get; set; }
        public string TxnDate { get; set; }
        /// <summary>
        /// SystemReference is a long, as in the request, while SystemTxnId and ExternalTxnId are
        /// strings.
        /// </summary>
        public long SystemReference { get; set; }
        public string SystemTxnId { get; set; }
        public string ExternalTxnId { get; set; }
        public string NetworkReference { get; set; }
        public string ReceiptNumber { get; set; }
        public string RefNumber { get; set; }
        public string MerchantReference { get; set; }
        public string Validity { get; set; }
        public bool IsEnableRefund { get; set; }
        public string ThreeDSTrxn { get; set; }

        public string MName { get; set; }
        /// <summary>
        /// IsmVisaQR and IsTahweelQR are bools, while ISOQR carries the QR text.
        /// </summary>
        public bool IsmVisaQR { get; set; }
        public bool IsTahweelQR { get; set; }
        public string ISOQR { get; set; }

        public string ReceiverName { get; set; }
        public string ReceiverAccountNumber { get; set; }
        public string ReceiverScheme { get; set; }
        /// <summary>
        /// ReceiverCountryId is an int?, so all four receiver members read null when unset.
        /// </summary>
        public int? ReceiverCountryId { get; set; }
    }
}
