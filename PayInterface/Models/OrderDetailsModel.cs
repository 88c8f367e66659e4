/*
 * Gathers what the pay page of one order or light-box payment needs. That covers the order and
 * merchant, the amounts with their display text, and the payment channels. It also holds nested
 * models for card, QR, pay-on-delivery and Yalla payments, and flags such as paid, expired or
 * inactive. It holds no logic, so its flags and nested models are independent and nothing here
 * keeps them consistent.
 */
using PayInterface.Enums;

namespace PayInterface.Models
{
    /// <summary>The pay page of an order (Home/Index) or of a light-box payment: the order, the merchant and the payment channels.</summary>
    public class OrderDetailsModel
    {
        public string OrderID { get; set; }
        public string OrderNo { get; set; }
        /// <summary>
        /// A bare int; no status enum is used here.
        /// </summary>
        public int OrderStatus { get; set; }
        public string MerchantID { get; set; }
        public string TerminalID { get; set; }
        public string MerchantName { get; set; }
        public string MerchantAddress { get; set; }
        public string MerchantLogo { get; set; }
        public string MerchantBankLogo { get; set; }
        public string MerchantBankLightBoxLogo { get; set; }
        public string MerchantReferenceNumber { get; set; }
        public string BillerRefNumber { get; set; }
        public string PayerName { get; set; }
        public string Email { get; set; }
        public string Description { get; set; }
        public string ExtraInfo { get; set; }
        public string CreationTime { get; set; }
        public string ExpiryDateTime { get; set; }

        /// <summary>
        /// Amount and FeeAmount are the numbers, and the Formated strings are display copies that
        /// don't follow them.
        /// </summary>
        public decimal Amount { get; set; }
        public int Currency { get; set; }
        public string CurrencyCode { get; set; }
        public string FormatedAmount { get; set; }
        public decimal? FeeAmount { get; set; }
        public string FormatedFeeAmount { get; set; }
        public string FormatedTotalAmountWithFees { get; set; }

        /// <summary>The order's payment channels as text (PaymentMethod's name).</summary>
        public string PaymentMethod { get; set; }
        public PaymentMethod DorreNo { get; set; }
        /// <summary>
        /// Nullable, unlike DorreNo, so it can hold no default at all.
        /// </summary>
        public PaymentMethod? DefaultPaymentMethod { get; set; }
        /// <summary>
        /// Per-channel flags kept beside DorreNo; the model does not derive one from the other.
        /// </summary>
        public bool IsmVisa { get; set; }
        public bool IsTahweel { get; set; }
        public bool IsBenefit { get; set; }
        public bool IsMoMoPay { get; set; }

        /// <summary>
        /// Nested models, one per channel; each is null until something sets it.
        /// </summary>
        public CardPaymentModel CardModel { get; set; }
        public QrPaymentModel QRModel { get; set; }
        public PayOnDeliveryModel PayOnDeliveryModel { get; set; }
        public YallaPayModel YallaPayModel { get; set; }

        /// <summary>
        /// Page states; nothing here stops more than one from being true at once.
        /// </summary>
        public bool IsPaid { get; set; }
        public bool IsExpired { get; set; }
        public bool InvalidPtsAmount { get; set; }
        public bool InvalidDomainRequest { get; set; }
        public bool IsMerchantOrTerminalInactive { get; set; }

        public bool TermsAndConditionsEnabled { get; set; }
        public string TermsAndConditions { get; set; }
        public string DownloadFilePath { get; set; }
        public string DownloadFileName { get; set; }
        public string DownloadFileDescription { get; set; }

        public string InvoiceNo { get; set; }
        public string InvoiceServicesStr { get; set; }
        /// <summary>
        /// Customer data as an object, unlike CardPaymentModel's JSON string.
        /// </summary>
        public AdditionalCustomerDataReq AdditionalCustomerDataReqObj { get; set; }

        /// <summary>
        /// These two colours are kept flat here and again inside LightBoxColorConfig.
        /// </summary>
        public string LightBoxTopBarColor { get; set; }
        public string LightBoxButtonPayColor { get; set; }
        public LightBoxColorConfig LightBoxColorConfig { get; set; }

        public bool IsAllowSamsungPay { get; set; }
        public string ThreeDSUrl { get; set; }
        public bool IsApplePay { get; set; }
        public string InternalMerchantIdentifier { get; set; }
        public string DomainName { get; set; }
        public string PartnerMerchantName { get; set; }
        public string EncryptTo { get; set; }
        public string CountryCode { get; set; }
    }
}
