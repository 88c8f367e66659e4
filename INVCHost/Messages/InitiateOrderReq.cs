/*
 * Request to create a payment order, and the identifiers returned for it. The request carries
 * terminal, merchant, payer and amount data, and dates as strings. It also chooses a payment
 * method, a notification method and a starting status through enums, and sets a group of boolean
 * flags for channels and entry paths. The reply returns the numeric OrderId, a string OrderRefId,
 * an order URL, an ISOQR string and the maximum number of payments.
 */
using Common.Constants;

namespace INVCHost.Messages
{
    public class InitiateOrderReq : ServiceBaseRequest
    {
        public long TerminalId { get; set; }
        public decimal MerchantId { get; set; }
        public string PayerName { get; set; }
        public string BillerRefNumber { get; set; }
        public decimal Amount { get; set; }
        public int Currency { get; set; }
        /// <summary>
        /// Insertion and expiry times are plain strings, so this type fixes no date format.
        /// </summary>
        public string InsertionDateTime { get; set; }
        public string ExpiryDateTime { get; set; }
        public InvoiceHostPaymentMethod PaymentMethod { get; set; }
        public NotificationMethod NotificationMethod { get; set; }
        public OrderPaymentStatus OrderPaymentStatus { get; set; }
        public string NotificationValue { get; set; }
        public string CallBackURL { get; set; }
        public bool IsCubeRequest { get; set; }
        public string MerchantName { get; set; }
        /// <summary>
        /// These have the same names and types as fields of FetchMerchantDetailsWithPaymentRes.
        /// </summary>
        public string TerminalPublicKey { get; set; }
        public bool IsPayLinkInterface { get; set; }
        /// <summary>
        /// InitiateOrderRes echoes this value, and PaymentOrderSearchModel carries it next to
        /// NumberOfPayment.
        /// </summary>
        public int MaxNumberOfPayment { get; set; }
        public bool IsTahweel { get; set; }
        public bool IsmVisa { get; set; }
        public bool IsCard { get; set; }
        public string PayerAddress { get; set; }
        public string PreferredDate { get; set; }
        public string Notes { get; set; }
        public string Description { get; set; }
        public string BankURL { get; set; }
        public string MerchantPayLinkUrl { get; set; }
        public bool IsFromQRLink { get; set; }
    }

    public class InitiateOrderRes : ServiceBaseResponse
    {
        public long OrderId { get; set; }
        public string OrderRefId { get; set; }
        public string OrderURL { get; set; }
        public string ISOQR { get; set; }
        public int MaxNumberOfPayment { get; set; }
    }



}
