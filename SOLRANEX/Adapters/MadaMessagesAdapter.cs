/*
 * Builds and parses ISO 8583 messages for the Mada network. ConvertToExternalRequest picks Sale or
 * VoidSale by message type, then cleans up the fields and prefixes the header with the message
 * length. Both builders fill the same core fields from the request, the current clock and per-bank
 * configuration parameters. Both also write the normalised trace and retrieval numbers back onto
 * the request object. ConvertFromExternalResponse reads a host reply field by field into
 * ExecuteTransactionRes. It maps the action code through the Mada action-code cache and lifts a
 * receipt token out of the national reserved field. Settlement, batch, DC and CYDAREL members
 * throw NotImplementedException.
 */
using SOLRANEX.ISOEngine;
using System;
using System.Web;
using Common.Constants;
using Common.Message.CubeMessages;
using Common.Message.IntegrationMessages;
using System.Text;
using Framework.Manager;
using Common.Exceptions;
using SOLRANEX.TLVParser;
using Common.DbPropertyLayer;
using System.Linq;
using SOLRANEX.Utilities;

namespace SOLRANEX.Adapters
{
    public class MadaMessagesAdapter : ISOMessagesAdapter
    {
        #region Specific Functions

        /// <summary>
        /// The DC flow has no Mada conversion.
        /// </summary>
        public override ExternalRequestBase ConvertToDCRequest(ExecuteTransactionReq internalRequest, ExternalRequestBase request)
        {
            throw new NotImplementedException();
        }

        public override ExternalRequestBase ConvertToExternalRequest(ExecuteTransactionReq internalRequest, MessageFormat format)
        {
            IsoMessage message = new IsoMessage();

            // MT1100 is matched by string equality, while MT1220 is matched after parsing both
            // sides as integers. A non-numeric type that is not MT1100 therefore throws
            // FormatException. A numeric type that matches neither leaves the blank IsoMessage
            // created above.
            if (internalRequest.MessageTypeID == MessageTypeConstants.MT1100)
            {
                message = Sale(internalRequest, format);
            }
            else if (Int32.Parse(internalRequest.MessageTypeID) == Int32.Parse(MessageTypeConstants.MT1220))
            {
                message = VoidSale(internalRequest, format);
            }

            // The length header has to be computed after CleanUpFields. calucalateLength measures
            // message.ToString(), so fields removed later would not be reflected in the length.
            message.CleanUpFields();
            message = calucalateLength(message);

            // The caller gets both a text form for logging and the byte buffer for sending. Both
            // come from the same message, which already carries the length header.
            return new IsoMessageReq() { ISO = message.ToString(), MessageBuffer = message.GetBytes() };
        }

        public override void ConvertFromExternalResponse(ExternalResponseBase externalResponse, ExecuteTransactionRes internalResponse)
        {
            // This is a direct cast, so a response that is not an IsoMessage throws
            // InvalidCastException. Every field below is optional: a null value leaves the
            // matching property unchanged.
            IsoMessage message = (IsoMessage)externalResponse;

            internalResponse.MessageTypeID = message.TypeStr;
            object fieldValue;

            fieldValue = message.GetObjectValue(ISOFields.ProcessingCode);
            if (fieldValue != null)
            {
                // Left-padding restores leading zeros. For example, 3000 becomes "003000".
                internalResponse.ProcessingCode = fieldValue.ToString().PadLeft(6, '0');
            }

            fieldValue = message.GetObjectValue(ISOFields.AmountTrxn);
            if (fieldValue != null)
            {
                internalResponse.AmountTrxn = fieldValue.ToString();
            }

            fieldValue = message.GetObjectValue(ISOFields.DateTime);
            if (fieldValue != null)
            {
                // The reply carries only MMddHHmmss, so the current year is prepended. For
                // example, 315123045 pads to "0315123045", which is read as month 03, day 15,
                // 12:30:45 of this year. A value that does not fit that pattern throws
                // FormatException.
                internalResponse.DateTime = DateTime.ParseExact(DateTime.Now.Year.ToString() + fieldValue.ToString().PadLeft(10, '0'), "yyyyMMddHHmmss", null);
            }

            fieldValue = message.GetObjectValue(ISOFields.SystemTraceNr);
            if (fieldValue != null)
            {
                // Only the first six characters are kept. A value shorter than six characters
                // makes Substring throw.
                internalResponse.SystemTraceNr = fieldValue.ToString().Substring(0, 6);
            }

            fieldValue = message.GetObjectValue(ISOFields.DateTimeLocalTrxn);
            if (fieldValue != null)
            {
                internalResponse.DateTimeLocalTrxn = fieldValue.ToString();
            }

            fieldValue = message.GetObjectValue(ISOFields.DateEffective);
            if (fieldValue != null)
            {
                internalResponse.DateEffective = Convert.ToString(fieldValue);
            }

            fieldValue = message.GetObjectValue(ISOFields.POSEntryMode);
            if (fieldValue != null)
            {
                internalResponse.POSEntryMode = Convert.ToString(fieldValue);
            }

            fieldValue = message.GetObjectValue(ISOFields.RetrievalRefNr);
            if (fieldValue != null)
            {
                internalResponse.RetrievalRefNr = fieldValue.ToString();
                // The retrieval reference number also serves as this response's transaction
                // number.
                internalResponse.TransactionNo = fieldValue.ToString();
            }

            fieldValue = message.GetObjectValue(ISOFields.B60);
            if (fieldValue != null)
            {
                internalResponse.B62 = Convert.ToString(fieldValue);
            }

            fieldValue = message.GetObjectValue(ISOFields.field63);
            if (fieldValue != null)
            {
                internalResponse.field63 = fieldValue.ToString();
            }

            fieldValue = message.GetObjectValue(ISOFields.CaptureDate);
            if (fieldValue != null)
            {
                internalResponse.CaptureDate = fieldValue.ToString();
            }

            fieldValue = message.GetObjectValue(ISOFields.POSCondCode);
            if (fieldValue != null)
            {
                internalResponse.POSCondCode = fieldValue.ToString();
            }

            fieldValue = message.GetObjectValue(ISOFields.CurrencyCode);
            if (fieldValue != null)
            {
                internalResponse.CurrencyCode = fieldValue.ToString();
            }

            fieldValue = message.GetObjectValue(ISOFields.ActionCode);
            if (fieldValue != null)
            {
                internalResponse.ActionCode = fieldValue.ToString();

                // Approved codes show the bare description. Declined codes show "Response: {code}
                // - {description}". A code missing from the cache leaves Message empty.
                ActionCodeMada actionCodeMada = CacheManager.Instance.GetActionCodeMada(internalResponse.ActionCode);

                if (actionCodeMada != null && actionCodeMada.IsApproved)
                {
                    internalResponse.Message = actionCodeMada.Description;
                }
                else
                {
                    internalResponse.Message = actionCodeMada == null ? string.Empty : string.Format("Response: {0} - {1}", internalResponse.ActionCode, actionCodeMada.Description);
                }

                // These nine host codes are all treated as success and collapse to the single MiGS
                // success action code. The original code survives only inside Message. Any other
                // code keeps its raw value.
                if (internalResponse.ActionCode == "000" || internalResponse.ActionCode == "001" || internalResponse.ActionCode == "002" || internalResponse.ActionCode == "003" ||
                    internalResponse.ActionCode == "007" || internalResponse.ActionCode == "060" || internalResponse.ActionCode == "085" || internalResponse.ActionCode == "087" || internalResponse.ActionCode == "089")
                {
                    internalResponse.ActionCode = MiGSConstants.SuccessActionCode;
                }
            }

            // Field 70 is read by number rather than through an ISOFields constant, and its value
            // is stored as the function code.
            fieldValue = message.GetObjectValue(70);
            if (fieldValue != null)
            {
                internalResponse.FunctionCode = fieldValue.ToString();
            }

            fieldValue = message.GetObjectValue(ISOFields.AuthCode);
            if (fieldValue != null)
            {
                internalResponse.ApprovalCode = fieldValue.ToString();
            }

            fieldValue = message.GetObjectValue(ISOFields.ReservedNational);
            if (fieldValue != null)
            {
                string msg = fieldValue.ToString();

                if (!string.IsNullOrWhiteSpace(msg))
                {
                    // The field is a '!'-separated list. The first segment that starts with " Q2",
                    // leading space included, is taken as the token segment.
                    string[] msgArray = msg.Split('!');

                    if (msgArray != null && msgArray.Any())
                    {
                        string token = msgArray.FirstOrDefault(s => s.StartsWith(" Q2"));

                        if (!string.IsNullOrWhiteSpace(token) && token.Length > 9)
                        {
                            // The first nine characters of the segment are dropped and the rest
                            // becomes the receipt token. For example, a 12-character segment
                            // yields its last 3 characters. A segment of nine characters or fewer
                            // yields nothing.
                            internalResponse.ExternalReceiptToken = token.Substring(9);
                        }
                    }
                }
            }
        }

        private IsoMessage calucalateLength(IsoMessage message)
        {
            // The text length is written as uppercase hex and padded to four digits. For example,
            // 300 characters gives "012C". It then passes through HexStringToString, and a
            // backslash separates it from the existing IsoHeader.
            string isoLength = message.ToString().Length.ToString("X").PadLeft(4, '0');
            message.IsoHeader = (HexStringToString(isoLength)) + @"\" + message.IsoHeader;

            return message;
        }

        /// <summary>
        /// The loop copies the string two characters at a time, so the output equals the input. In
        /// effect only the guard matters: null or odd-length input throws ArgumentException.
        /// calucalateLength always passes four characters.
        /// </summary>
        private string HexStringToString(string hexString)
        {
            if (hexString == null || (hexString.Length & 1) == 1)
            {
                throw new ArgumentException();
            }
            var sb = new StringBuilder();
            for (var i = 0; i < hexString.Length; i += 2)
            {
                var hexChar = hexString.Substring(i, 2);
                sb.Append(hexChar);
            }
            return sb.ToString();
        }

        #endregion

        #region Message Function with Options

        public override bool CheckTerminalWithMerchant(ExecuteTransactionReq request)
        {
            // No terminal-to-merchant check is made for Mada, so every request passes.
            return true;
        }

        public override SMSModel GenerateSMSTemplate(ExecuteTransactionReq inRequest, ExecuteTransactionRes inResponse, ExternalRequestBase exRequest, ExternalResponseBase exResponse, long? bankId)
        {
            // Mada produces no SMS template.
            return null;
        }

        public override IsoMessage ConvertSettlementModelToISO(SettlementModel settlement, MessageFormat format)
        {
            throw new NotImplementedException();
        }

        public override BatchResponseModel SendBatchData(BatchUploadModel batchModel)
        {
            throw new NotImplementedException();
        }

        public override IsoMessage SendBatch(ExecuteTransactionReq transaction, MessageFormat format)
        {
            throw new NotImplementedException();
        }

     
        /// <summary>
        /// Builds the sale request. The format argument is not used, because the message is always
        /// created as MessageFormat.Mada. The message type string is parsed as hex, so "1100"
        /// becomes 0x1100, which is what the factory keys on. All time fields come from one
        /// DateTime.Now reading so they agree with each other.
        /// </summary>
        private IsoMessage Sale(ExecuteTransactionReq transaction, MessageFormat format)
        {
            IsoMessage message = SOLRANEX.ISOEngine.MessageFactory.Instance.NewMessage(MessageFormat.Mada, Convert.ToInt32(transaction.MessageTypeID, 16));

            DateTime currentDateTime = DateTime.Now;

            // The trace number is forced to six characters, and the result is written back onto
            // the request for later use. For example, "123" becomes "000123" and "12345678"
            // becomes "123456". A blank value is left as it is.
            if (!string.IsNullOrWhiteSpace(transaction.SystemTraceNr))
            {
                if (transaction.SystemTraceNr.Length != 6)
                {
                    transaction.SystemTraceNr = transaction.SystemTraceNr.Length < 6 ? transaction.SystemTraceNr.PadLeft(6, '0') : transaction.SystemTraceNr.Substring(0, 6);
                }
            }

            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.PAN, transaction.PAN );
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.ProcessingCode, transaction.ProcessingCode);
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.AmountTrxn, transaction.AmountTrxn.PadLeft(12, '0'));
            // The fee amount field is filled from the transaction amount, padded to the same 12
            // digits.
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.AmountTxnFee, transaction.AmountTrxn.PadLeft(12, '0'));
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.DateTime, currentDateTime.ToString("MMddHHmmss"));
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.SystemTraceNr, transaction.SystemTraceNr);
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.DateTimeLocalTrxn, currentDateTime.ToString("yyMMddHHmmss"));
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.DateExpiration, transaction.DateExpiration);
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CaptureDate, currentDateTime.ToString("MMdd"));

            StringBuilder posBuilder = new StringBuilder();

            // Contactless produces "100010100000". Manual, Banda and EMV all produce twelve zeros.
            // A null or any other entry mode leaves the field as an empty string.
            if (TxnEntryMode != null)
            {
                if (TxnEntryMode == EntryMode.Contactless)
                {
                    posBuilder.Append('1');
                    posBuilder.Append('0');
                    posBuilder.Append('0');
                    posBuilder.Append('0');
                    posBuilder.Append('1');
                    posBuilder.Append('0');
                    posBuilder.Append('1');
                    posBuilder.Append('0');
                    posBuilder.Append('0');
                    posBuilder.Append('0');
                    posBuilder.Append('0');
                    posBuilder.Append('0');
                }
                else if (TxnEntryMode == EntryMode.Manual)
                {
                    posBuilder.Append("000000000000");
                }
                else if (TxnEntryMode == EntryMode.Banda)
                {
                    posBuilder.Append("000000000000");
                }
                else if (TxnEntryMode == EntryMode.EMV)
                {
                    posBuilder.Append("000000000000");
                }
            }
            
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.POSEntryMode, posBuilder.ToString());
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.NetworkInfo, "100");
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.POSConditionCode, "6011");
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.DateEffective, currentDateTime.ToString("yyMMdd"));

            // Field 32 comes from configuration and is looked up per bank. BankId must parse as a
            // long, otherwise FormatException is thrown.
            string field32 = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.MadaField32, long.Parse(transaction.BankId));
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.AcquiringInstID, field32);

            // A web request with a PAN and expiry but no track 2 gets a synthetic track 2 of
            // "PAN=expiry".
            if (transaction.IsWebRequest && string.IsNullOrWhiteSpace(transaction.Track2Data) && !string.IsNullOrWhiteSpace(transaction.PAN) && !string.IsNullOrWhiteSpace(transaction.DateExpiration))
            {
                SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Track2Data, string.Format("{0}={1}", transaction.PAN, transaction.DateExpiration));
            }

            if (string.IsNullOrWhiteSpace(transaction.RetrievalRefNr))
            {
                // The retrieval number is built from the last digit of the year, the three-digit
                // day of the year and the two-digit hour, followed by the trace number. The trace
                // number is a string, so the D6 specifier is ignored and it is inserted as-is. For
                // example, 5, 7, 09 and "000123" give "500709000123". The value is stored on the
                // request.
                transaction.RetrievalRefNr = string.Format("{0}{1:D3}{2:HH}{3:D6}", currentDateTime.Year % 10, currentDateTime.DayOfYear, currentDateTime,transaction.SystemTraceNr);
            }

            // Left-padding guarantees at least 12 characters when a shorter reference was
            // supplied. It does not shorten a longer one.
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.RetrievalRefNr, transaction.RetrievalRefNr.PadLeft(12, '0'));

            // The terminal ID is space-padded to 16 characters. The card acceptor ID is filled
            // from AcquiringInstID and space-padded to 15. A null value in either throws
            // NullReferenceException.
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CardAcceptorTerminalID, transaction.CardAcceptorTerminalID.PadRight(16, ' '));
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CardAcceptorID, transaction.AcquiringInstID.PadRight(15, ' '));
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CardAcceptorNameLocation, transaction.MerchantName);

            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CurrencyCode, transaction.CurrencyCodeTrxn);
            // Both currency fields carry the transaction currency.
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CurrencyCode2, transaction.CurrencyCodeTrxn);

            // Fields 60 and 122 are per-bank configuration values, fetched the same way as field
            // 32.
            string field60 = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.MadaField60, long.Parse(transaction.BankId));
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.B60, field60);

            string field122 = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.MadaField122, long.Parse(transaction.BankId));
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.B122, field122);

             return message;
        }


        /// <summary>
        /// Builds the void request. It follows the same field sequence as Sale and likewise ignores
        /// the format argument. The differences are the card sequence number taken from EMV data,
        /// the reason code in POSCondCode and a fixed "00" action code.
        /// </summary>
        private IsoMessage VoidSale(ExecuteTransactionReq transaction, MessageFormat format)
        {
            IsoMessage message = SOLRANEX.ISOEngine.MessageFactory.Instance.NewMessage(MessageFormat.Mada, Convert.ToInt32(transaction.MessageTypeID, 16));

            DateTime currentDateTime = DateTime.Now;

            if (!string.IsNullOrWhiteSpace(transaction.SystemTraceNr))
            {
                if (transaction.SystemTraceNr.Length != 6)
                {
                    // The trace number is normalised to six characters and written back onto the
                    // request, as in Sale.
                    transaction.SystemTraceNr = transaction.SystemTraceNr.Length < 6 ? transaction.SystemTraceNr.PadLeft(6, '0') : transaction.SystemTraceNr.Substring(0, 6);
                }
            }

            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.PAN, transaction.PAN);
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.ProcessingCode, transaction.ProcessingCode);
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.AmountTrxn, transaction.AmountTrxn.PadLeft(12, '0'));
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.AmountTxnFee, transaction.AmountTrxn.PadLeft(12, '0'));
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.DateTime, currentDateTime.ToString("MMddHHmmss"));
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.SystemTraceNr, transaction.SystemTraceNr);
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.DateTimeLocalTrxn, currentDateTime.ToString("yyMMddHHmmss"));
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.DateExpiration, transaction.DateExpiration);
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CaptureDate, currentDateTime.ToString("MMdd"));

            StringBuilder posBuilder = new StringBuilder();

            // This produces the same entry-mode mapping as Sale: contactless gives "100010100000",
            // the other known modes give twelve zeros, and anything else leaves the field empty.
            if (TxnEntryMode != null)
            {
                if (TxnEntryMode == EntryMode.Contactless)
                {
                    posBuilder.Append('1');
                    posBuilder.Append('0');
                    posBuilder.Append('0');
                    posBuilder.Append('0');
                    posBuilder.Append('1');
                    posBuilder.Append('0');
                    posBuilder.Append('1');
                    posBuilder.Append('0');
                    posBuilder.Append('0');
                    posBuilder.Append('0');
                    posBuilder.Append('0');
                    posBuilder.Append('0');
                }
                else if (TxnEntryMode == EntryMode.Manual)
                {
                    posBuilder.Append("000000000000");
                }
                else if (TxnEntryMode == EntryMode.Banda)
                {
                    posBuilder.Append("000000000000");
                }
                else if (TxnEntryMode == EntryMode.EMV)
                {
                    posBuilder.Append("000000000000");
                }
            }

            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.POSEntryMode, posBuilder.ToString());

            // The card sequence number is sent only when IC card data is present and the
            // plain-format parser exposes a non-null CardSeqNum. Without that data the wrapper is
            // never loaded.
            EMVInfoWrapper emvInfo = new EMVInfoPlainWrapper();

            if (!string.IsNullOrWhiteSpace(transaction.ICCardSystemRelatedData))
            {
                emvInfo.LoadData(transaction.ICCardSystemRelatedData);
            }

            if (emvInfo.CardSeqNum != null)
            {
                SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CardSeqNum, emvInfo.CardSeqNum);
            }

            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.NetworkInfo, "100");

            // The message reason code from the request fills POSCondCode, which Sale does not set.
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.POSCondCode, transaction.MsgReasonCode);
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.POSConditionCode, "6011");
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.DateEffective, currentDateTime.ToString("yyMMdd"));

            string field32 = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.MadaField32, long.Parse(transaction.BankId));
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.AcquiringInstID, field32);

            if (transaction.IsWebRequest && string.IsNullOrWhiteSpace(transaction.Track2Data) && !string.IsNullOrWhiteSpace(transaction.PAN) && !string.IsNullOrWhiteSpace(transaction.DateExpiration))
            {
                SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Track2Data, string.Format("{0}={1}", transaction.PAN, transaction.DateExpiration));
            }

            if (string.IsNullOrWhiteSpace(transaction.RetrievalRefNr))
            {
                // This uses the same retrieval-number composition as Sale: year digit, day of
                // year, hour, then the trace number as-is. It is stored on the request when none
                // was supplied.
                transaction.RetrievalRefNr = string.Format("{0}{1:D3}{2:HH}{3:D6}", currentDateTime.Year % 10, currentDateTime.DayOfYear, currentDateTime, transaction.SystemTraceNr);
            }

            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.RetrievalRefNr, transaction.RetrievalRefNr.PadLeft(12, '0'));
            // A void always sends the fixed action code "00".
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.ActionCode,"00");

            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CardAcceptorTerminalID, transaction.CardAcceptorTerminalID.PadRight(16, ' '));
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CardAcceptorID, transaction.AcquiringInstID.PadRight(15, ' '));
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CardAcceptorNameLocation, transaction.MerchantName);

            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CurrencyCode, transaction.CurrencyCodeTrxn);
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CurrencyCode2, transaction.CurrencyCodeTrxn);

            string field60 = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.MadaField60, long.Parse(transaction.BankId));
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.B60, field60);

            string field122 = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.MadaField122, long.Parse(transaction.BankId));
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.B122, field122);

            return message;
        }

         #endregion


        public override void ConvertFromExternalResponse(ExecuteCYDARELTransactionRes externalResponse, Common.Message.IntegrationMessages.CYDAREL.CYDARELRes internalResponse)
        {
            // The CYDAREL response flow has no Mada conversion.
            throw new NotImplementedException();
        }

       
    }
}
