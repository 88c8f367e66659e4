/*
 * Defines the request and response message shapes for card point balance and OTP, 3-D Secure
 * transaction fetch, merchant details, order creation and inquiry, local invoices, anonymous
 * secure hash, wallet sessions, currencies and order codes. Most classes carry [DataContract] and
 * mark their properties with [DataMember], so DataContractSerializer and Json.NET, which honours
 * these attributes, read and write only the marked properties. Most requests derive from
 * PayLinkRequestBase and most responses from PayLinkResponseBase, so those messages also carry
 * whatever the bases declare. The types hold no logic or shared state. Nested types such as
 * ThreeDSTrxn, BankConfiguration and CubeCurrency are reached only through properties of the outer
 * messages.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Runtime.Serialization;

using System.Xml.Serialization;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

using Common.Constants;
using PayInterface.Messages.Cube.Base;

namespace PayInterface.Messages.Cube
{
    /// <summary>
    /// Splits the payable total into a point part and a card part, for both amount and tips, as
    /// separate decimals. Each ...Formatted string is its own member with no link to its raw value,
    /// so setting one never updates the other.
    /// </summary>
    [DataContract]
    public class CheckCardBalanceForPointRes : PayLinkResponseBase
    {

        #region Response

        [DataMember]
        public string TotalTouchPoints { get; set; }
        [DataMember]
        public string TotalTouchPointsFormatted { get; set; }
        [DataMember]
        public string EquivalentAmount { get; set; }
        [DataMember]
        public string EquivalentAmountFormatted { get; set; }
        /// <summary>
        /// EmitDefaultValue is left at its default of true, so a false bool or a zero HostID is
        /// still written out and can't be told apart from an unset value.
        /// </summary>
        [DataMember]
        public bool IsAllowDorreNoPoint { get; set; }
        [DataMember]
        public bool CanPayTotalAmountByPoint { get; set; }
        [DataMember]
        public int HostID { get; set; }
        [DataMember]
        public decimal TotalAmountFromPoint { get; set; }
        [DataMember]
        public decimal TotalAmountFromCard { get; set; }
        [DataMember]
        public decimal TotalTipsFormPoint { get; set; }
        [DataMember]
        public decimal TotalTipsFromCard { get; set; }
        [DataMember]
        public decimal TotalAmountWithTips { get; set; }
        [DataMember]
        public string TotalAmountWithTipsFormatted { get; set; }


        #endregion
    }
    /// <summary>
    /// Card data and both amounts travel as strings, so this type neither parses nor checks their
    /// format; whatever text the caller sets is sent as is.
    /// </summary>
    [DataContract]
    public class GenerateOTPForPointReq : PayLinkRequestBase
    {
        [DataMember]
        public string PAN { get; set; }

        [DataMember]
        public string DateExpiration { get; set; }

        [DataMember]
        public string CardHolderName { get; set; }
        [DataMember]
        public string AmountTrxn { get; set; }

        [DataMember]
        public string TipAmount { get; set; }

    }

    /// <summary>
    /// Adds a single URL to the base response members.
    /// </summary>
    [DataContract]
    public class InitiateSamsungPayRes : PayLinkResponseBase
    {
        #region Response
        [DataMember]
        public string ThreeDSUrl { get; set; }
        #endregion
    }
    /// <summary>
    /// The transaction record is a nested object, so it serializes as a sub-object, and the card
    /// fields sit flat beside it.
    /// </summary>
    [DataContract]
    public class Fetch3DTransactionResponse : PayLinkResponseBase
    {
        #region Response
        [DataMember]
        public ThreeDSTrxn ThreeDSTrxn { get; set; }
        [DataMember]
        public string IsoCurrency { get; set; }
        [DataMember]
        public string CardNumber { get; set; }
        [DataMember]
        public string CardHolderName { get; set; }
        [DataMember]
        public string CVV { get; set; }
        [DataMember]
        public string ExpDate { get; set; }
        /// <summary>
        /// The wire member name is taken from the property name, leading underscore included,
        /// because no Name is set on the DataMember.
        /// </summary>
        [DataMember]
        public string _3dHostCardinalJSUrl { get; set; }
        #endregion
    }
    /// <summary>
    /// Not marked [DataContract], so both serializers treat it as a plain type and write every
    /// public read/write property it has.
    /// </summary>
    public class ThreeDSTrxn
    {
        [DataMember]
        public long TxnId { get; set; }
        [DataMember]
        public Guid TxnGuid { get; set; }
        [DataMember]
        public string ThreeDSVerType { get; set; }
        [DataMember]
        public string ThreeDSVerToken { get; set; }
        [DataMember]
        public string ThreeDSXID { get; set; }
        [DataMember]
        public string ThreeDSECI { get; set; }
        [DataMember]
        public string ThreeDSEnrolled { get; set; }
        [DataMember]
        public string ThreeDSStatus { get; set; }
        /// <summary>
        /// Nullable, so a missing status stays null rather than becoming 0, which a non-nullable
        /// int would give.
        /// </summary>
        [DataMember]
        public int? TxnStatus { get; set; }

        /// <summary>
        /// A missing date stays null instead of defaulting to DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime? CreateDate { get; set; }

        [DataMember]
        public DateTime? UpdateDate { get; set; }

        [DataMember]
        public string PaymentServerURL { get; set; }

        [DataMember]
        public string AccessCode { get; set; }

        [DataMember]
        public string CardType { get; set; }

        [DataMember]
        public string Command { get; set; }

        [DataMember]
        public string Gateway { get; set; }

        [DataMember]
        public string MerchTxnRef { get; set; }

        [DataMember]
        public string MerchantAccount { get; set; }

        [DataMember]
        public string OrderInfo { get; set; }

        [DataMember]
        public string ReturnURL { get; set; }

        [DataMember]
        public string Version { get; set; }

        [DataMember]
        public string SecureHash { get; set; }

        [DataMember]
        public string SecureHashType { get; set; }

        [DataMember]
        public string MerchantName { get; set; }

        [DataMember]
        public string GatewayType { get; set; }

        [DataMember]
        public string ThreeDSId { get; set; }

        [DataMember]
        public string CardToken { get; set; }

        [DataMember]
        public string ResponseURL { get; set; }

        [DataMember]
        public string Currency { get; set; }

        /// <summary>
        /// A whole-number type, so a value with a fractional part can't be held here; a null means
        /// no amount was given.
        /// </summary>
        [DataMember]
        public long? Amount { get; set; }

        [DataMember]
        public string Lang { get; set; }

        /// <summary>
        /// Non-nullable, so input that omits it deserializes as false.
        /// </summary>
        [DataMember]
        public bool Is3ds2 { get; set; }
    }

    /// <summary>
    /// Like ThreeDSTrxn, this has no [DataContract], so every public read/write property is
    /// serialized.
    /// </summary>
    public class CardTokens
    {
        [DataMember]
        public string Token { get; set; }
        [DataMember]
        public string CardNumber { get; set; }
        [DataMember]
        public string CardHolderName { get; set; }
        [DataMember]
        public string CVV { get; set; }
        [DataMember]
        public string ExpDate { get; set; }
        [DataMember]
        public string Track2Data { get; set; }
        [DataMember]
        public string ICCardSystemRelatedData { get; set; }
        [DataMember]
        public string PinBlock { get; set; }


    }
    /// <summary>
    /// Does not derive from PayLinkRequestBase, so it carries only these four members.
    /// </summary>
    [DataContract]
    public class FetchMerchantDetailsRequest
    {
        /// <summary>
        /// With EmitDefaultValue = false, a member equal to its type default is left out of the
        /// output. For example, MerchantId 0, TerminalId 0, SecureHash null and IsQRLink false give
        /// an empty object. IsRequired = false lets input omit any member, which then keeps its
        /// default.
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public decimal MerchantId { get; set; }

        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public long TerminalId { get; set; }

        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public string SecureHash { get; set; }

        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public bool IsQRLink { get; set; }

    }

    /// <summary>
    /// Has no response base class, so it reports outcome through its own Message, Success and
    /// Status members.
    /// </summary>
    [DataContract]
    public class FetchMerchantDetailsResponse
    {
        [DataMember]
        public string MerchantName { get; set; }

        [DataMember]
        public string MerchantCategoryCode { get; set; }

        [DataMember]
        public string MerchantCity { get; set; }

        [DataMember]
        public string CountryCode { get; set; }

        [DataMember]
        public string TerminalPublicKey { get; set; }

        [DataMember]
        public bool IsTahweel { get; set; }

        [DataMember]
        public bool IsCard { get; set; }

        [DataMember]
        public string MerchantBankLogo { get; set; }

        [DataMember]
        public bool IsmVisa { get; set; }

        [DataMember]
        public int? TerminalTypeId { get; set; }

        [DataMember]
        public long? DefaultWebTerminalId { get; set; }

        [DataMember]
        public string Message { get; set; }

        [DataMember]
        public bool Success { get; set; }

        [DataMember]
        public int Status { get; set; }
        [DataMember]
        public bool Enforce3DSecure { get; set; }

        /// <summary>
        /// A nested object of a type declared elsewhere; it is null unless the producer sets it.
        /// </summary>
        [DataMember]
        public BankConfiguration BankConfiguration { get; set; }

        /// <summary>
        /// These flags are independent bools. Nothing in this type makes them mutually exclusive,
        /// so several can be true at once.
        /// </summary>
        [DataMember]
        public bool IsMeeza { get; set; }

        [DataMember]
        public bool IsDRAVOLIN { get; set; }

        [DataMember]
        public bool IsMiGS { get; set; }

        [DataMember]
        public bool IsMPGS { get; set; }

        [DataMember]
        public bool IsCyberSource { get; set; }

        [DataMember]
        public bool IsEPG { get; set; }

        [DataMember]
        public string TermsAndConditions { get; set; }

        [DataMember]
        public bool TermsAndConditionsEnabled { get; set; }

        [DataMember]
        public string MerchantSecureKey { get; set; }

        [DataMember]
        public string CyberSourceFingerPrintUrl { get; set; }

        [DataMember]
        public bool IsLBAnonymousSecureHashVersionTwo { get; set; }

        [DataMember]
        public bool IsAllowSamsungPay { get; set; }
        [DataMember]
        public bool IsAllowDorreNoPoint { get; set; }

        [DataMember]
        public string Address { get; set; }
        /// <summary>
        /// An int here, while other messages in this namespace carry currency as a string or as
        /// both a string and an int.
        /// </summary>
        [DataMember]
        public int DefaultCurrency { get; set; }
        [DataMember]
        public bool IsApplePay { get; set; }




        [DataMember]
        public string ApplePayInternalMerchantIdentifier { get; set; }


        [DataMember]
        public bool IsTokenized { get; set; }

        [DataMember]
        public string AggregatorId { get; set; }


    }



    /// <summary>
    /// Amount is a decimal and keeps fractional values. The date and time fields are plain strings,
    /// so no format is enforced when deserializing.
    /// </summary>
    [DataContract]
    public class InitiateOrderRequest : PayLinkRequestBase
    {
        [DataMember]
        public decimal Amount { get; set; }

        /// <summary>
        /// UTC Time.
        /// MM/dd/yyyy HH:mm:ss
        /// </summary>
        [DataMember]
        public string InsertionDateTime { get; set; }

        [DataMember]
        public string PayerName { get; set; }

        /// <summary>
        /// Typed as the NotificationMethod enum, while OrderDetailsInqResponse has a member of the
        /// same name typed as a plain int.
        /// </summary>
        [DataMember]
        public NotificationMethod NotificationMethod { get; set; }

        /// <summary>
        /// “NotificationValue” node is conditional & mandatory only if NotificationMethod=1 or 2 or 3& mandatory in this case and needs to be passed the to be used to send Email Notification by 2C2P
        /// </summary>
        [DataMember]
        public string NotificationValue { get; set; }

        /// <summary>
        /// A string, so no date format is checked by this type.
        /// </summary>
        [DataMember]
        public string PreferredDate { get; set; }

        [DataMember]
        public OrderPaymentStatus OrderPaymentStatus { get; set; }

        [DataMember]
        public string PayerAddress { get; set; }

        [DataMember]
        public string BillerRefNumber { get; set; }

        [DataMember]
        public int Currency { get; set; }

        [DataMember]
        public string CallbackUrl { get; set; }

        /// <summary>
        /// to define the QR redirect URL
        /// </summary>
        [DataMember]
        public bool IsFromQRLink { get; set; }

    }

    /// <summary>
    /// OrderId is an int here, while OrderDetailsInqResponse exposes its identifier as a long Id.
    /// </summary>
    [DataContract]
    public class InitiateOrderResponse : PayLinkResponseBase
    {
        [DataMember]
        public int OrderId { get; set; }

        [DataMember]
        public string OrderURL { get; set; }

        [DataMember]
        public string OrderRefId { get; set; }
        [DataMember]
        public string ISOQR { get; set; }
    }

    /// <summary>
    /// Both identifiers are longs and default to 0 when absent from the input.
    /// </summary>
    [DataContract]
    public class GetLocalInvoiceReq : PayLinkRequestBase
    {
        [DataMember]
        public long InvoiceId { get; set; }
        [DataMember]
        public long BillerId { get; set; }
    }
    /// <summary>
    /// Carries currency twice, as the Currency string and the CurrencyCode int. Nothing here keeps
    /// the two in step.
    /// </summary>
    [DataContract]
    public class GetLocalInvoiceRes : PayLinkResponseBase
    {
        [DataMember]
        public string AccountName { get; set; }
        [DataMember]
        public string AccountEmail { get; set; }
        [DataMember]
        public string AccountMobileNumber { get; set; }
        [DataMember]
        public string AccountReference { get; set; }
        [DataMember]
        public string InvoiceNo { get; set; }
        [DataMember]
        public decimal Amount { get; set; }
        [DataMember]
        public string Currency { get; set; }
        [DataMember]
        public int CurrencyCode { get; set; }
        /// <summary>
        /// Nullable, so an invoice without a due or issue date keeps null.
        /// </summary>
        [DataMember]
        public DateTime? DueDate { get; set; }
        [DataMember]
        public DateTime? IssueDate { get; set; }

        [DataMember]
        public bool AllowPartialPayment { get; set; }
        [DataMember]
        public string Address { get; set; }


        [DataMember]
        public string MerchantName { get; set; }
        /// <summary>
        /// MerchantId and TerminalId are strings here, unlike the decimal and long used in
        /// FetchMerchantDetailsRequest.
        /// </summary>
        [DataMember]
        public string MerchantId { get; set; }
        [DataMember]
        public string TerminalId { get; set; }
        [DataMember]
        public bool IsPaid { get; set; }

        [DataMember]
        public string MerchantLogo { get; set; }


    }

    /// <summary>
    /// Amount is a nullable int, so it holds only whole numbers, and null means it was not sent.
    /// </summary>
    [DataContract]
    public class LBAnonymousSecureHashRequest : PayLinkRequestBase
    {
        [DataMember]
        public string SecureHashAnonymous { get; set; }
        [DataMember]
        public string TransactionDateAnonymous { get; set; }
        [DataMember]
        public int? Amount { get; set; }
        [DataMember]
        public string MerchantReference { get; set; }
    }

    /// <summary>
    /// Declares no members of its own; everything it carries comes from PayLinkResponseBase.
    /// </summary>
    [DataContract]
    public class LBAnonymousSecureHashResponse : PayLinkResponseBase
    {

    }

    /// <summary>
    /// No serialization attributes, so either serializer writes all its public read/write
    /// properties under their property names.
    /// </summary>
    public class MerchantLightboxConfig
    {
        public string HeaderColor { get; set; }
        public string BodyBackgroundColor { get; set; }
        public string Textcolor { get; set; }
        public string LinkTextColor { get; set; }

        public string ScrollbarColor { get; set; }
        public string ScrollbarBackgroundColor { get; set; }

        public string PaymentInfoBackgroundColor { get; set; }
        public string PaymentInfoLineColor { get; set; }

        public string HeaderOrFooterLineColor { get; set; }

        public string CloseButtonColor { get; set; }
        public string CloseButtonBackgroundColor { get; set; }
        public string ButtonPayColor { get; set; }

        /// <summary>
        /// Both show settings are strings, not bools, so any text set on them is passed through
        /// unchanged.
        /// </summary>
        public string ShowMerchantLogo { get; set; }
        public string ShowParentMerchantLogo { get; set; }
    }
    /// <summary>
    /// Several numeric codes (PaymentMethod, NotificationMethod, OrderStatus) are plain ints here.
    /// A missing value reads as 0, the same as an explicit 0.
    /// </summary>
    [DataContract]
    public class OrderDetailsInqResponse : PayLinkResponseBase
    {
        [DataMember]
        public long Id { get; set; }

        [DataMember]
        public string TerminalId { get; set; }

        [DataMember]
        public string MerchantId { get; set; }

        [DataMember]
        public string MerchantName { get; set; }

        [DataMember]
        public string MerchantAddress { get; set; }

        [DataMember]
        public int MaxNumberOfPayment { get; set; }

        [DataMember]
        public string PayerName { get; set; }

        [DataMember]
        public string PreferredDate { get; set; }

        [DataMember]
        public string PayerAddress { get; set; }

        [DataMember]
        public string BillerRefNumber { get; set; }

        [DataMember]
        public decimal Amount { get; set; }

        [DataMember]
        public int Currency { get; set; }

        [DataMember]
        public int PaymentMethod { get; set; }

        [DataMember]
        public int NotificationMethod { get; set; }

        [DataMember]
        public string NotificationValue { get; set; }

        [DataMember]
        public bool IsPaid { get; set; }

        [DataMember]
        public string CallBackURL { get; set; }

        [DataMember]
        public string TerminalPublicKey { get; set; }

        [DataMember]
        public int OrderStatus { get; set; }

        [DataMember]
        public bool Is3DS { get; set; }

        [DataMember]
        public bool IsmVisa { get; set; }

        [DataMember]
        public bool IsTahweel { get; set; }

        [DataMember]
        public bool IsPayOnDelivery { get; set; }

        [DataMember]
        public string TermsAndConditions { get; set; }

        [DataMember]
        public bool TermsAndConditionsEnabled { get; set; }

        [DataMember]
        public string DownloadFilePath { get; set; }

        [DataMember]
        public string DownloadFileName { get; set; }

        [DataMember]
        public string DownloadFileDescription { get; set; }

        [DataMember]
        public string MerchantLogo { get; set; }

        /// <summary>
        /// ExpiryDateTime and CreationTime are strings, so any comparison with the current time
        /// needs parsing by the caller.
        /// </summary>
        [DataMember]
        public string ExpiryDateTime { get; set; }

        [DataMember]
        public string CreationTime { get; set; }

        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public bool ForceSendEmailToConsumer { get; set; }

        [DataMember]
        public bool IsPresentment { get; set; }

        [DataMember]
        public bool YallaPay { get; set; }

        [DataMember]
        public string YallaCode { get; set; }

        /// <summary>
        /// Stays null when not set, not an empty list, so readers must check for null before
        /// enumerating.
        /// </summary>
        [DataMember]
        public List<string> InstallmentBinList { get; set; }

        [DataMember]
        public bool IsBenefit { get; set; }






    }

    /// <summary>
    /// Carries only the token beyond the base request members.
    /// </summary>
    [DataContract]
    public class Fetch3DTransactionRequest : PayLinkRequestBase
    {
        #region Request
        [DataMember]
        public string TransactionToken { get; set; }

        #endregion
    }

    /// <summary>
    /// Declares no members; the request consists only of what PayLinkRequestBase provides.
    /// </summary>
    [DataContract]
    public class ApplePayStartSessionReq : PayLinkRequestBase
    {
    }
    [DataContract]
    public class CurrencyRequest : PayLinkRequestBase
    {
    }
    /// <summary>
    /// DataSerialized is an opaque string to this type; its content is not parsed here.
    /// </summary>
    [DataContract]
    public class OrderYallaCodeRequest : PayLinkRequestBase
    {
        [DataMember]
        public int OrderId { get; set; }

        [DataMember]
        public string NotificationValue { get; set; }
        [DataMember]
        public string PayerName { get; set; }
        [DataMember]
        public string POID { get; set; }
        [DataMember]
        public string DataSerialized { get; set; }
        [DataMember]
        public string CustomerEmail { get; set; }
        [DataMember]
        public string CustomerMobile { get; set; }
    }
    /// <summary>
    /// Property names are lower camel case, and with no Name set they appear on the wire exactly as
    /// written. Renaming a property changes the serialized member name.
    /// </summary>
    [DataContract]
    public class ApplePayStartSessionRes : PayLinkResponseBase
    {
        /// <summary>
        /// Both time values are longs, with no unit or conversion applied in this type.
        /// </summary>
        [DataMember]
        public long epochTimestamp { get; set; }
        [DataMember]
        public long expiresAt { get; set; }
        [DataMember]
        public string merchantSessionIdentifier { get; set; }
        [DataMember]
        public string nonce { get; set; }
        [DataMember]
        public string merchantIdentifier { get; set; }
        [DataMember]
        public string domainName { get; set; }
        [DataMember]
        public string displayName { get; set; }
        [DataMember]
        public string signature { get; set; }
        [DataMember]
        public string operationalAnalyticsIdentifier { get; set; }
        /// <summary>
        /// An int that defaults to 0 when not set.
        /// </summary>
        [DataMember]
        public int retries { get; set; }

    }
    /// <summary>
    /// The list is null unless set; an empty list and a missing list serialize differently.
    /// </summary>
    [DataContract]
    public class CurrencyRespons : PayLinkResponseBase
    {
        #region Response
        [DataMember]
        public List<CubeCurrency> CurrencyList { get; set; }

        #endregion
    }
    /// <summary>
    /// No serialization attributes, so when it appears in CurrencyList every public property is
    /// written under its own name, the Describtion spelling included.
    /// </summary>
    public class CubeCurrency
    {
        /// <summary>
        /// A short, so Id values must fit in -32768 to 32767.
        /// </summary>
        public short Id { get; set; }
        public string Describtion { get; set; }
        /// <summary>
        /// An int count of decimal places, which a reader can use to format amounts in this
        /// currency.
        /// </summary>
        public int DecimalPlace { get; set; }
        public string DescriptionAr { get; set; }
    }
    /// <summary>
    /// Adds one string to the base response members.
    /// </summary>
    [DataContract]
    public class OrderYallaCodeRespons : PayLinkResponseBase
    {
        [DataMember]
        public string YallaCode { get; set; }
    }
}
