/*
 * Is a DataContract, so only DataMember properties are serialized, and every property here is one.
 * Almost every value is a string, so amounts, dates and codes arrive as text and this class
 * neither parses nor checks them. The exceptions are the bools, the ints GatewayId, HostID and
 * RefundSource, ForeignAmount as a long and MomoPayOrderTotalDeliveryAmount as a decimal. Also
 * excepted are the nullable OrgTranDate, OriginalTransactionId, RefundUserCreatorId and
 * isOfflinePinValid, and the nested AdditionalCustomerData, MomoPaySubMerchantsData and
 * SettlementData objects. Non-nullable value members are serialized even at 0 or false, since
 * EmitDefaultValue keeps its default, while nullable and reference members read null when unset.
 * Members are listed in case-insensitive alphabetical order, except ApplePayPaymentToken and
 * TokenCardAliasName, which follow TokenCustomerId.
 */
using Framework.Definitions.Cube;
using System;
using System.Runtime.Serialization;

namespace Common.Message.CubeMessages
{
    /// <summary>
    /// A financial transaction of a POS terminal or of the web (ISO 8583 data elements, 3-D Secure and EMV data) that the Cube routes to a host.
    /// </summary>
    [DataContract]
    public class ExecuteTransactionReq : CubeRequestBase
    {
        [DataMember]
        public string AcquirerTerminalId { get; set; }

        [DataMember]
        public string AcquiringInstID { get; set; }

        [DataMember]
        public string ActionCode { get; set; }

        /// <summary>
        /// A nested DataContract object, null when not set; its AdditionalFees is a decimal?,
        /// unlike the string amounts of this class.
        /// </summary>
        [DataMember]
        public AdditionalCustomerData AdditionalCustomerData { get; set; }

        [DataMember]
        public string AdditionalTextualData { get; set; }

        [DataMember]
        public string AggregatorId { get; set; }

        /// <summary>
        /// The transaction amount as text. ExecuteCYDARELCardTransactionReq also holds it as a
        /// string, while Check3DSReq carries AmountTrxn as a decimal, so moving a value between
        /// them needs a conversion.
        /// </summary>
        [DataMember]
        public string AmountTrxn { get; set; }

        [DataMember]
        public string ApplicationID { get; set; }

        [DataMember]
        public string ApplicationLabel { get; set; }

        [DataMember]
        public string ApplicationName { get; set; }

        /// <summary>
        /// ApprovalCode and AuthCode are two separate strings; nothing here copies one into the
        /// other.
        /// </summary>
        [DataMember]
        public string ApprovalCode { get; set; }

        [DataMember]
        public string AuthCode { get; set; }

        [DataMember]
        public string B60 { get; set; }

        [DataMember]
        public string B62 { get; set; }

        [DataMember]
        public string B63 { get; set; }

        /// <summary>
        /// BankId is a string here, while the bank messages carry BankId as a long, so a value
        /// taken from them must be converted to text.
        /// </summary>
        [DataMember]
        public string BankId { get; set; }

        /// <summary>
        /// BatchID and BatchNumber are independent strings; the class keeps no rule between them.
        /// </summary>
        [DataMember]
        public string BatchID { get; set; }

        [DataMember]
        public string BatchNumber { get; set; }

        [DataMember]
        public string BenefitPaymentId { get; set; }

        [DataMember]
        public string CampaignId { get; set; }

        [DataMember]
        public string CardAcceptorBusinessCode { get; set; }

        [DataMember]
        public string CardAcceptorNameLocation { get; set; }

        [DataMember]
        public string CardHolderName { get; set; }

        [DataMember]
        public string CardSequenceNr { get; set; }

        [DataMember]
        public string CashBackAmount { get; set; }

        /// <summary>
        /// The eight CreditCard and DebitCard members cover each pairing of card kind with Credit
        /// or Debit, each with an Amount and a No member, all as strings.
        /// </summary>
        [DataMember]
        public string CreditCardCreditAmount { get; set; }

        [DataMember]
        public string CreditCardCreditNo { get; set; }

        [DataMember]
        public string CreditCardDebitAmount { get; set; }

        [DataMember]
        public string CreditCardDebitNo { get; set; }

        [DataMember]
        public string CurrencyCodeTrxn { get; set; }

        [DataMember]
        public string CustomRegister { get; set; }

        /// <summary>
        /// A DataMember without a Name takes the property name as its serialized name. This
        /// lowercase spelling, like email, versions, isOfflinePinValid and the vpc_ members, is
        /// therefore part of the wire contract, and renaming the property changes what senders must
        /// supply.
        /// </summary>
        [DataMember]
        public string cvv2 { get; set; }

        [DataMember]
        public string DataRecord { get; set; }

        [DataMember]
        public string DateCapture { get; set; }

        [DataMember]
        public string DateEffective { get; set; }

        [DataMember]
        public string DateExpiration { get; set; }

        [DataMember]
        public string DateReconciliation { get; set; }

        [DataMember]
        public string DebitCardCreditAmount { get; set; }

        [DataMember]
        public string DebitCardCreditNo { get; set; }

        [DataMember]
        public string DebitCardDebitAmount { get; set; }

        [DataMember]
        public string DebitCardDebitNo { get; set; }

        [DataMember]
        public string DestinationAccount { get; set; }

        [DataMember]
        public string DeviceFingerPrint { get; set; }

        /// <summary>
        /// A plain bool, so a sender that omits it gets false.
        /// </summary>
        [DataMember]
        public bool Disable3DS { get; set; }

        [DataMember]
        public string EComIp { get; set; }

        [DataMember]
        public string email { get; set; }

        [DataMember]
        public string ExtendedPAN { get; set; }

        [DataMember]
        public string ExtraInformation { get; set; }

        [DataMember]
        public string FeeAmount { get; set; }

        [DataMember]
        public string Filename { get; set; }

        [DataMember]
        public string FingerPrintReference { get; set; }

        /// <summary>
        /// ForeignAmount is a long, unlike the string amounts, and reads 0 when unset; its currency
        /// comes as text in ForeignCurrencyCode.
        /// </summary>
        [DataMember]
        public long ForeignAmount { get; set; }

        [DataMember]
        public string ForeignCurrencyCode { get; set; }

        [DataMember]
        public string FunctionCode { get; set; }

        /// <summary>
        /// GatewayId and HostID are non-nullable ints, so 0 stands for unset; Check3DSReq carries a
        /// GatewayId of the same type.
        /// </summary>
        [DataMember]
        public int GatewayId { get; set; }

        [DataMember]
        public int HostID { get; set; }

        [DataMember]
        public string ICCardSystemRelatedData { get; set; }

        [DataMember]
        public string InvoiceNo { get; set; }

        [DataMember]
        public bool IsICNotify { get; set; }

        [DataMember]
        public bool IsMerchant3DSecure { get; set; }

        /// <summary>
        /// A bool? with three states: null when the sender gives no value, otherwise true or false.
        /// </summary>
        [DataMember]
        public bool? isOfflinePinValid { get; set; }

        [DataMember]
        public bool IsSaveCard { get; set; }

        [DataMember]
        public bool IsWebRequest { get; set; }

        [DataMember]
        public string KeySerialNumber { get; set; }

        [DataMember]
        public string MACField { get; set; }

        [DataMember]
        public string MerchantName { get; set; }

        [DataMember]
        public string MerchantReference { get; set; }

        [DataMember]
        public string MerchantType { get; set; }

        [DataMember]
        public string MessageTypeID { get; set; }

        [DataMember]
        public string MobileNo { get; set; }

        /// <summary>
        /// A non-nullable decimal, so it reads 0 when unset.
        /// </summary>
        [DataMember]
        public decimal MomoPayOrderTotalDeliveryAmount { get; set; }

        /// <summary>
        /// Named with its full namespace, as this file has no using for PayInterface.Models.
        /// </summary>
        [DataMember]
        public PayInterface.Models.MomoPaySubMerchantsData MomoPaySubMerchantsData { get; set; }

        [DataMember]
        public string MotoFlag { get; set; }

        [DataMember]
        public string MPGSOrderId { get; set; }

        [DataMember]
        public string MsgNr { get; set; }

        [DataMember]
        public string MsgReasonCode { get; set; }

        [DataMember]
        public string NewPinBlock { get; set; }

        [DataMember]
        public string NPSAcquirerCode { get; set; }

        [DataMember]
        public string OrderId { get; set; }

        /// <summary>
        /// OrgTranDate is the only DateTime here and is nullable; every other date, such as
        /// DateCapture or DateExpiration, is a string.
        /// </summary>
        [DataMember]
        public DateTime? OrgTranDate { get; set; }

        /// <summary>
        /// Of the Original members, only OriginalTransactionId is typed (long?, null when unset);
        /// the others are strings.
        /// </summary>
        [DataMember]
        public string OriginalDataElements { get; set; }

        [DataMember]
        public string OriginalMti { get; set; }

        [DataMember]
        public string OriginalStan { get; set; }

        [DataMember]
        public long? OriginalTransactionId { get; set; }

        [DataMember]
        public string OtpPoint { get; set; }

        [DataMember]
        public string OtpPointReferenceNumber { get; set; }

        [DataMember]
        public string OTPRequestId { get; set; }

        [DataMember]
        public string PAN { get; set; }

        [DataMember]
        public string PaRes { get; set; }

        [DataMember]
        public string PersonalPaymentInformation { get; set; }

        /// <summary>
        /// PinBlock, PINData, PINKey and NewPinBlock are four independent strings; this class keeps
        /// no rule between them.
        /// </summary>
        [DataMember]
        public string PinBlock { get; set; }

        [DataMember]
        public string PINData { get; set; }

        [DataMember]
        public string PINKey { get; set; }

        [DataMember]
        public string POSCondCode { get; set; }

        [DataMember]
        public string POSEntryMode { get; set; }

        [DataMember]
        public string ProcessingCode { get; set; }

        [DataMember]
        public string ProductName { get; set; }

        [DataMember]
        public string ProductType { get; set; }

        [DataMember]
        public string RecipientPan { get; set; }

        [DataMember]
        public string ReconciliationIndicator { get; set; }

        [DataMember]
        public string RefundReason { get; set; }

        /// <summary>
        /// RefundSource is a non-nullable int that reads 0 when unset, while RefundUserCreatorId is
        /// an int? that reads null.
        /// </summary>
        [DataMember]
        public int RefundSource { get; set; }

        [DataMember]
        public int? RefundUserCreatorId { get; set; }

        [DataMember]
        public string Reserved { get; set; }

        /// <summary>
        /// ResponseUrl and ReturnUrl end in Url, while the CYDAREL messages use ResponseURL and
        /// ReturnURL, so mapping code must name each side explicitly.
        /// </summary>
        [DataMember]
        public string ResponseUrl { get; set; }

        [DataMember]
        public string RetrievalRefNr { get; set; }

        [DataMember]
        public string ReturnUrl { get; set; }

        [DataMember]
        public string ReversalNo { get; set; }

        [DataMember]
        public string SecurityRelatedControlInfo { get; set; }

        /// <summary>
        /// A nested object, null when not set.
        /// </summary>
        [DataMember]
        public SettlementData SettlementData { get; set; }

        [DataMember]
        public string Setup3DSToken { get; set; }

        [DataMember]
        public bool SignatureRequired { get; set; }

        [DataMember]
        public string SKU { get; set; }

        [DataMember]
        public string SystemTraceNr { get; set; }

        [DataMember]
        public string TargetTransactionId { get; set; }

        [DataMember]
        public string TermCapa { get; set; }

        [DataMember]
        public string TerminalInputCapability { get; set; }

        [DataMember]
        public string ThreeDSId { get; set; }

        [DataMember]
        public string TipAmount { get; set; }

        [DataMember]
        public string TokenCustomerId { get; set; }

        /// <summary>The payment token of the payer's Apple Pay wallet (the Apple Pay host's gateway decrypts it).</summary>
        [DataMember]
        public string ApplePayPaymentToken { get; set; }

        /// <summary>The name the customer gives the card it saves (IsSaveCard).</summary>
        [DataMember]
        public string TokenCardAliasName { get; set; }

        [DataMember]
        public string Track2Data { get; set; }

        [DataMember]
        public string TransactionNo { get; set; }

        [DataMember]
        public string TransactionSubCode { get; set; }

        [DataMember]
        public string UniqueReferenceNumber { get; set; }

        [DataMember]
        public string VendorInstitution { get; set; }

        [DataMember]
        public string versions { get; set; }

        /// <summary>
        /// The vpc_ members hold 3-D Secure result values as separate strings; ThreeDSId, PaRes,
        /// Setup3DSToken and Disable3DS sit outside this prefix.
        /// </summary>
        [DataMember]
        public string vpc_3DScavv { get; set; }

        [DataMember]
        public string vpc_3DSECI { get; set; }

        [DataMember]
        public string vpc_3DSenrolled { get; set; }

        [DataMember]
        public string vpc_3DSstatus { get; set; }

        [DataMember]
        public string vpc_3DSucafAuthenticationData { get; set; }

        [DataMember]
        public string vpc_3DSXID { get; set; }

        [DataMember]
        public string vpc_cavvAlgorithm { get; set; }

        [DataMember]
        public string vpc_directoryServerTransactionId { get; set; }

        [DataMember]
        public string vpc_indicator { get; set; }

        [DataMember]
        public string vpc_OrderId { get; set; }

        [DataMember]
        public string vpc_specificationVersion { get; set; }

        [DataMember]
        public string vpc_ucafCollectionIndicator { get; set; }

        [DataMember]
        public string vpc_VerToken { get; set; }

        [DataMember]
        public string vpc_Wallet3DS { get; set; }
    }
}
