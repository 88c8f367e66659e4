/*
 * Carries one transaction's outcome back as a flat data contract. The class holds no logic, and
 * every property is a plain [DataMember] with no Name, Order, IsRequired or EmitDefaultValue set,
 * so whatever fills it decides which fields matter for a given host or flow. Most values travel as
 * strings, a few as bool, int or long, and three as nullable types that can be told apart from
 * zero. Under DataContractSerializer each wire name is the property name exactly as written, case
 * included, so renaming a property breaks the other side. Any data members of CubeResponseBase are
 * written before these.
 */
using Common.Constants;
using Framework.Definitions.Cube;
using System;
using System.Runtime.Serialization;

namespace Common.Message.CubeMessages
{
    /// <summary>
    /// The answer to an ExecuteTransactionReq: the host's action code and references, the Cube's system reference and the 3-D Secure data of a challenge.
    /// </summary>
    [DataContract]
    public class ExecuteTransactionRes : CubeResponseBase
    {
        /// <summary>
        /// DataContractSerializer orders members that have no Order by name, not by their place in
        /// the file, so moving a property here leaves the payload unchanged.
        /// </summary>
        [DataMember]
        public string _3dHostCardinalJSUrl { get; set; }

        [DataMember]
        public string AcsEci { get; set; }

        [DataMember]
        public string AcsUrl { get; set; }

        [DataMember]
        public string ActionCode { get; set; }

        /// <summary>
        /// Amounts, balances and rates here, such as AmountTrxn, AvailableBalance, ExchangeRate and
        /// MarginRatePercentage, are strings, so this class applies no rounding, scale or format;
        /// any numeric handling belongs to the code that reads them.
        /// </summary>
        [DataMember]
        public string AmountTrxn { get; set; }

        [DataMember]
        public string ApprovalCode { get; set; }

        [DataMember]
        public string AuthCode { get; set; }

        [DataMember]
        public string AuthenticationToken { get; set; }

        [DataMember]
        public string authenticationTransactionId { get; set; }

        [DataMember]
        public string AvailableBalance { get; set; }

        [DataMember]
        public string B62 { get; set; }

        [DataMember]
        public string CaptureDate { get; set; }

        [DataMember]
        public string CardAcceptorIDcode { get; set; }

        [DataMember]
        public string CardAcceptorTerminalID { get; set; }

        /// <summary>
        /// The challenge flags (this one, CardinalChallengeRequiredWithoutCardinalSDK,
        /// CardinalNotChallengeRequired, ChallengeRequired and PreChallengeRequired) are
        /// independent bools with no check between them, so the reader decides what any mix of them
        /// means; a flag that was never set is false.
        /// </summary>
        [DataMember]
        public bool CardinalChallengeComplete { get; set; }

        [DataMember]
        public bool CardinalChallengeRequiredWithoutCardinalSDK { get; set; }

        [DataMember]
        public string CardinalCruiseJWT { get; set; }

        [DataMember]
        public bool CardinalNotChallengeRequired { get; set; }

        [DataMember]
        public bool ChallengeRequired { get; set; }

        [DataMember]
        public string CurrencyCode { get; set; }

        [DataMember]
        public string CyberSourceFingerPrintOrgId { get; set; }

        [DataMember]
        public string CyberSourceFingerPrintReference { get; set; }

        [DataMember]
        public string CyberSourceMerchantId { get; set; }

        [DataMember]
        public string CyberSourceOrgUnitId { get; set; }

        [DataMember]
        public string DataRecord { get; set; }

        [DataMember]
        public string DateAction { get; set; }

        [DataMember]
        public string DateEffective { get; set; }

        /// <summary>
        /// Because this property's type is DateTime? rather than DateTime, the simple name DateTime
        /// binds to the property inside this class, so code added here that needs the type's static
        /// members, such as Now, must write System.DateTime.
        /// </summary>
        [DataMember]
        public DateTime? DateTime { get; set; }

        [DataMember]
        public string DateTimeLocalTrxn { get; set; }

        [DataMember]
        public string DisplayData { get; set; }

        [DataMember]
        public string ExchangeRate { get; set; }

        [DataMember]
        public string ExpirationDate { get; set; }

        [DataMember]
        public string ExternalReceiptToken { get; set; }

        [DataMember]
        public string ExternalTxnId { get; set; }

        [DataMember]
        public string Field57Sub21 { get; set; }

        [DataMember]
        public string Field57Sub30 { get; set; }

        [DataMember]
        public string Field57Sub31 { get; set; }

        [DataMember]
        public string Field57Sub32 { get; set; }

        [DataMember]
        public string Field57Sub34 { get; set; }

        [DataMember]
        public string Field57Sub37 { get; set; }

        [DataMember]
        public string field63 { get; set; }

        [DataMember]
        public string Field63Sub22 { get; set; }

        [DataMember]
        public string Field63Sub29 { get; set; }

        [DataMember]
        public string Filename { get; set; }

        [DataMember]
        public string FingerPrintServerUrl { get; set; }

        [DataMember]
        public string ForeignCurrencyCode { get; set; }

        [DataMember]
        public string FunctionCode { get; set; }

        [DataMember]
        public string GatewayType { get; set; }

        /// <summary>
        /// A plain int: a response whose HostID was never set reads as 0, which cannot be told
        /// apart from a host numbered 0.
        /// </summary>
        [DataMember]
        public int HostID { get; set; }

        [DataMember]
        public string ICCardSystemRelatedData { get; set; }

        [DataMember]
        public bool IsEnableRefund { get; set; }

        [DataMember]
        public bool IsmVisaQR { get; set; }

        [DataMember]
        public string ISOQR { get; set; }

        [DataMember]
        public bool IsTahweelQR { get; set; }

        [DataMember]
        public string MarginRatePercentage { get; set; }

        [DataMember]
        public string MD { get; set; }

        [DataMember]
        public string MerchantReference { get; set; }

        [DataMember]
        public string Message { get; set; }

        [DataMember]
        public string MessageTypeID { get; set; }

        [DataMember]
        public string MName { get; set; }

        [DataMember]
        public string MPGSOrderId { get; set; }

        [DataMember]
        public string MPGSTransactionId { get; set; }

        [DataMember]
        public string NetworkReference { get; set; }

        [DataMember]
        public string OrderNumber { get; set; }

        [DataMember]
        public string orderResult { get; set; }

        [DataMember]
        public string orderStatus { get; set; }

        [DataMember]
        public string PAN { get; set; }

        [DataMember]
        public string PaReq { get; set; }

        [DataMember]
        public string PaResStatus { get; set; }

        [DataMember]
        public string POSCondCode { get; set; }

        [DataMember]
        public string POSEntryMode { get; set; }

        [DataMember]
        public bool PreChallengeRequired { get; set; }

        [DataMember]
        public string ProcessingCode { get; set; }

        [DataMember]
        public string ProtocolVersion { get; set; }

        [DataMember]
        public string ReceiptNumber { get; set; }

        [DataMember]
        public string ReceiverAccountNumber { get; set; }

        /// <summary>
        /// Nullable, so an absent country stays null rather than 0; check HasValue before reading
        /// Value.
        /// </summary>
        [DataMember]
        public int? ReceiverCountryId { get; set; }

        [DataMember]
        public string ReceiverName { get; set; }

        [DataMember]
        public string ReceiverScheme { get; set; }

        [DataMember]
        public string RedeemedTouchPoints { get; set; }

        [DataMember]
        public string RedirectHtml { get; set; }

        [DataMember]
        public string RefNumber { get; set; }

        [DataMember]
        public string ResCode { get; set; }

        [DataMember]
        public string ResponseProceed { get; set; }

        [DataMember]
        public string ResponseURL { get; set; }

        [DataMember]
        public string RetrievalRefNr { get; set; }

        [DataMember]
        public string ReturnURL { get; set; }

        [DataMember]
        public RoutingResult RoutingResult { get; set; }

        [DataMember]
        public string SecurityRelatedControlInfo { get; set; }

        /// <summary>
        /// Set apart from ActionCode, ResCode and TxnResponseCode; nothing here derives one from
        /// another, so they agree only as far as the code that fills them keeps them so.
        /// </summary>
        [DataMember]
        public bool Success { get; set; }

        /// <summary>
        /// A plain long, unlike SystemTxnId below: an unset SystemReference reads as 0, while an
        /// unset SystemTxnId stays null.
        /// </summary>
        [DataMember]
        public long SystemReference { get; set; }

        [DataMember]
        public string SystemTraceNr { get; set; }

        [DataMember]
        public long? SystemTxnId { get; set; }

        [DataMember]
        public string ThreeDSecureId { get; set; }

        [DataMember]
        public string ThreeDSTxnId { get; set; }

        [DataMember]
        public string ThreeDSUrl { get; set; }

        [DataMember]
        public string TransactionId { get; set; }

        [DataMember]
        public string TransactionNo { get; set; }

        [DataMember]
        public string TransactionStatus { get; set; }

        [DataMember]
        public string TxnDate { get; set; }

        [DataMember]
        public string TxnId { get; set; }

        [DataMember]
        public string TxnResponseCode { get; set; }

        [DataMember]
        public string UniqueReferenceNumber { get; set; }

        [DataMember]
        public string Validity { get; set; }

        [DataMember]
        public string VeResEnrolled { get; set; }

        [DataMember]
        public string versions { get; set; }

        [DataMember]
        public string WorkingMacKey { get; set; }

        [DataMember]
        public string WorkingPinKey { get; set; }

        /// <summary>
        /// A property added to the class is written at its name's sorted place. A
        /// DataContractSerializer reader whose contract lacks that member skips the element, and
        /// one whose contract has it but receives no element leaves the member at its default.
        /// </summary>
        [DataMember]
        public string Xid { get; set; }
    }
}
