using System.Runtime.Serialization;

namespace Common.Message.CubeMessages.PayLink
{
    /// <summary>
    /// A card payment of the pay page or the portal's virtual POS (Cube action DorreNoCard); AmountTrxn in piasters,
    /// DateExpiration as YYMM. The same fields as the pay page's DorreNoCardRequest.
    /// </summary>
    [DataContract]
    public class DorreNoCardReq : PayLinkRequestBase
    {
        /// <summary>
        /// With no Name set, the property names are the wire names, so lower-case cvv2 and email
        /// must stay as they are.
        /// </summary>
        [DataMember]
        public string PAN { get; set; }

        /// <summary>
        /// Year first, then month, as four digits.
        /// </summary>
        [DataMember]
        public string DateExpiration { get; set; }

        [DataMember]
        public string cvv2 { get; set; }

        /// <summary>
        /// A long in piasters, e.g. 10050 for 100.50. FeeAmount travels separately.
        /// </summary>
        [DataMember]
        public long AmountTrxn { get; set; }

        [DataMember]
        public bool IsWebRequest { get; set; }

        [DataMember]
        public string CardHolderName { get; set; }

        /// <summary>
        /// A string here but an int in the PWMS GenerateQRReq.
        /// </summary>
        [DataMember]
        public string CurrencyCodeTrxn { get; set; }

        [DataMember]
        public string email { get; set; }

        [DataMember]
        public string MerchantReference { get; set; }

        [DataMember]
        public bool IsNotify { get; set; }

        [DataMember]
        public string MobileNo { get; set; }

        /// <summary>The payer's IP address (overrides the caller's).</summary>
        [DataMember]
        public string EComIp { get; set; }

        /// <summary>Where the 3-D Secure step returns to.</summary>
        [DataMember]
        public string ReturnURL { get; set; }

        [DataMember]
        public long FeeAmount { get; set; }

        /// <summary>The payment order (its id) that the payment pays; NotifyOrderPayment: the order is then confirmed paid.</summary>
        [DataMember]
        public string OrderId { get; set; }

        [DataMember]
        public bool NotifyOrderPayment { get; set; }

        /// <summary>The pay page's token of the payment that waited for the card holder's 3-D Secure authentication,
        /// and the authentication's result (PaRes) that the ACS returned.</summary>
        [DataMember]
        public string ThreeDSTxnId { get; set; }

        [DataMember]
        public string ThreeDSResponseData { get; set; }

        [DataMember]
        public bool Disable3DS { get; set; }

        [DataMember]
        public string DeviceFingerPrint { get; set; }

        [DataMember]
        public string InvoiceNo { get; set; }

        [DataMember]
        public bool IsICNotify { get; set; }

        /// <summary>A local invoice of the invoice cloud (InvoiceNo its number, BillerId its biller) that the payment pays.</summary>
        [DataMember]
        public bool IsLocalInvoice { get; set; }

        /// <summary>
        /// 0 when unset.
        /// </summary>
        [DataMember]
        public long BillerId { get; set; }

        /// <summary>Tokenization: the card is saved as the customer's (a new customer without TokenCustomerId) under its name,
        /// or the customer's saved card TokenCardId (with its cvv2) is paid.</summary>
        [DataMember]
        public bool IsSaveCard { get; set; }

        /// <summary>A payment of the payer's Apple Pay wallet (its payment token) through the bank's Apple Pay host.</summary>
        [DataMember]
        public string ApplePayPaymentToken { get; set; }

        [DataMember]
        public string TokenCustomerId { get; set; }

        [DataMember]
        public string TokenCustomerSession { get; set; }

        /// <summary>
        /// A long that is 0 when unset, so 0 is never a saved card's id.
        /// </summary>
        [DataMember]
        public long TokenCardId { get; set; }

        [DataMember]
        public string TokenCardAliasName { get; set; }

        /// <summary>A payment in the card's loyalty points (RENMETEC touch points), with the one-time code of its redemption.</summary>
        [DataMember]
        public bool IsDorreNoPoint { get; set; }

        [DataMember]
        public string OtpPoint { get; set; }

        [DataMember]
        public string OtpPointReferenceNumber { get; set; }

        [DataMember]
        public string OTPRequestId { get; set; }
    }
}
