/*
 * Describes one card payment request and its side data. That covers card fields and amounts, 3-D
 * Secure step values, Benefit values, token and saved-card details, invoice and biller linkage,
 * MoMo Pay data, an Apple Pay token and product fields. ServiceData lists services, each with
 * FieldData values, and DorreNoCardAdditionalCustomerData groups extra customer values; both
 * serialize as members nested in the request. ServiceData and FieldData leave default values out
 * of the output, while the request's own members write theirs.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using PayInterface.Messages.Cube.Base;
namespace PayInterface.Messages.Cube
{
    [DataContract]
    public class DorreNoCardRequest : PayLinkRequestBase
    {
        [DataMember]
        public string PAN { get; set; }

        [DataMember]
        public string DateExpiration { get; set; }

        /// <summary>
        /// DataMember takes its name from the property, so cvv2, like email below, is matched
        /// case-sensitively on the wire; renaming either property changes the contract.
        /// </summary>
        [DataMember]
        public string cvv2 { get; set; }

        /// <summary>
        /// AmountTrxn and FeeAmount are long, unlike the base request's text Amount; each
        /// ServiceData also carries an AmountTrxn of its own.
        /// </summary>
        [DataMember]
        public long AmountTrxn { get; set; }

        [DataMember]
        public long FeeAmount { get; set; }

        [DataMember]
        public bool IsWebRequest { get; set; }

        [DataMember]
        public string CardHolderName { get; set; }

        /// <summary>
        /// Text here, whereas Compose3DsTransactionRequest uses an int CurrencyCodeTrxn.
        /// </summary>
        [DataMember]
        public string CurrencyCodeTrxn { get; set; }

        [DataMember]
        public string email { get; set; }

        [DataMember]
        public string OrderId { get; set; }


        /// <summary>
        /// NotifyOrderPayment, IsNotify and IsICNotify are three separate flags; each deserializes
        /// as false when the caller omits it.
        /// </summary>
        [DataMember]
        public bool NotifyOrderPayment { get; set; }

        [DataMember]
        public string MerchantReference { get; set; }

        [DataMember]
        public bool IsNotify { get; set; }

        [DataMember]
        public string MobileNo { get; set; }

        [DataMember]
        public string MotoFlag { get; set; }
        /// <summary>
        /// used to override customer ip
        /// </summary>
        [DataMember]
        public string EComIp { get; set; }

        /// <summary>
        /// An int that reads as 0 when omitted, so a sent 0 cannot be told apart from an absent
        /// value.
        /// </summary>
        [DataMember]
        public int BenefitHostId { get; set; }

        [DataMember]
        public string ExtraInfo { get; set; }

        /// <summary>
        /// used with benefit FN transaction id
        /// </summary>
        [DataMember]
        public string BenefitPaymentId { get; set; }

        /// <summary>
        /// used to determine benefit transaction status as per it's response code
        /// </summary>
        [DataMember]
        public string BenefitResponseCode { get; set; }

        [DataMember]
        public string ReturnURL { get; set; }

        /// <summary>
        /// ThreeDSTxnId, Disable3DS, ThreeDSResponseData, Setup3DSToken and the fingerprint and
        /// Cardinal URL fields below carry 3-D Secure step data; Disable3DS reads false unless the
        /// caller sets it.
        /// </summary>
        [DataMember]
        public string ThreeDSTxnId { get; set; }

        [DataMember]
        public bool Disable3DS { get; set; }

        [DataMember]
        public string ThreeDSResponseData { get; set; }

        [DataMember]
        public string Setup3DSToken { get; set; }

        [DataMember]
        public string CyberSourceFingerPrintReference { get; set; }

        /// <summary>
        /// The leading underscore is part of the serialized name, since a C# identifier cannot
        /// begin with a digit; DorreNoCardResponse uses the same member name.
        /// </summary>
        [DataMember]
        public string _3dHostCardinalJSUrl { get; set; }

        /// <summary>
        /// Nested contract; null when the caller sends none, and written as nil in that case.
        /// </summary>
        [DataMember]
        public DorreNoCardAdditionalCustomerData AdditionalCustomerData { get; set; }

        /// <summary>
        /// cyber source fingerprint
        /// </summary>
        [DataMember]
        public string DeviceFingerPrint { get; set; }

        [DataMember]
        public string InvoiceNo { get; set; }

        /// <summary>
        /// used with invoice no
        /// </summary>
        [DataMember]
        public long BillerId { get; set; }

        [DataMember]
        public bool IsICNotify { get; set; }
        [DataMember]
        public bool IsLocalInvoice { get; set; }

        [DataMember]
        public bool IsDorreNoPoint { get; set; }

        /// <summary>
        /// second 3ds otp generation reference
        /// </summary>
        [DataMember]
        public string OtpPointReferenceNumber { get; set; }

        /// <summary>
        /// second 3ds OTP
        /// </summary>
        [DataMember]
        public string OtpPoint { get; set; }
        [DataMember]
        public string OTPRequestId { get; set; }
        /// <summary>
        /// payment method id
        /// </summary>
        [DataMember]
        public int PaymentMethodId { get; set; }
        /// <summary>
        /// multiple services
        /// </summary>
        [DataMember]
        public List<ServiceData> Services { get; set; }
        [DataMember]
        public string ApplePayPaymentToken { get; set; }

        /// <summary>
        /// The same MomoPaySubMerchantsData model that CheckPaymentMethodRequest carries;
        /// RequestToPayRequest sends this data as the string MomoPaySubMerchantsDataStr instead.
        /// </summary>
        [DataMember]
        public PayInterface.Models.MomoPaySubMerchantsData MomoPaySubMerchantsData { get; set; }
        [DataMember]
        public bool IsSaveCard { get; set; }
        [DataMember]
        public string TxnSource { get; set; }

        /// <summary>
        /// TokenCustomerId also comes back in DorreNoCardResponse, next to TokenCard; TokenCardId
        /// below is long and reads 0 when omitted.
        /// </summary>
        [DataMember]
        public string TokenCustomerId { get; set; }

        [DataMember]
        public string TokenCustomerSession { get; set; }

        [DataMember]
        public long TokenCardId { get; set; }
        [DataMember]
        public string TokenCardAliasName { get; set; }

        [DataMember]
        public string ProductName { get; set; }

        [DataMember]
        public string ProductType { get; set; }

        [DataMember]
        public string SKU { get; set; }

        [DataMember]
        public string CustomRegister { get; set; }

        /// <summary>
        /// Decimal, like the commission total in CheckPaymentMethodRequest, unlike the long
        /// AmountTrxn.
        /// </summary>
        [DataMember]
        public decimal MomoPayCommissionAmount { get; set; }

        [DataMember]
        public string AggregatorId { get; set; }
    }

    /// <summary>
    /// One entry of Services. EmitDefaultValue=false drops null strings, a zero Amount or
    /// AmountTrxn and a null Fields list from the output, and IsRequired=false lets any of them be
    /// absent on read.
    /// </summary>
    [DataContract]
    public class ServiceData
    {

        /// <summary>
        /// id of service
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public string Id { get; set; }

        /// <summary>
        /// SPID of service
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public string SPId { get; set; }

        /// <summary>
        /// Service Name
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public string Name { get; set; }

        /// <summary>
        /// Amount of service with fees
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public decimal Amount { get; set; }

        /// <summary>
        /// Amount of service without fees
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public long AmountTrxn { get; set; }

        /// <summary>
        /// List of mandatory service values
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public List<FieldData> Fields { get; set; }
    }

    /// <summary>
    /// One entry of ServiceData.Fields; each member is an optional string that is left out of the
    /// output when null.
    /// </summary>
    [DataContract]
    public class FieldData
    {
        /// <summary>
        /// Field Id
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public string Id { get; set; }

        /// <summary>
        /// Field Text/Place holder.
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public string PlaceHolder { get; set; }

        /// <summary>
        /// Field Sub Type (numerical,alpha,alphaNumeric). optional
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public string SubType { get; set; }

        /// <summary>
        /// field value
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public string Value { get; set; }

        /// <summary>
        /// A string rather than a bool, so no true/false parsing happens during deserialization.
        /// </summary>
        [DataMember(IsRequired = false, EmitDefaultValue = false)]
        public string Required { get; set; }
    }

    /// <summary>
    /// Extra customer values nested under AdditionalCustomerData; unlike ServiceData, its members
    /// are written even when null or zero.
    /// </summary>
    [DataContract]
    public class DorreNoCardAdditionalCustomerData
    {
        [DataMember]
        public string CustomerMobile { get; set; }

        [DataMember]
        public string MessageCustomer { get; set; }
        [DataMember]
        public string MerchantCustomerId { get; set; }

        [DataMember]
        public string CurrencyTwo { get; set; }
        [DataMember]
        public string CurrencyTwoValue { get; set; }
        /// <summary>
        /// Nullable decimal, so an absent fee stays null rather than becoming 0.
        /// </summary>
        [DataMember]
        public decimal? AdditionalFees { get; set; }
    }
}
