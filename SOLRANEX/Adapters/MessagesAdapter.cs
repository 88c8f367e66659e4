/*
 * Defines the shared base for message adapters, which turn an internal transaction request into a
 * host-specific external request and map the host's reply back onto the internal response. A
 * static factory picks the ISO or HTTP family by message type, then hands off to that family's
 * factory, which picks a class by format. Callers set context such as the terminal, merchant,
 * store id and extra data on the adapter before converting. Subclasses override only the
 * conversions they support, and the base versions throw NotSupportedException. Shared helpers
 * cover exception logging, error-text lookup, EMV tag serialisation and amount totals.
 */
using Common.Constants;
using Common.Constants.Resources;
using Common.Message.CubeMessages;
using Common.Message.IntegrationMessages;
using Common.Message.IntegrationMessages.MPGS;
using Framework.Manager;
using Newtonsoft.Json;
using SOLRANEX.TLVParser;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace SOLRANEX.Adapters
{
    public abstract class MessagesAdapter
    {
        /// <summary>
        /// Holds exceptions raised before a communication log exists; LogException adds to it only
        /// while CommunicationLogId is zero or negative.
        /// </summary>
        public List<Exception> ListExceptionLogs = new List<Exception>();

        /// <summary>
        /// Once this is positive, LogException writes straight to the log manager against this id
        /// instead of buffering.
        /// </summary>
        public long CommunicationLogId { get; set; }
        public bool IsAutoBatch { get; set; }
        public bool IsWebRequest { get; set; }
        public bool IsSetup3DS { get; set; }
        public bool IsCheck3DS { get; set; }
        public bool IsProcess3DS { get; set; }
        public bool IsTransactionSearch { get; set; }
        public bool IsTimeOutVoid { get; set; }
        public bool IsTimeOutReversal { get; set; }

        public SOLRANEX.HostsCommunicatorEngine.HostsCommunicator Host { get; set; }
        public Common.DbPropertyLayer.Merchant TransactionMerchant { get; set; }
        public Common.DbPropertyLayer.Terminal TransactionTerminal { get; set; }
        public Common.Message.Framework.core.FetchMerchantChannelRes MerchantChannel { get; set; }
        public Common.Constants.EntryMode? TxnEntryMode;
        public string SamsungServiceId { get; set; }
        public string StoreId { get; set; }
        public Common.Constants.CUBELang RequestLanguage { get; set; }
        /// <summary>
        /// Untyped per-format payload; the touch-points adapter casts it to SharedReq and throws
        /// InvalidCastException if another type is stored.
        /// </summary>
        public object AdditionalData { get; set; }
        public Common.Constants.CyberSourceConstants.TrasnactionType CyberSourceTxnTypeId;
        public EPGConstants.TrasnactionType? EPGTxnTypeId;
        public string ThirdPartyCertificationNumber { get; set; }
        public SamsungConstants.TrasnactionType? SamsungTxnTypeId;
        /// <summary>
        /// Compared against TransactionType enum values cast to int to choose which request a
        /// subclass builds.
        /// </summary>
        public int TransactionTypeId;

        /// <summary>
        /// Routes on message type first: ISO, DSL, Socket, Parlant, ParlantDSL and HSMCommuncations
        /// go to the ISO factory, while WebRequest, Http and SOAP go to the HTTP factory. Any other
        /// type returns null. The format then picks the concrete class, and that factory can also
        /// return null.
        /// </summary>
        public static MessagesAdapter CreateAdapter(Common.Constants.MessageType msgType, Common.Constants.MessageFormat msgFormat)
        {
            switch (msgType)
            {
                case MessageType.ISO:
                    return ISOMessagesAdapter.CreateAdapter(msgFormat);
                case MessageType.WebRequest:
                    return HTTPMessagesAdapter.CreateAdapter(msgFormat);
                case MessageType.Http:
                    if (msgFormat == MessageFormat.CYDAREL ||
                        msgFormat == MessageFormat.EPG ||
                        msgFormat == MessageFormat.RENMETECTouchPoints ||
                        msgFormat == MessageFormat.ApplePay ||
                        msgFormat == MessageFormat.BankNotificationmanagement ||
                        msgFormat == MessageFormat.Benefit ||
                        msgFormat == MessageFormat.MOMOPay ||
                        msgFormat == MessageFormat.MerchantPresented ||
                        msgFormat == MessageFormat.MerchantPresentedPush ||
                        msgFormat == MessageFormat.YellowBirdDelivery)
                    {
                        return HTTPMessagesAdapter.CreateAdapter(msgFormat);
                    }


                    return HTTPMessagesAdapter.CreateAdapter(msgFormat);

                case MessageType.SOAP:
                    return HTTPMessagesAdapter.CreateAdapter(msgFormat);

                case MessageType.DSL:

                    return ISOMessagesAdapter.CreateAdapter(msgFormat);

                case MessageType.Socket:
                    return ISOMessagesAdapter.CreateAdapter(msgFormat);

                case MessageType.Parlant:
                    return ISOMessagesAdapter.CreateAdapter(msgFormat);

                case MessageType.ParlantDSL:
                    return ISOMessagesAdapter.CreateAdapter(msgFormat);

                case MessageType.HSMCommuncations:
                    return ISOMessagesAdapter.CreateAdapter(msgFormat);

                default:
                    return null;
            }
        }

        /// <summary>
        /// The base conversions throw NotSupportedException, so a subclass must override each
        /// direction it is used for.
        /// </summary>
        public virtual ExternalRequestBase ConvertToExternalRequest(ExecuteTransactionReq internalRequest, MessageFormat format) { throw new NotSupportedException(); }

        public virtual ExternalCYDARELRequestBase ConvertToExternalRequest(Common.Message.IntegrationMessages.CYDAREL.CYDARELReq internalRequest, MessageFormat format) { throw new NotSupportedException(); }

        public virtual void ConvertFromExternalResponse(ExternalResponseBase externalResponse, ExecuteTransactionRes internalResponse) { throw new NotSupportedException(); }

        public virtual void ConvertFromExternalResponse(Common.Message.CubeMessages.ExecuteCYDARELTransactionRes externalResponse, Common.Message.IntegrationMessages.CYDAREL.CYDARELRes internalResponse) { throw new NotSupportedException(); }

        /// <summary>
        /// By default every terminal passes the merchant check.
        /// </summary>
        public virtual bool CheckTerminalWithMerchant(ExecuteTransactionReq request) { return true; }

        /// <summary>
        /// The base version returns null, meaning no SMS template.
        /// </summary>
        public virtual SMSModel GenerateSMSTemplate(ExecuteTransactionReq inRequest, ExecuteTransactionRes inResponse, ExternalRequestBase exRequest, ExternalResponseBase exResponse, long? bankId) { return null; }

        public virtual ExternalRequestBase ConvertToDCRequest(ExecuteTransactionReq internalRequest, ExternalRequestBase request) { throw new NotSupportedException(); }

        /// <summary>
        /// While CommunicationLogId is 0, the exception is kept only in ListExceptionLogs.
        /// </summary>
        public void LogException(Exception ex)
        {
            if (CommunicationLogId > 0)
            {
                Framework.Manager.LogManager.LogException(ex, CommunicationLogId, null);
            }
            else
            {
                ListExceptionLogs.Add(ex);
            }
        }

        /// <summary>
        /// Get error message from the ErrorMessages resources
        /// </summary>
        /// <param name="messageKey"></param>
        /// <returns></returns>
        protected string GetErrorMessage(ErrorMessagesEnum messageKey)
        {
            // Looks up the resource named exactly like the enum member, in the current culture. A
            // missing or blank entry falls back to the member name itself, so the result is never
            // null or empty.
            object errMessage = ErrorMessages.ResourceManager.GetObject(messageKey.ToString(), CultureInfo.CurrentCulture);
            if (errMessage != null && !string.IsNullOrWhiteSpace(errMessage.ToString()))
                return errMessage.ToString();
            return messageKey.ToString();
        }

        /// <summary>
        /// Reads each public property of EmvResponse and takes its tag from the property's first
        /// custom attribute. A TLV entry is added only when both tag and value are non-blank, and
        /// the entries' string forms are concatenated. A null response yields an empty string.
        /// </summary>
        protected string GetEMVFromEMVRequest(EmvResponse emvResponse)
        {
            string retVal = string.Empty;
            EMVInfoWrapper emvlistParse = new EMVInfoPlainWrapper();
            emvlistParse.ExtractedTLVList = new List<TLVObject>();
            if (emvResponse != null)
            {
                foreach (PropertyInfo propertyInfo in typeof(EmvResponse).GetProperties())
                {
                    var tag = string.Empty;
                    var tagValue = Convert.ToString(propertyInfo.GetValue(emvResponse, null));

                    object[] attrs = propertyInfo.GetCustomAttributes(true);
                    if (attrs.Length > 0)
                    {
                        // Assumes the first attribute on any attributed property is a
                        // JsonPropertyAttribute; a different attribute type in first place throws
                        // InvalidCastException.
                        JsonPropertyAttribute attr = (JsonPropertyAttribute)attrs[0];
                        tag = attr.PropertyName;
                        if (!string.IsNullOrWhiteSpace(tag))
                        {
                            // These two tags are left-padded with zeros to four characters, so a
                            // value of "818" becomes "0818". Blank values and values of four or
                            // more characters are left as they are.
                            if (tag == "5F2A" || tag == "9F1A")
                            {
                                if (!string.IsNullOrWhiteSpace(tagValue))
                                {
                                    if (tagValue.Length < 4)
                                    {
                                        tagValue = tagValue.PadLeft(4, '0');
                                    }
                                }
                            }
                        }
                    }

                    // Properties with no attribute, or with a null or blank value, are skipped, so
                    // absent fields produce no TLV entry.
                    if (!string.IsNullOrWhiteSpace(tag) && !string.IsNullOrWhiteSpace(tagValue))
                    {
                        emvlistParse.ExtractedTLVList.Add(new TLVObject(tag, tagValue));
                    }
                }
            }
            foreach (TLVObject item in emvlistParse.ExtractedTLVList)
            {
                // The result depends on TLVObject's string conversion to render each entry.
                retVal += item;
            }
            return retVal;
        }

        /// <summary>
        /// Adds fee and tip to the transaction amount, all in minor units. Only a positive fee or
        /// tip is added: AmountTrxn "1000", FeeAmount "50" and TipAmount "-5" give 1050.
        /// </summary>
        protected long GetTotalAmountPiasters(ExecuteTransactionReq internalRequest)
        {
            long totalAmount = 0;
            // When AmountTrxn is blank the result is 0, even if a fee or tip is set.
            if (!string.IsNullOrWhiteSpace(internalRequest.AmountTrxn))
            {
                // A non-numeric amount leaves totalAmount at 0, because TryParse writes 0 on
                // failure; a valid fee and tip are still added on top.
                long.TryParse(internalRequest.AmountTrxn, out totalAmount);
                long feeAmount = 0;
                if (long.TryParse(internalRequest.FeeAmount, out feeAmount) && feeAmount > 0)
                {
                    totalAmount = totalAmount + feeAmount;
                }

                long tipAmount = 0;
                if (long.TryParse(internalRequest.TipAmount, out tipAmount) && tipAmount > 0)
                {
                    totalAmount = totalAmount + tipAmount;
                }
            }
            return totalAmount;
        }
    }
}
