/*
 * Carries a CYDAREL payment request as loose properties with no attributes or logic. Almost every
 * value is a string, so amounts, fees, dates and references stay as text here; only
 * SystemReference, MaxNumberOfPayment and the bool flags are typed, and any parsing happens in the
 * code that reads them.
 */
using Framework.Definitions.Cube;

namespace Common.Message.IntegrationMessages.CYDAREL
{
    /// <summary>
    /// A QR / card payment for the CYDAREL host as the Cube receives it (merchant-presented QR, Tahweel/mVisa QR,
    /// card QR with 3-D Secure data, refunds); the CYDAREL adapter turns it into an ExecuteCYDARELTransactionReq.
    /// </summary>
    public class CYDARELReq : CubeRequestBase
    {
        public string MerchantId { get; set; }
        public string TerminalId { get; set; }
        /// <summary>
        /// Two amount fields, Amount and AmountTrxn, are kept side by side as separate strings.
        /// </summary>
        public string Amount { get; set; }
        public string AmountTrxn { get; set; }
        public string Currency { get; set; }
        public string Tip { get; set; }
        /// <summary>
        /// The fee can be given as a fixed value and as a percentage, each held as its own string.
        /// </summary>
        public string ConvenienceFeeFixed { get; set; }
        public string ConvenienceFeePercentage { get; set; }
        public string BillNumber { get; set; }
        public string ConsumerMobileNumber { get; set; }
        public string MobileNumber { get; set; }
        public string CustomerLabel { get; set; }
        public string LoyaltyNumber { get; set; }
        public string MerchantReference { get; set; }
        public string PurposeOfTransaction { get; set; }
        /// <summary>
        /// There are three separate QR payload fields: mVisa, Tahweel and ISO.
        /// </summary>
        public string mVisaQR { get; set; }
        public string TahweelQR { get; set; }
        public string ISOQR { get; set; }
        public string Validity { get; set; }
        public string TxnId { get; set; }
        /// <summary>
        /// This is a non-nullable long, so an unset value reads as 0 rather than null.
        /// </summary>
        public long SystemReference { get; set; }
        public string RefNumber { get; set; }
        public string RefundReason { get; set; }
        public string TransactionId { get; set; }
        /// <summary>
        /// This is nullable, so null means no maximum number of payments was given.
        /// </summary>
        public int? MaxNumberOfPayment { get; set; }

        public string PAN { get; set; }
        /// <summary>
        /// Two expiry fields, DateExpiration and ExpiryDate, exist side by side.
        /// </summary>
        public string DateExpiration { get; set; }
        public string ExpiryDate { get; set; }
        public string CVV2 { get; set; }
        public string NetworkReference { get; set; }
        public string CardHolderName { get; set; }
        /// <summary>
        /// Value-type flags such as HasToken, IsMobileSDK and the export flags read as false when
        /// they are not set.
        /// </summary>
        public bool HasToken { get; set; }
        public string ThreeDSTxnGuid { get; set; }
        public string ThreeDSResponseData { get; set; }
        public string ThreeDSTxnId { get; set; }

        public string ClientId { get; set; }
        public string UserName { get; set; }
        public string UserPassword { get; set; }
        public bool IsMobileSDK { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public bool IsForExport { get; set; }
        public bool IsForPDFExport { get; set; }
    }
}
