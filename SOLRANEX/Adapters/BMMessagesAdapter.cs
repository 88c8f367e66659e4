/*
 * Turns internal transaction requests into ISO messages for one host format, and turns the host's
 * ISO responses back into internal responses. ConvertToExternalRequest creates an empty message
 * from the hex message type and picks one of four field-filling helpers by that type. It then
 * serializes the message into an IsoMessageReq. On the transaction path the helpers also write
 * derived card data (PAN, expiry date, EMV details) back onto the request object. SendBatchData
 * instead owns a host connection and sends a batch as a chain of file-management messages, one
 * record each. The chain stops at the first reply not coded "300".
 */
using Common.Constants;
using Common.Exceptions;
using Common.Message.CubeMessages;
using Common.Message.IntegrationMessages;
using Framework.Manager;
using SOLRANEX.DBHelper;
using SOLRANEX.DUKPKey;
using SOLRANEX.ISOEngine;
using SOLRANEX.TLVParser;
using SOLRANEX.Utilities;
using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SOLRANEX.Adapters
{
    /// <summary>
    /// Adapter for one host's ISO dialect. It fills the base adapter's conversion hooks, and its
    /// batch, SMS and terminal-check hooks are fixed stubs apart from SendBatchData.
    /// </summary>
    public class BMMessagesAdapter : ISOMessagesAdapter
    {
        /// <summary>
        /// Whitelist of EMV tag numbers compared against each TLV's TagInt. Only tags in this list
        /// are copied into the ICC data field for chip transactions, in the order they appear in
        /// the card data.
        /// </summary>
        private int[] ALlowedEMVTags = { 0x82, 0x84, 0x95, 0x9a, 0x9c, 0x5f2a, 0x9f02, 0x9f03, 0x9f10, 0x9f1a, 0x9f26, 0x9f27, 0x9f36, 0x9f37 };

        /// <summary>
        /// Builds the outgoing message by parsing MessageTypeID as hex, so "1200" becomes 0x1200.
        /// The message is always created in HttpIso87Ascii form, whatever the format argument says.
        /// A type outside the switch gets no fields from this class but is still cleaned up and
        /// serialized.
        /// </summary>
        public override ExternalRequestBase ConvertToExternalRequest(ExecuteTransactionReq transaction, MessageFormat format)
        {
            IsoMessage message = MessageFactory.Instance.NewMessage(MessageFormat.HttpIso87Ascii, Convert.ToInt32(transaction.MessageTypeID, 16));

            // Padding happens after the message is created, so it only normalizes the value kept
            // on the transaction, such as "200" becoming "0200". It does not change the message
            // type already chosen.
            transaction.MessageTypeID = transaction.MessageTypeID.PadLeft(4, '0');
            // Routing is by the parsed numeric type. Four transaction-style types share one
            // builder, and file management, network and settlement each have their own.
            switch (message.Type)
            {
                case 0x1304:
                    ConvertFileManagementRequest(transaction, message);
                    break;

                case 0x1804:
                    ConvertNetworkRequest(transaction, message);
                    break;

                case 0x1520:
                    ConvertSttlementRequest(transaction, message);
                    break;

                case 0x1100:
                case 0x1200:
                case 0x1220:
                case 0x1420:
                    ConvertTransactionRequest(transaction, message);
                    break;
            }
            // CleanUpFields runs after every builder and before serialization. Both the text form
            // (ISO) and the byte form (MessageBuffer) are therefore taken from the same finished
            // message.
            message.CleanUpFields();
            IsoMessageReq request = new IsoMessageReq();
            request.ISO = message.ToString();
            request.MessageBuffer = message.GetBytes();
            return request;
        }

        /// <summary>
        /// Fills the fields of a financial transaction message, then derives card data from the POS
        /// entry mode. Besides setting message fields, it overwrites PAN, DateExpiration,
        /// Track2Data and the EMV application fields on the transaction object.
        /// </summary>
        private void ConvertTransactionRequest(ExecuteTransactionReq transaction, IsoMessage message)
        {
            // The amount is the only field checked here. Other required inputs such as
            // DateTimeLocalTrxn, POSEntryMode and SystemTraceNr fail later with a runtime
            // exception if missing.
            if (string.IsNullOrEmpty(transaction.AmountTrxn))
            {
                throw new SOLRANEXSystemException("Transaction Data Not Set");
            }
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.ProcessingCode, transaction.ProcessingCode);
            // The amount is left-padded to 12 digits. For example, "1500" becomes "000000001500".
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.AmountTrxn, transaction.AmountTrxn.PadLeft(12, '0'));
            // The short date-time field is the local date-time with its last two characters
            // dropped. That is the seconds, given the yyMMddHHmmss layout the response parser
            // expects.
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.DateTimeTrxLocalShort, transaction.DateTimeLocalTrxn.Substring(0, transaction.DateTimeLocalTrxn.Length - 2));
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.SermsSTAN, transaction.SystemTraceNr.PadLeft(6, '0'));
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.DateTimeLocalTrxn, transaction.DateTimeLocalTrxn);
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.POSEntryMode, transaction.POSEntryMode);
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.DateCapture, transaction.DateCapture);
            if (!string.IsNullOrEmpty(transaction.CardSequenceNr))
            {
                MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.PanSequenceNr, transaction.CardSequenceNr);
            }
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.FunctionCode, transaction.FunctionCode);
            if (!string.IsNullOrEmpty(transaction.MsgReasonCode))
            {
                MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.MsgReasonCode, transaction.MsgReasonCode);
            }
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CardAcceptorBusinessCode, transaction.CardAcceptorBusinessCode);
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.InstIDAcquiring, transaction.AcquiringInstID);
            if (!string.IsNullOrEmpty(transaction.ExtendedPAN))
            {
                MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.PanExtended, transaction.ExtendedPAN);
            }
            // The retrieval reference is the raw STAN followed by ReversalNo, with no padding. A
            // STAN "000123" and ReversalNo "000000" give "000123000000".
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.SermsRRN, transaction.SystemTraceNr + transaction.ReversalNo);
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CardAcceptorTerminalID, transaction.CardAcceptorTerminalID);
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CardAcceptorIDcode, transaction.CardAcceptorIDcode.PadRight(15, ' '));
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CardAcceptorNameLocation, transaction.CardAcceptorNameLocation);
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CurrencyCodeTrxn, transaction.CurrencyCodeTrxn);
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.SecInfoControl, transaction.SecurityRelatedControlInfo);
            if (!string.IsNullOrEmpty(transaction.OriginalDataElements))
            {
                MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.OriginalDataElements, transaction.OriginalDataElements);
            }

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Versions, transaction.versions);

            // The mode is the seventh character of POSEntryMode, so that string needs at least
            // seven characters. Int32.Parse throws if that character is not a digit. For example,
            // a mode whose seventh character is '5' takes the chip branch.
            int POSMode = Int32.Parse(transaction.POSEntryMode.Substring(6, 1));
            switch (POSMode)
            {
                case 8: //swipe with pin
                case 2: //swipe not pin
                    // Track 2 is split on '='. For "4111111111111111=2512..." the PAN is
                    // "4111111111111111" and the expiry is the first four characters after the
                    // separator, "2512". Track data without '=' makes the [1] index throw.
                    transaction.PAN = transaction.Track2Data.Split('=')[0];
                    MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Track2DataField, transaction.Track2Data);
                    transaction.DateExpiration = transaction.Track2Data.Split('=')[1].Substring(0, 4);
                    MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.DateExpiration, transaction.DateExpiration);
                    if (!string.IsNullOrEmpty(transaction.PINData))
                    {
                        MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.PINData, HexConverter.StringToByteArray(transaction.PINData));
                    }
                    break;

                // Chip branch. The raw ICC data is parsed through EMVInfoPlainWrapper, and the
                // card holder and application details it finds are copied onto the transaction for
                // later use.
                case 5:
                    EMVInfoWrapper swipeEmvData = new EMVInfoPlainWrapper();
                    swipeEmvData.LoadData(transaction.ICCardSystemRelatedData);
                    transaction.CardHolderName = swipeEmvData.CardHolderName;
                    transaction.ApplicationID = swipeEmvData.ApplicationID;
                    transaction.ApplicationName = swipeEmvData.ApplicationName;
                    transaction.ApplicationLabel = swipeEmvData.ApplicationLabel;
                    transaction.SignatureRequired = swipeEmvData.SignatureRequired;

                    // Builds field 55 as one hex string by joining the upper-cased text of each
                    // whitelisted TLV in list order. It is then converted to bytes. With no
                    // matching tags, the field is set from an empty string.
                    string Field55Content = "";
                    swipeEmvData.ExtractedTLVList.Where(e => ALlowedEMVTags.Contains(e.TagInt)).ToList().ForEach(v =>
                    {
                        Field55Content += v.ToString().ToUpper();
                    }
                    );

                    MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.ICCData, HexConverter.StringToByteArray(Field55Content));

                    // Track 2 from the chip data replaces any Track2Data the caller sent. The
                    // caller's value is used only when the card data has none.
                    if (swipeEmvData.Track2Data != null)
                    {
                        transaction.Track2Data = swipeEmvData.Track2Data;
                    }
                    if (transaction.Track2Data != null && transaction.Track2Data != "")
                    {
                        MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Track2DataField, transaction.Track2Data);
                        transaction.PAN = transaction.Track2Data.Split('=')[0];
                        transaction.DateExpiration = transaction.Track2Data.Split('=')[1].Substring(0, 4);
                        MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.DateExpiration, transaction.DateExpiration);
                    }

                    // PINData from the request is set first. An online PIN block found in the chip
                    // data then overwrites the same field.
                    if (!string.IsNullOrEmpty(transaction.PINData))
                    {
                        MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.PINData, HexConverter.StringToByteArray(transaction.PINData));
                    }
                    // If a PIN key is present, the online PIN block is re-encrypted under that key
                    // via EncryptPIN. Otherwise the block from the card data is sent as it is.
                    if (swipeEmvData.OnlinePinBlock != null && swipeEmvData.OnlinePinBlock != "")
                    {
                        if (transaction.PINKey != null && transaction.PINKey != "")
                        {
                            string encryptedPin = EncryptPIN(transaction, swipeEmvData).ToUpper();
                            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.PINData, encryptedPin);
                        }
                        else
                        {
                            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.PINData, swipeEmvData.OnlinePinBlock);
                        }
                    }
                    break;

                default:
                    throw new SOLRANEXSystemException("Unkown POS Entry Mode " + transaction.POSEntryMode);
                // Modes 1 and 6 set no card data here. They depend on transaction.PAN already
                // being filled by the caller, because the step after the switch reads it.
                case 1:
                case 6:
                    break;
            }

            // PAN padding is removed by upper-casing and trimming trailing 'F' characters. For
            // example, "123456789012345f" becomes "123456789012345" before it is placed in the PAN
            // field.
            transaction.PAN = transaction.PAN.ToUpper().TrimEnd('F');
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.PANField, transaction.PAN);
        }

        /// <summary>
        /// Fills a network message. Both date-time fields come from the current UTC clock, not from
        /// the request. The short form is the long form without seconds.
        /// </summary>
        private void ConvertNetworkRequest(ExecuteTransactionReq transaction, IsoMessage message)
        {
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.DateTimeTrxLocalShort, DateTime.UtcNow.ToString("yyMMddHHmm"));
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.SermsSTAN, transaction.SystemTraceNr);
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.DateTimeLocalTrxn, DateTime.UtcNow.ToString("yyMMddHHmmss"));
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.DateCapture, transaction.DateCapture.PadLeft(4, '0'));
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.FunctionCode, transaction.FunctionCode);

            // The network reference is the STAN followed by six zeros. Unlike the transaction
            // builder, the STAN is not padded here, so a short STAN gives a reference shorter than
            // twelve characters.
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.SermsRRN, transaction.SystemTraceNr + "000000");
            // Terminal IDs are left-padded with '0' to 8 characters, and merchant IDs are
            // right-padded with spaces to 15. The same pair of rules is used by every builder
            // except the transaction builder, which sends the terminal ID unpadded.
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CardAcceptorTerminalID, transaction.CardAcceptorTerminalID.PadLeft(8, '0'));
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CardAcceptorIDcode, transaction.CardAcceptorIDcode.PadRight(15, ' '));
            if (!string.IsNullOrEmpty(transaction.SecurityRelatedControlInfo))
            {
                MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.SecInfoControl, transaction.SecurityRelatedControlInfo);
            }
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Versions, transaction.versions);
        }

        /// <summary>
        /// Fills a file-management message with the same clock-based timestamps and padding as the
        /// network builder. It adds the acquiring institution, the file message number padded to 8
        /// digits, and the optional record and file name.
        /// </summary>
        private void ConvertFileManagementRequest(ExecuteTransactionReq transaction, IsoMessage message)
        {
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.DateTimeTrxLocalShort, DateTime.UtcNow.ToString("yyMMddHHmm"));
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.SermsSTAN, transaction.SystemTraceNr);
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.DateTimeLocalTrxn, DateTime.UtcNow.ToString("yyMMddHHmmss"));
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.DateCapture, transaction.DateCapture.PadLeft(4, '0'));
            if (!string.IsNullOrEmpty(transaction.FunctionCode))
            {
                MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.FunctionCode, transaction.FunctionCode);
            }

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.InstIDAcquiring, transaction.AcquiringInstID);

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.SermsRRN, transaction.SystemTraceNr + "000000");
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CardAcceptorTerminalID, transaction.CardAcceptorTerminalID.PadLeft(8, '0'));
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CardAcceptorIDcode, transaction.CardAcceptorIDcode.PadRight(15, ' '));
            if (!string.IsNullOrEmpty(transaction.SecurityRelatedControlInfo))
            {
                MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.SecInfoControl, transaction.SecurityRelatedControlInfo);
            }
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Versions, transaction.versions);
            // MsgNr must be non-null, because PadLeft is called on it unconditionally. A value of
            // "7" is sent as "00000007".
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.FileMsgNr, transaction.MsgNr.PadLeft(8, '0'));
            if (!string.IsNullOrEmpty(transaction.DataRecord))
            {
                MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.FileRecord, transaction.DataRecord);
            }
            if (!string.IsNullOrEmpty(transaction.Filename))
            {
                MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.FileName, transaction.Filename);
            }
        }

        /// <summary>
        /// Fills a settlement message from transaction.SettlementData, which must not be null.
        /// Counts are padded to 10 digits, amounts to 16 and the net amount to 17, all with leading
        /// zeros.
        /// </summary>
        private void ConvertSttlementRequest(ExecuteTransactionReq transaction, IsoMessage message)
        {
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.SermsSTAN, transaction.SystemTraceNr.PadLeft(6, '0'));
            // The message authentication value is optional. When present it is left-padded to 8
            // characters.
            if (!string.IsNullOrEmpty(transaction.SettlementData.MessageAuthentication))
            {
                MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.MessageAuthentication, transaction.SettlementData.MessageAuthentication.PadLeft(8, '0'));
            }
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.DateCapture, transaction.DateCapture.PadLeft(4, '0'));
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CardAcceptorTerminalID, transaction.CardAcceptorTerminalID.PadLeft(8, '0'));
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CardAcceptorIDcode, transaction.CardAcceptorIDcode.PadRight(15, ' '));

            // settlement data
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.SetlCreditNumber, transaction.SettlementData.CreditNumber.ToString().PadLeft(10, '0'));
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.SetlCreditAmount, transaction.SettlementData.CreditAmount.ToString().PadLeft(16, '0'));
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.SetlCreditAmountReversal, transaction.SettlementData.CreditReversalAmount.ToString().PadLeft(16, '0'));
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.SetlCreditNumberReversal, transaction.SettlementData.CreditReverseNo.ToString().PadLeft(10, '0'));
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.SetlDebitAmount, transaction.SettlementData.DebtAmount.ToString().PadLeft(16, '0'));
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.SetlDebitAmountReversal, transaction.SettlementData.DebtReversalAmount.ToString().PadLeft(16, '0'));
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.SetlDebitNumber, transaction.SettlementData.DebitNumber.ToString().PadLeft(10, '0'));
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.SetlDebitNumberReversal, transaction.SettlementData.DebitReverseNo.ToString().PadLeft(10, '0'));
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.FunctionCode, transaction.FunctionCode.PadLeft(3, '0'));
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.SetlNetAmount, transaction.SettlementData.NetAmount.ToString().PadLeft(17, '0'));
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.InstIDAcquiring, transaction.AcquiringInstID);
            if (!string.IsNullOrEmpty(transaction.ExtendedPAN))
            {
                MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.PanExtended, transaction.ExtendedPAN);
            }
            // Payment counts are nullable and are sent only when they have a value. The redemption
            // number, by contrast, is always sent unpadded.
            if (transaction.SettlementData.PayNo.HasValue)
            {
                MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.SetlPaymentNumber, transaction.SettlementData.PayNo.ToString().PadLeft(10, '0'));
            }
            if (transaction.SettlementData.PayReverseNo.HasValue)
            {
                MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.SetlPaymentNumberReversal, transaction.SettlementData.PayReverseNo.ToString().PadLeft(10, '0'));
            }
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.SetlCurrency, transaction.CurrencyCodeTrxn.PadLeft(3,'0'));
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.SetlRedemptionNumber, transaction.SettlementData.RedemptionNumber.ToString());

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.SermsRRN, transaction.SystemTraceNr + "000000");
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.SecInfoControl, transaction.SecurityRelatedControlInfo);
            // The same derivation as the transaction builder: the short date-time is the local
            // date-time without its final two characters.
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.DateTimeTrxLocalShort, transaction.DateTimeLocalTrxn.Substring(0, transaction.DateTimeLocalTrxn.Length - 2));
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.DateTimeLocalTrxn, transaction.DateTimeLocalTrxn);

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.AdditionalAmounts, transaction.SettlementData.AdditionalAmounts);
        }

        /// <summary>
        /// Recovers a clear working key and re-encrypts the card's online PIN block under it.
        /// transaction.PINKey is 3DES-decrypted with the keys from GetEncryptionKeysFromHost, and
        /// the result then encrypts OnlinePinBlock.
        /// </summary>
        private string EncryptPIN(ExecuteTransactionReq transaction, EMVInfoWrapper swipeEmvData)
        {
            try
            {
                var clearKey = DUKPTDecrypter.Dcrypt3DES(GetEncryptionKeysFromHost(transaction), transaction.PINKey);
                LogManager.LogMessage("set online PIN", 5);
                return DUKPTDecrypter.Encrypt3DES(swipeEmvData.OnlinePinBlock, clearKey);
            }
            catch (Exception ex)
            {
                LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Copies fields from the host's ISO reply into the internal response. Each field is read
        /// only when present, so fields the reply lacks keep whatever value internalResponse
        /// already had.
        /// </summary>
        public override void ConvertFromExternalResponse(ExternalResponseBase externalResponse, ExecuteTransactionRes internalResponse)
        {
            IsoMessage message = (IsoMessage)externalResponse;

            internalResponse.MessageTypeID = message.TypeStr;
            if (message.GetObjectValue(ISOFields.CardAcceptorTerminalID) != null)
            {
                internalResponse.CardAcceptorTerminalID = message.GetObjectValue(ISOFields.CardAcceptorTerminalID).ToString();
            }
            if (message.GetObjectValue(ISOFields.CardAcceptorIDcode) != null)
            {
                internalResponse.CardAcceptorIDcode = message.GetObjectValue(ISOFields.CardAcceptorIDcode).ToString();
            }
            // Binary fields 63, security control, versions and file name are decoded as ASCII
            // text. The file record and ICC data are instead turned into hex strings.
            if (message.GetObjectValue(ISOFields.AddInfwithCode) != null)
            {
                internalResponse.field63 = Encoding.ASCII.GetString((byte[])message.GetObjectValue(ISOFields.AddInfwithCode));
            }

            if (message.GetObjectValue(ISOFields.SecInfoControl) != null)
            {
                internalResponse.SecurityRelatedControlInfo = Encoding.ASCII.GetString((byte[])message.GetObjectValue(ISOFields.SecInfoControl));
            }
            if (message.GetObjectValue(ISOFields.Versions) != null)
            {
                internalResponse.versions = Encoding.ASCII.GetString((byte[])message.GetObjectValue(ISOFields.Versions));
            }

            if (message.GetObjectValue(ISOFields.FileRecord) != null)
            {
                internalResponse.DataRecord = HexConverter.ByteArrayToString((byte[])message.GetObjectValue(ISOFields.FileRecord));
            }
            if (message.GetObjectValue(ISOFields.FileRoutingData) != null)
            {
                internalResponse.DateAction = message.GetObjectValue(ISOFields.FileRoutingData).ToString();
            }
            if (message.GetObjectValue(ISOFields.FileName) != null)
            {
                internalResponse.Filename = Encoding.ASCII.GetString((byte[])message.GetObjectValue(ISOFields.FileName));
            }
            if (message.GetObjectValue(ISOFields.ProcessingCode) != null)
            {
                internalResponse.ProcessingCode = message.GetObjectValue(ISOFields.ProcessingCode).ToString();
            }
            if (message.GetObjectValue(ISOFields.FunctionCode) != null)
            {
                internalResponse.FunctionCode = message.GetObjectValue(ISOFields.FunctionCode).ToString();
            }

            if (message.GetObjectValue(ISOFields.ApprovalCode) != null)
            {
                internalResponse.ApprovalCode = message.GetObjectValue(ISOFields.ApprovalCode).ToString();
            }
            if (message.GetObjectValue(ISOFields.ResponseCode) != null)
            {
                // The response code is stored as ActionCode and then looked up as an integer in
                // the cached response list to fill Message. An unknown code gives an empty
                // message.
                internalResponse.ActionCode = message.GetObjectValue(ISOFields.ResponseCode).ToString();

                //get message
                try
                {
                    var transResponse = CacheManager.Instance.TransactionResponseList.FirstOrDefault(t => t.Code == int.Parse(internalResponse.ActionCode));

                    internalResponse.Message = transResponse == null ? "" : transResponse.Description;
                }
                catch (Exception ex)
                {
                    LogException(ex);
                }
            }
            if (message.GetObjectValue(ISOFields.SermsSTAN) != null)
            {
                internalResponse.SystemTraceNr = message.GetObjectValue(ISOFields.SermsSTAN).ToString();
            }
            if (message.GetObjectValue(ISOFields.SermsRRN) != null)
            {
                internalResponse.RetrievalRefNr = message.GetObjectValue(ISOFields.SermsRRN).ToString();
            }
            if (message.GetObjectValue(ISOFields.DateTimeLocalTrxn) != null)
            {
                internalResponse.DateTimeLocalTrxn = message.GetObjectValue(ISOFields.DateTimeLocalTrxn).ToString();
            }
            // The internal DateTime is parsed from DateTimeLocalTrxn in yyMMddHHmmss form. If that
            // value is missing or malformed, the error is only logged and DateTime keeps its
            // previous value.
            try
            {
                internalResponse.DateTime = DateTime.ParseExact(internalResponse.DateTimeLocalTrxn, "yyMMddHHmmss", CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
            if (message.GetObjectValue(ISOFields.ICCData) != null)
            {
                internalResponse.ICCardSystemRelatedData = HexConverter.ByteArrayToString((byte[])message.GetObjectValue(ISOFields.ICCData));
            }
        }

        /// <summary>
        /// Uploads a batch as consecutive file-management messages over one host connection. The
        /// connection is opened first and closed in the finally block on every exit, including
        /// exceptions.
        /// </summary>
        public override BatchResponseModel SendBatchData(BatchUploadModel batchData)
        {
            var host = Host;
            host.Connect();
            try
            {

            // STAN must parse as an integer. It is used, and incremented, for each message's trace
            // number, reference and file message number.
            int stan = int.Parse(batchData.STAN);
            // Records are separated by '?'. Trailing separators are trimmed before splitting so no
            // empty record is sent at the end. "A?B?C?" gives three records, and an empty DATA
            // still gives one empty record.
            string[] messages = batchData.DATA.TrimEnd('?').Split('?');
            for (int i = 0; i < messages.Length; i++)
            {
                // Every record except the last is sent with function code "301". The last one is
                // sent with "300", so a one-record batch sends only "300".
                string action = "301";
                if (i == messages.Length - 1)
                {
                    action = "300";
                }

                IsoMessage message = MessageFactory.Instance.NewMessage(MessageFormat.HttpIso87Ascii, 0x1304);
                MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.DateTimeTrxLocalShort, batchData.LocalTransTime.Substring(0, 10));
                MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.SermsSTAN, stan.ToString().PadLeft(6, '0'));
                MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.DateTimeLocalTrxn, batchData.LocalTransTime);
                MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.DateCapture, batchData.CaptureDate.PadLeft(4, '0'));
                MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.FunctionCode, action);
                MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.SermsRRN, stan.ToString().PadLeft(6, '0') + "000000");
                MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CardAcceptorTerminalID, batchData.TerminalID.PadLeft(8, '0'));
                MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CardAcceptorIDcode, batchData.MerchantID.PadRight(15, ' '));
                MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Versions, batchData.Versions);
                MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.FileMsgNr, stan.ToString().PadLeft(8, '0'));
                // The '?' removed by the split is added back to each record before sending.
                MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.FileRecord, messages[i] + "?");
                MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.FileName, "TRANSACTION");

                var request = new IsoMessageReq();
                request.ISO = message.ToString();
                request.MessageBuffer = message.GetBytes();
                // Each message goes out on the already open connection and waits for its reply
                // before the next record is built. Order and STAN sequence therefore follow the
                // record order.
                var resp = (IsoMessage)host.SendMessageOnConnected(request);

                // Only a reply coded "300" advances the STAN and moves on to the next record. Any
                // other code ends the batch at once, returning that code and the STAN of the
                // rejected message.
                if (resp.GetField((int)ISOFields.ResponseCode) != null && resp.GetField((int)ISOFields.ResponseCode).Value.ToString() == "300")
                {
                    stan++;
                }
                else
                {
                    return new BatchResponseModel { ResponseCode = int.Parse(resp.GetField((int)ISOFields.ResponseCode).Value.ToString()), LastStan = stan };
                }
            }
            // Reached only when every record got "300". It returns code 0 with LastStan one past
            // the STAN of the last message sent.
            return new BatchResponseModel { ResponseCode = 0, LastStan = stan };
            }
            finally
            {
                host.Disconnect();
            }
        }

        /// <summary>
        /// Batch sending through this method is not used by this adapter. It always returns a new,
        /// empty IsoMessage without contacting the host.
        /// </summary>
        public override IsoMessage SendBatch(ExecuteTransactionReq transaction, MessageFormat format)
        {
            return new IsoMessage();
        }

        /// <summary>
        /// No terminal-to-merchant check is made for this host. Every request passes.
        /// </summary>
        public override bool CheckTerminalWithMerchant(ExecuteTransactionReq request)
        {
            return true;
        }

        /// <summary>
        /// SMS notifications are turned off for this host. A template is returned with IsSendSMS
        /// false and no other content set here.
        /// </summary>
        public override SMSModel GenerateSMSTemplate(ExecuteTransactionReq inRequest, ExecuteTransactionRes inResponse, ExternalRequestBase exRequest, ExternalResponseBase exResponse, long? bankId)
        {
            return new SMSModel() { IsSendSMS = false };
        }
    }
}
