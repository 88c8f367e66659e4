/*
 * The PayLink counterpart of the PWMS GenerateQRReq. Here Amount is a decimal in the currency unit
 * rather than piasters, and no currency code is sent. The consumer, store, loyalty, customer and
 * purpose labels carry the same names as in that request.
 */
using System.Runtime.Serialization;

namespace Common.Message.CubeMessages.PayLink
{
    /// <summary>
    /// Dynamic QR (EMV merchant presented) asked for a merchant and terminal; Amount in the currency unit.
    /// </summary>
    [DataContract]
    public class GenerateQRReq : PayLinkRequestBase
    {
        [DataMember]
        public decimal Amount { get; set; }

        [DataMember]
        public string OrderId { get; set; }

        [DataMember]
        public string BillNumber { get; set; }

        [DataMember]
        public string MerchantReference { get; set; }

        /// <summary>
        /// Two independent bools that pick a QR kind. Each stays false when absent, and nothing
        /// here stops both being set.
        /// </summary>
        [DataMember]
        public bool TahweelQR { get; set; }

        [DataMember]
        public bool mVisaQR { get; set; }

        /// <summary>
        /// An int, so it is 0 when absent. Validity is free text whose format this contract does
        /// not fix.
        /// </summary>
        [DataMember]
        public int MaxNumberOfPayment { get; set; }

        [DataMember]
        public string Validity { get; set; }

        [DataMember]
        public string ConsumerMobileNumber { get; set; }

        [DataMember]
        public string StoreLabel { get; set; }

        [DataMember]
        public string LoyaltyNumber { get; set; }

        [DataMember]
        public string CustomerLabel { get; set; }

        [DataMember]
        public string PurposeOfTransaction { get; set; }
    }
}
