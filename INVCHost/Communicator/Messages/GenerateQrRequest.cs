/*
 * Request to generate a QR payment code: an amount and order reference, optional values shown to
 * or asked of the payer, and Boolean switches choosing which prompts and QR kinds apply. Merchant,
 * terminal, hash, local time and client identifiers come from PayLinkBaseRequest.
 */
using System;
using System.Runtime.Serialization;

namespace INVCHost.Communicator.Messages
{
    [DataContract]
    public class GenerateQrRequest : PayLinkBaseRequest
    {
        /// <summary>
        /// Decimal keeps the amount exact, with no binary rounding.
        /// </summary>
        [DataMember]
        public decimal Amount { get; set; }

        [DataMember]
        public string OrderId { get; set; }

        [DataMember]
        public string ConsumerMobileNumber { get; set; }

        [DataMember]
        public string StoreLabel { get; set; }

        [DataMember]
        public string LoyaltyNumber { get; set; }

        [DataMember]
        public string CustomerLabel { get; set; }

        /// <summary>
        /// Plain int, so a value the sender leaves out arrives as zero.
        /// </summary>
        [DataMember]
        public int MaxNumberOfPayment { get; set; }

        [DataMember]
        public string PurposeOfTransaction { get; set; }

        [DataMember]
        public Boolean Tip { get; set; }

        /// <summary>
        /// Each Prompt flag defaults to false when it is not sent.
        /// </summary>
        [DataMember]
        public Boolean PromptConsumerMobileNumber { get; set; }

        [DataMember]
        public Boolean PromptStoreLabel { get; set; }

        [DataMember]
        public Boolean PromptLoyaltyNumber { get; set; }

        [DataMember]
        public Boolean PromptCustomerLabel { get; set; }

        [DataMember]
        public Boolean PromptPurposeOfTransaction { get; set; }

        [DataMember]
        public Boolean PromptBillNumber { get; set; }

        [DataMember]
        public Boolean TahweelQR { get; set; }

        [DataMember]
        public Boolean mVisaQR { get; set; }

        [DataMember]
        public Boolean IsFromQRLink { get; set; }
    }
}
