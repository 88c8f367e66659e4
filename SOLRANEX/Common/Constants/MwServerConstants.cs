/*
 * Holds the string values shared by the middleware server's operations: user-facing error
 * messages, the names of request fields used in secure-hash data and required-field checks, HTTP
 * header names and values, and composite format strings for receipts, error tickets and SMS
 * gateways. Every member except TerminalSecretKey is a compile-time const. Callers in other
 * assemblies therefore embed the value when they are built, and only see a changed value after a
 * rebuild. TerminalSecretKey is a property instead: it reads appSettings each time it is used and
 * throws when the value is missing, so the failure surfaces at the first read rather than at
 * start-up.
 */
using System.Configuration;

namespace Common.Constants
{
    /// <summary>
    /// Constants of the middleware (Cube) server: error messages of its operations, names of request fields
    /// (secure hash and required-field lists), HTTP header values and message formats.
    /// </summary>
    public static class MwServerConstants
    {
        /// <summary>
        /// The leading underscore is there because a C# identifier cannot begin with a digit.
        /// </summary>
        public const string _3DSHostNotExist = "3-D Secure host does not exist";
        /// <summary>
        /// AccountId, Password, SecureHash, SenderName, ReceiverMSISDN and SMSText are spelled
        /// exactly like the element names inside VodafoneMessageTemplate below.
        /// </summary>
        public const string AccountId = "AccountId";
        public const string AcquirerIdAlreadyExist = "This acquirer ID already exists with this bank";
        public const string Amount = "Amount";
        public const string AmountNotValid = "Amount not valid";
        public const string ApplicationJson = "application/json";
        public const string AuthorizationError = "Authorization error";
        public const string BatchID = "BatchID";
        /// <summary>
        /// These are field names of secure-hash data: FetchMerchantDetails builds its hash input
        /// from CardAcceptorIDcode and CardAcceptorTerminalID, so renaming either one changes every
        /// hash it expects.
        /// </summary>
        public const string CardAcceptorIDcode = "CardAcceptorIDcode";
        public const string CardAcceptorTerminalID = "CardAcceptorTerminalID";
        public const string CategoryCodesMustNotDuplicated = "Category codes must not duplicated";
        public const string ContentType = "Content-Type";
        public const string Currency = "Currency";
        public const string CyberSourceNotExist = "CyberSource account does not exist";
        /// <summary>
        /// Despite the Error suffix, the value is the bare field name, not a message sentence.
        /// </summary>
        public const string DateIntervalNumberError = "DateIntervalNumber";
        public const string DateTimeLocalTrxn = "DateTimeLocalTrxn";
        public const string ErrorInReadingMessageFromServer = "Error in reading message from server";
        public const string ErrorMessage = "ErrorMessage";
        public const string ErrorResponseCode = "The host answered with an error response code";
        /// <summary>
        /// This is a composite format: string.Format(ErrorTicketFormat, 42) gives "Error Ticket
        /// #42".
        /// </summary>
        public const string ErrorTicketFormat = "Error Ticket #{0}";
        public const string FetchType = "FetchType";
        public const string ForgetPassword = "Forget Password";
        public const string GroupNameAlreadyExist = "Group name already exist";
        public const string GroupNotExistInBank = "Group not exist in bank";
        public const string HostError = "Host error";
        public const string HostNotEnabledBankError = "Host not enabled bank error";
        public const string HostNotExist = "Host not exist";
        public const string HostOrderError = "Host order error";
        public const string InActiveMerchantOrTerminal = "In active merchant or terminal";
        public const string InvalidBatch = "Invalid batch";
        public const string InvalidDigiQrTerminal = "Invalid digi qr terminal";
        public const string InvalidDiscounts = "Invalid discounts";
        public const string InvalidGroupId = "Invalid group id";
        public const string InvalidMerchant = "Invalid merchant";
        public const string InvalidMerchantBank = "Invalid merchant bank";
        public const string InvalidMobileNumber = "Invalid mobile number (11 digits starting with 01)";
        public const string InvalidMomoPayAccountData = "Invalid momo pay account data";
        public const string InvalidMotoFlag = "Invalid moto flag";
        public const string InvalidmVisaBin = "Invalid mVisa BIN";
        public const string InvalidPaymentMethod = "Invalid payment method";
        public const string InvalidRequest = "Invalid request";
        public const string InvalidTerminal = "Invalid terminal";
        public const string InvalidTerminalChannel = "Invalid terminal channel";
        /// <summary>
        /// {0} takes the mode value that was refused.
        /// </summary>
        public const string InvalidUpdateSystemMode = "Invalid update system mode: {0}";
        public const string InvoiceId = "InvoiceId";
        public const string IssuerInoperative = "Issuer or switch inoperative";
        public const string ManualEntryMode = "012";
        public const string MerchantBranchCodeAlreadyExist = "This merchant branch Code already exists with this merchant!";
        public const string MerchantBranchNameAlreadyExist = "This merchant branch name already exists with this merchant!";
        public const string MerchantId = "MerchantId";
        public const string MerchantIdAlreadyExist = "This merchant ID already exists";
        public const string MerchantIdRangeFull = "No merchant ID is left in the range of the bank";
        public const string MerchantNameAlreadyExist = "This merchant name already exists with this bank";
        public const string MerchantNotExistsError = "Merchant not exists error";
        public const string MerchantNotInvoice = "Merchant not invoice";
        public const string MerchantNotPM = "Merchant is not allowed for payment methods";
        public const string MerchantNotWallet = "Merchant not wallet";
        public const string MerchantReference = "MerchantReference";
        public const string MerchRefNumberError = "Invalid merchant reference number";
        public const string MessageTypeID = "MessageTypeID";
        public const string MID = "MID";
        public const string MomoPayRefundError = "Error while refunding the MoMo Pay transaction";
        public const string MPGSNotExist = "MPGS account does not exist";
        public const string MwtxConnected = "MwtxConnected";
        public const string NID = "NID";
        public const string NPSNotConnect = "NPS host is not connected";
        public const string OnlyWaitingApprovalPipelineCanSelect = "Only waiting approval pipeline can select";
        public const string OrderId = "OrderId";
        public const string OrderAlreadyPaid = "The payment order is already paid";
        public const string OrderNotAvailable = "The payment order can no longer be paid";
        public const string DeliveryNotOrdered = "The delivery could not be ordered";
        public const string PaidThrough = "PaidThrough";
        public const string Password = "Password";
        public const string POID = "POID";
        public const string ProcessingCode = "ProcessingCode";
        public const string QuantityBelowZero = "The quantity in stock can't be less than zero";
        public const string ReachedMaximumOfDailyLimitEditMerchant = "Reached maximum of daily limit edit merchant";
        /// <summary>
        /// {0} is the base address and {1} the transaction reference. With base B and reference 7,
        /// this long form gives "B/Receipt?trx=7" and ReceiptShortURLFormat gives "B/r/7".
        /// string.Format encodes neither argument.
        /// </summary>
        public const string ReceiptLongURLFormat = "{0}/Receipt?trx={1}";
        public const string ReceiptShortURLFormat = "{0}/r/{1}";
        public const string ReceiverMSISDN = "ReceiverMSISDN";
        public const string ReferenceNumber = "ReferenceNumber";
        public const string RequestAlreadyExecuted = "Request already executed";
        public const string RequestError = "Request error";
        public const string RequestFieldsRequiredError = "Required fields are missing";
        /// <summary>
        /// Pairs with the field-name constants: string.Format(RequiredField, MerchantId) gives
        /// "MerchantId is required".
        /// </summary>
        public const string RequiredField = "{0} is required";
        public const string ResponseCodeError = "Invalid response code from the host";
        public const string RRN = "RRN";
        public const string SecureHash = "SecureHash";
        public const string SecureHashError = "Secure hash error";
        public const string SenderName = "SenderName";
        public const string SendMessageError = "Send message error";
        public const string SerialNumberAlreadyExist = "This serial number already exists";
        public const string ServerConnectionError = "Server connection error";
        public const string ServiceCode = "ServiceCode";
        public const string SignitaureData = "SignitaureData";
        /// <summary>
        /// A query string with six placeholders, in this order: user name, password, sender,
        /// recipient, message and date. string.Format inserts the values unescaped, so any URL
        /// encoding of the message or password has to be done by the caller.
        /// </summary>
        public const string SmartSMSGateWayTemplate = "?username={0}&password={1}&sender={2}&to={3}&message={4}&date={5}";
        public const string SMSText = "SMSText";
        public const string SUCCESS = "SUCCESS";
        public const string TerminalId = "TerminalId";
        public const string TerminalNotExistsError = "Terminal not exists error";
        public const string TerminalNotFound = "Terminal not found";
        public const string TerminalNotMerchant = "Terminal not merchant";
        public const string TerminalNotSignedIn = "The terminal has not signed in for the merchant (no open batch)";
        // hex, as NotifyInvoice reads it (HexConverter): the terminals' secret key of appSettings "TerminalSecretKey"
        public static string TerminalSecretKey
        {
            get
            {
                // Read from appSettings on every access; this class keeps no copy of the value.
                string key = ConfigurationManager.AppSettings["TerminalSecretKey"];
                // Both null and empty throw. A value made only of spaces passes IsNullOrEmpty and
                // is returned unchanged.
                if (string.IsNullOrEmpty(key))
                    throw new ConfigurationErrorsException("The appSettings value \"TerminalSecretKey\" is not configured.");
                return key;
            }
        }
        public const string TID = "TID";
        public const string TransactionAlreadyRefunded = "Transaction already refunded";
        public const string TransactionAlreadySetteled = "Transaction already setteled";
        public const string TransactionIsNotValidToRefund = "Transaction is not valid to refund";
        public const string TwilioSMSErrorFormat = "Twilio SMS error {0} ({1}): {2}";
        public const string TxnDate = "TxnDate";
        public const string TxnRefNumberError = "Invalid transaction reference number";
        public const string TxState = "TxState";
        /// <summary>
        /// The six placeholders fill, in order, the account, password, secure hash, sender,
        /// receiver and text elements. string.Format does no XML escaping, so a text containing
        /// &lt; or &amp; has to be escaped by the caller for the document to stay well-formed.
        /// </summary>
        public const string VodafoneMessageTemplate = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><SubmitSMSRequest xmlns=\"http://www.edafa.com/web2sms/sms/model/\"><AccountId>{0}</AccountId><Password>{1}</Password><SecureHash>{2}</SecureHash><SMSList><SenderName>{3}</SenderName><ReceiverMSISDN>{4}</ReceiverMSISDN><SMSText>{5}</SMSText></SMSList></SubmitSMSRequest>";
        public const string ApplicationXml = "application/xml";
        public const string VodafoneSMSErrorFormat = "SMS gateway error {0}: {1}";
        public const string TransactionNotFound = "Transaction not found";
    }
}
