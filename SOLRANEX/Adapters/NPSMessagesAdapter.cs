/*
 * Translates between the internal transaction request/response objects and ISO 8583 messages in
 * the NPS format. ConvertToExternalRequest picks a builder by message type (sale or refund,
 * network request, network response), then strips unset fields and prefixes a length to the header
 * before returning both the text and byte forms. The sale/refund builder reads per-bank
 * configuration parameters and the communicator's cutover date, and delegates the field 57 token
 * string to GetTokens. ConvertFromExternalResponse copies the reply's fields back onto the
 * internal response and resolves the action code into a message through the cached response list.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.CubeMessages;
using Common.Message.IntegrationMessages;
using Framework.Manager;
using SOLRANEX.HostsCommunicatorEngine;
using SOLRANEX.ISOEngine;
using SOLRANEX.TLVParser;
using SOLRANEX.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SOLRANEX.Adapters
{
    public class NPSMessagesAdapter : ISOMessagesAdapter
    {
        /// <summary>
        /// Whitelist of EMV tag numbers. In the chip branch only TLV entries whose TagInt is in
        /// this array are copied into field 55, in the order they appear in the card data, not the
        /// order listed here.
        /// </summary>
        int[] ALlowedEMVTags = new int[] { 0x9F26, 0x9F27, 0x9F37, 0x9F36, 0x9C, 0x95, 0x9A, 0x9F02, 0x5F2A, 0x82, 0x9F1A, 0x9F10, 0x9F34, 0x9F33, 0x9F35, 0x9F1E, 0x4F, 0x9F41, 0x9F53, 0x84, 0x9F09, 0x9F03 };

        /// <summary>
        /// The message type is compared as a decimal integer here, but the builders read the same
        /// string as hexadecimal when creating the message. A type outside the four handled values
        /// falls through with the empty IsoMessage created below.
        /// </summary>
        public override ExternalRequestBase  ConvertToExternalRequest(ExecuteTransactionReq internalRequest, Common.Constants.MessageFormat format)
        {
            IsoMessage msg = new IsoMessage();
            if (int.Parse(internalRequest.MessageTypeID) == MessageTypeConstants.MT100 || int.Parse(internalRequest.MessageTypeID) == MessageTypeConstants.MT200) //Sale or Refund
            {
                msg = SaleOrRefundMeeza(internalRequest, format);
            }
            else if (int.Parse(internalRequest.MessageTypeID) == 800) //Network Managent Messags
            {
                msg = NetworkMessageISO(internalRequest, format);
            }
            else if (int.Parse(internalRequest.MessageTypeID) == 810) //Network Managent Messags
            {
                msg = NetworkMessageISOResponse(internalRequest, format);
            }
            // Cleanup and header length must run after the builder has set every field, since the
            // length is measured on the finished message text.
            msg.CleanUpFields();
            msg = calucalateLength(msg);
            return new IsoMessageReq { ISO = msg.ToString(), MessageBuffer = msg.GetBytes()};
        }

        public override void ConvertFromExternalResponse(ExternalResponseBase externalResponse,
            ExecuteTransactionRes internalResponse)
        {
            // The cast assumes the communicator always hands back an IsoMessage; any other
            // ExternalResponseBase throws InvalidCastException.
            IsoMessage response = (IsoMessage)externalResponse;
            internalResponse.MessageTypeID = response.TypeStr;
            var temp = response.GetObjectValue(ISOFields.ProcessingCode);
            if (temp != null)
                internalResponse.ProcessingCode = temp.ToString().PadLeft(6,'0');

            temp = response.GetObjectValue(ISOFields.AmountTransaction);
            if (temp != null)
                internalResponse.AmountTrxn = temp.ToString();

            temp = response.GetObjectValue(ISOFields.TransmissionDatentime);
            if (temp != null)
                internalResponse.DateTime = DateTime.ParseExact(DateTime.Now.Year.ToString() + temp.ToString().PadLeft(10, '0'),"yyyyMMddHHmmss",null);

            temp = response.GetObjectValue(ISOFields.SystemTraceAuditNumber);
            if (temp != null)
            {
                // Expects at least six characters; a shorter trace number throws
                // ArgumentOutOfRangeException from Substring.
                internalResponse.SystemTraceNr = temp.ToString().Substring(0,6);
            }

            temp = response.GetObjectValue(ISOFields.LocalDateTimeTransaction);
            if (temp != null)
                internalResponse.DateTimeLocalTrxn = temp.ToString();

            temp = response.GetObjectValue(ISOFields.DateEffective);
            if (temp != null)
                internalResponse.DateEffective = Convert.ToString(temp);

            temp = response.GetObjectValue(ISOFields.PointOfServiceEntryMode);
            if (temp != null)
                internalResponse.POSEntryMode = Convert.ToString(temp);

            temp = response.GetObjectValue(ISOFields.RetrievalReferenceNumber);
            if (temp != null)
            {
                internalResponse.RetrievalRefNr = temp.ToString();
                // The retrieval reference number is also stored as the transaction number.
                internalResponse.TransactionNo = temp.ToString();
            }
     
            temp = response.GetObjectValue(ISOFields.Field60);
            // Field 60 of the reply is stored on the B62 property.
            if (temp != null)
                internalResponse.B62 = Convert.ToString(temp);

            temp = response.GetObjectValue(ISOFields.Message);
            if (temp != null)
                internalResponse.field63 = temp.ToString();


            temp = response.GetObjectValue(ISOFields.CaptureDate);
            if (temp != null)
                internalResponse.CaptureDate = temp.ToString();
            
            temp = response.GetObjectValue(ISOFields.PointOfServiceCondCode);
            if (temp != null)
                internalResponse.POSCondCode = temp.ToString();

            temp = response.GetObjectValue(ISOFields.CurrencyCodeTransaction);
            if (temp != null)
                internalResponse.CurrencyCode = temp.ToString();
            temp = response.GetObjectValue(ISOFields.ActionCode);
            if (temp != null)
            {
                internalResponse.ActionCode = temp.ToString();
                int parsedCode;
                // A non-numeric action code skips the cache lookup, so resCode is null and the
                // message ends up empty.
                var resCode = int.TryParse(internalResponse.ActionCode, out parsedCode) ? CacheManager.Instance.TransactionResponseList.FirstOrDefault(t => t.Code == parsedCode) : null;
                // Only the success code gets the bare description; any other known code is shown
                // as, for example, "Response: 05 - description". An unknown code yields an empty
                // message.
                if(resCode != null && internalResponse.ActionCode == MiGSConstants.SuccessActionCode)
                {
                    internalResponse.Message = resCode.Description;
                }
                else
                {
                    internalResponse.Message = resCode == null ? "" : string.Format("Response: {0} - {1}",internalResponse.ActionCode, resCode.Description);
                }
            }

            // Field 70 is read by its raw number rather than an ISOFields constant.
            temp = response.GetObjectValue(70);
            if (temp != null)
                internalResponse.FunctionCode = temp.ToString();
            temp = response.GetObjectValue(ISOFields.AuthorizationIdentificationResponse);
            if (temp != null)
                internalResponse.ApprovalCode = temp.ToString();
            temp = response.GetObjectValue(ISOFields.Field57);
            if (temp != null && !string.IsNullOrWhiteSpace(temp.ToString()))
            {
                var fld57Content = temp.ToString();
                // The field holds segments separated by '!', so each segment after the split
                // begins with a space, matching the " Q2" prefix searched next.
                var array = fld57Content.Split('!');
                if (array != null && array.Any())
                {
                    var field57Token = array.FirstOrDefault(s => s.StartsWith(" Q2"));
                    if (!string.IsNullOrWhiteSpace(field57Token) && field57Token.Length > 9)
                    {
                        // The receipt token is everything after the first nine characters of the
                        // Q2 segment; the length check above keeps Substring from throwing on a
                        // shorter segment.
                        internalResponse.ExternalReceiptToken = field57Token.Substring(9);
                    }
                }
            }
        }
        public override bool CheckTerminalWithMerchant(ExecuteTransactionReq request)
        {
            // Every terminal is accepted for every merchant on this adapter.
            return true;
        }

        public override SMSModel GenerateSMSTemplate(ExecuteTransactionReq inRequest, ExecuteTransactionRes inResponse, ExternalRequestBase exRequest, ExternalResponseBase exResponse, long? bankId)
        {
            // No SMS is produced for this host.
            return null;
        }

        #region Helper functions 
        /// <summary>
        /// Converts the message text length to hexadecimal, pads it to four digits and prepends it
        /// with a backslash to the existing header. For a 300-character message this gives "012C\"
        /// followed by the old header. The length is taken before the header is changed.
        /// </summary>
        private IsoMessage calucalateLength(IsoMessage message)
        {
            var length = message.ToString().Length.ToString("X").PadLeft(4, '0');
            message.IsoHeader = HexStringToString(length) + "\\" + message.IsoHeader;
            return message;
        }
        /// <summary>
        /// Copies the input two characters at a time, so the result equals the input. Null or
        /// odd-length input throws ArgumentException; the four-digit padding in calucalateLength
        /// keeps the length even.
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

        /// <summary>
        /// Builds a network management request. As a side effect it overwrites DateTimeLocalTrxn on
        /// the caller's request with the current MMddHHmmss, which is also sent as field 7.
        /// </summary>
        private IsoMessage NetworkMessageISO(ExecuteTransactionReq transaction, Common.Constants.MessageFormat format)
        {
            transaction.DateTimeLocalTrxn = DateTime.Now.ToString("MMddHHmmss");
            IsoMessage isoMessage = MessageFactory.Instance.NewMessage(Common.Constants.MessageFormat.NPS, Convert.ToInt32(transaction.MessageTypeID, 16));
            MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.TransmissionDatentime, transaction.DateTimeLocalTrxn);
            MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.SystemTraceAuditNumber, transaction.SystemTraceNr);
            MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.Field48, "6011002111S008182");
            MessageFactory.Instance.SetMessageFieldValue(isoMessage, 70, transaction.FunctionCode);
            return isoMessage;
        }


        /// <summary>
        /// Same layout as the request builder, with action code "00" added and a different fixed
        /// field 48. It also overwrites DateTimeLocalTrxn on the caller's request.
        /// </summary>
        private IsoMessage NetworkMessageISOResponse(ExecuteTransactionReq transaction, Common.Constants.MessageFormat format)
        {
            transaction.DateTimeLocalTrxn = DateTime.Now.ToString("MMddHHmmss");
            IsoMessage isoMessage = MessageFactory.Instance.NewMessage(Common.Constants.MessageFormat.NPS, Convert.ToInt32(transaction.MessageTypeID, 16));
            MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.TransmissionDatentime, transaction.DateTimeLocalTrxn);
            MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.SystemTraceAuditNumber, transaction.SystemTraceNr);
            MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.ActionCode, "00");
            MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.Field48, "0111002111S10818");
            MessageFactory.Instance.SetMessageFieldValue(isoMessage, 70, transaction.FunctionCode);
            
            return isoMessage;
        }
        
        private IsoMessage SaleOrRefundMeeza(ExecuteTransactionReq transaction, Common.Constants.MessageFormat format)
        {

            // Any message type other than MT100 takes the refund path, which adds the
            // reconciliation and billing amounts, capture date, extra currency fields and field
            // 127.
            var isSale = Int32.Parse(transaction.MessageTypeID) == MessageTypeConstants.MT100;
            var now = DateTime.Now;

            string timeString = now.ToString("HHmmss");
            string dateString = now.ToString("MMdd");
            // When the communicator's cutover date is today, field 17 carries tomorrow's month and
            // day. A null cutover date becomes DateTime.MinValue, which never matches today, so
            // the local date is used.
            string captureDate = NPSCommunicator.Instance.CutoverDate.GetValueOrDefault() == DateTime.Today ? now.AddDays(1).ToString("MMdd") : dateString;

            // Normalizes the trace number to exactly six characters: "1234" becomes "001234" and
            // "12345678" becomes "123456". A blank value is left as is. The result is written back
            // to the request and reused for field 11 and the generated retrieval reference.
            if (!string.IsNullOrWhiteSpace(transaction.SystemTraceNr) && transaction.SystemTraceNr.Length != 6)
            {
                transaction.SystemTraceNr = transaction.SystemTraceNr.Length < 6 ? transaction.SystemTraceNr.PadLeft(6, '0') : transaction.SystemTraceNr.Substring(0, 6);
            }

            IsoMessage isoMessage = MessageFactory.Instance.NewMessage(Common.Constants.MessageFormat.NPS, Convert.ToInt32(transaction.MessageTypeID, 16));
            
            //Setting Data
            if (transaction.IsWebRequest)
            {
                MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.PAN, transaction.PAN);
            }
            
            MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.ProcessingCode, transaction.ProcessingCode);
            
            // PadLeft only widens, so an amount longer than twelve digits is sent unchanged.
            MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.AmountTransaction, transaction.AmountTrxn.PadLeft(12, '0'));

            if (!isSale)
            {
                MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.AmountReconciliation, transaction.AmountTrxn.PadLeft(12, '0'));
                MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.AmountCardHolderBilling, transaction.AmountTrxn.PadLeft(12, '0'));
            }

            MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.TransmissionDatentime, now.ToString("MMddHHmmss"));
            MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.SystemTraceAuditNumber, transaction.SystemTraceNr);
            MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.LocalTransactionTime, timeString);
            MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.LocalTransactionDate, dateString);
            MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.ExpirationDate, transaction.DateExpiration);

            if (!isSale)
            {
                MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.DateCapture, dateString); // 15
            }

            MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.CaptureDate, captureDate); // 17
            MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.MerchantCategoryCode, transaction.MerchantType.PadLeft(4, '0'));

            // Web requests skip the entry-mode switch: the entry mode is forced to "810" on the
            // request itself and field 57 is always filled from GetTokens.
            if (transaction.IsWebRequest)
            {
                transaction.POSEntryMode = "810";
                MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.PointOfServiceEntryMode, transaction.POSEntryMode.PadLeft(3,'0'));
                var fld57Content = GetTokens(transaction);
                MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.Field57, fld57Content);
            }
            else
            {
                var POSEntryMode = transaction.POSEntryMode.PadLeft(3,'0');
                MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.PointOfServiceEntryMode, POSEntryMode);

                // The branch is chosen by the first two digits of the padded entry mode. Modes
                // matching no case set only field 22 here.
                switch (POSEntryMode.Substring(0, 2))
                {
                    case "05": //EMV Chip Capable Terminal
                        ///ICCardSystemRelatedData
                        ///Track2Data
                        ///PinBlock
                        if (!string.IsNullOrWhiteSpace(transaction.Track2Data))
                            MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.PAN, transaction.Track2Data.Split('=')[0].TrimStart(new char[] { ';' }));
                        else if (!string.IsNullOrWhiteSpace(transaction.PAN))
                            MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.PAN, transaction.PAN);

                        TLVParser.EMVInfoWrapper emvRecord = new EMVInfoPlainWrapper();

                        // LoadData runs only when chip data is present. Otherwise the record stays
                        // empty, and field 55 is skipped by the check further down.
                        if(!string.IsNullOrWhiteSpace(transaction.ICCardSystemRelatedData))
                        emvRecord.LoadData(transaction.ICCardSystemRelatedData);


                        if (!string.IsNullOrWhiteSpace(transaction.Track2Data))
                        {
                            
                            MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.PAN, transaction.Track2Data.Split('=')[0].TrimStart(new char[] { ';' }));
                            MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.Track2Data, transaction.Track2Data);
                        }


                        if (emvRecord.CardSeqNum != null)
                        {
                            MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.CardSeqNum, emvRecord.CardSeqNum);
                        }
                        if (!string.IsNullOrWhiteSpace(transaction.PinBlock))
                        {
                            MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.PersonalIdentificationNumber, transaction.PinBlock);
                        }
                        if (!string.IsNullOrWhiteSpace(transaction.ICCardSystemRelatedData))
                        {
                            var field55Content = "";
     
                            // Each allowed TLV is rendered as uppercase text and concatenated,
                            // then HexToBcd converts the joined text to the packed form sent in
                            // field 55.
                            emvRecord.ExtractedTLVList.Where(e => ALlowedEMVTags.Contains(e.TagInt)).ToList().ForEach(v => field55Content += v.ToString().ToUpper());
                            MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.Field55, IsoValue.HexToBcd(field55Content));
                        }
                        break;

                    case "01": //Manual Key
                        #region Build Track2 Data
                        MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.PAN, transaction.PAN);
                        if (!string.IsNullOrWhiteSpace(transaction.PAN) && !string.IsNullOrWhiteSpace(transaction.DateExpiration))
                        {
                            // Manual entry has no track 2, so one is composed as PAN=expiry when
                            // both parts are present.
                            MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.Track2Data, string.Format("{0}={1}",transaction.PAN,transaction.DateExpiration));
                        }
                        var fld57ContManKeyInEntry = GetTokens(transaction);
                        // Field 57 is set only when GetTokens returns text; for manual entry it is
                        // optional, unlike the web path.
                        if (!string.IsNullOrWhiteSpace(fld57ContManKeyInEntry))
                        {
                            MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.Field57, fld57ContManKeyInEntry);
                        }
                        #endregion
                        break;

                    case "02": //Barcode Device
                    case "80": //QR Device
                        #region Build Track2 Data
                        // Barcode and QR entries set PAN and track 2 only when track 2 is
                        // supplied; otherwise neither field is set in this branch.
                        if (!string.IsNullOrWhiteSpace(transaction.Track2Data))
                        {
                            MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.PAN, transaction.Track2Data.Split('=')[0].TrimStart(new char[] { ';' }));
                            MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.Track2Data, transaction.Track2Data);
                        }
                        #endregion
                        break;

                    default:
                        break;
                }
            }

            if (string.IsNullOrEmpty(transaction.MsgReasonCode))
            {
                // The default reason code is written back to the request and sent in field 25.
                transaction.MsgReasonCode = "00";// NORMAL REASON 
            }

            if (transaction.MsgReasonCode == "06")
            {
                // Reason "06" adds field 63-style private data: the fixed prefix "203" followed by
                // the request's transaction number.
                MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.AdditionalPrivateData2, "203" + transaction.TransactionNo);
            }
            MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.PointofServiceConditionCode, transaction.MsgReasonCode);
          
            var acquirerCode = transaction.NPSAcquirerCode;
            if (string.IsNullOrWhiteSpace(acquirerCode))
            {
                acquirerCode = string.Empty;
            }
            // Shorter codes are zero-padded to eleven digits, so "12345" becomes "00000012345".
            // Longer codes are sent unchanged, because PadLeft never truncates.
            if (acquirerCode.Length != 11)
            {
                acquirerCode = acquirerCode.PadLeft(11, '0');
            }
            MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.AcquirerIdentificationCode, acquirerCode);

            // long.Parse throws FormatException if BankId is not numeric, and the same holds for
            // each configuration lookup below.
            var field33Value = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.NPSField33, long.Parse(transaction.BankId));
            if (field33Value == null)
            {
                field33Value = string.Empty;
            }
            // Sales send the configured field 33 value, while refunds repeat the acquirer code.
            MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.Field33, isSale ? field33Value : acquirerCode);

            // A web request with PAN and expiry but no track 2 gets a composed PAN=expiry track 2.
            if (transaction.IsWebRequest && string.IsNullOrWhiteSpace(transaction.Track2Data) && !string.IsNullOrWhiteSpace(transaction.PAN) && !string.IsNullOrWhiteSpace(transaction.DateExpiration))
            {
                MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.Track2Data, string.Format("{0}={1}", transaction.PAN, transaction.DateExpiration));
            }

            if (string.IsNullOrWhiteSpace(transaction.RetrievalRefNr))
            {
                // When no reference is supplied, one is built from the last digit of the year, the
                // three-digit day of year and the two-digit hour, followed by the trace number.
                // The D6 specifier has no effect on a string, so the trace number appears as
                // normalized above. For year digit 4, day 45, hour 9 and trace "001234" the result
                // is "404509001234".
                transaction.RetrievalRefNr = String.Format("{0}{1:D3}{2:HH}{3:D6}", now.Year % 10, now.DayOfYear, now, transaction.SystemTraceNr);
            }

            // The stored reference is sent left-padded to twelve characters. A longer value passes
            // through whole.
            MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.RetrievalReferenceNumber, transaction.RetrievalRefNr.PadLeft(12, '0'));

            // The acquirer terminal ID takes priority over the card acceptor terminal ID. Either
            // is right-padded to sixteen characters but never shortened.
            if (!string.IsNullOrWhiteSpace(transaction.AcquirerTerminalId))
            {
                MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.CardAcceptorTerminalID, transaction.AcquirerTerminalId.PadRight(16, ' '));
            }
            else
            {
                MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.CardAcceptorTerminalID, transaction.CardAcceptorTerminalID.PadRight(16, ' '));
            }
            MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.CardAcceptorIDCode, transaction.AcquiringInstID.PadRight(15, ' '));
            MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.CardAcceptorNameLocation, transaction.MerchantName);

            var field48Value = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.NPSField48, long.Parse(transaction.BankId));
            // Configured private-data values longer than 999 characters are dropped rather than
            // truncated.
            if (!string.IsNullOrWhiteSpace(field48Value) && field48Value.Length <= 999)
                MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.Field48, field48Value);

            MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.Field49, transaction.CurrencyCodeTrxn);

            if (!isSale)
            {
                MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.Field50, transaction.CurrencyCodeTrxn);
                MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.Field51, transaction.CurrencyCodeTrxn);
            }

            var field60Value = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.NPSField60, long.Parse(transaction.BankId));
            // Besides blank values, a stored text of "null" in any letter case, ignoring
            // surrounding spaces, is treated as unset. Fields 61 and 127 below follow the same
            // rule.
            if (!string.IsNullOrWhiteSpace(field60Value) && field60Value.Trim().ToLower() != "null".ToLower() && field60Value.Length <= 999)
                MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.Field60, field60Value);

            var field61Value = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.NPSField61, long.Parse(transaction.BankId));
            if (!string.IsNullOrWhiteSpace(field61Value) && field61Value.Trim().ToLower() != "null".ToLower() && field61Value.Length <= 999)
                MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.Field61, field61Value);

            if (!isSale)
            {
                var field127Value = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.NPSField127, long.Parse(transaction.BankId));
                if (!string.IsNullOrWhiteSpace(field127Value) && field127Value.Trim().ToLower() != "null".ToLower() && field127Value.Length <= 999)
                    MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.Field127, field127Value);
            }

            return isoMessage;
        }
        /// <summary>
        /// Builds the field 57 token string as a fixed "&amp; 0000" prefix, a segment count, "00",
        /// a three-digit network ID and an SD segment, with an extra CE segment when a 3-D Secure
        /// token is used. With no 3-D Secure, no MOTO flag, CVV "123" and a merchant not enrolled,
        /// it starts "&amp; 0000200048! C000026 123 " followed by the padding, indicator "8" and
        /// code "0".
        /// </summary>
        private string GetTokens(ExecuteTransactionReq transaction)
        {
            var hasMotoFlag = !string.IsNullOrWhiteSpace(transaction.MotoFlag);
            var motoFlag = transaction.MotoFlag;
            // A null CVV is replaced on the request itself, so the SD segment always gets four
            // padded characters.
            if(transaction.cvv2 == null)
              transaction.cvv2 = string.Empty;

            var fld63NetworkId = "048";
            var fld57TotalLength = 2;
            var fld57TagCOOO80 = string.Empty;
            var tokenF57SD = string.Empty;

            var has3DS = false;
            // The verification token is used only when the merchant channel enforces 3-D Secure.
            // Otherwise it is ignored and has3DS stays false.
            if (MerchantChannel.Enforce3DSecure && !string.IsNullOrWhiteSpace(transaction.vpc_VerToken))
            {
                has3DS = true;
                try
                {
                    // The decoded bytes are discarded; the call only checks that the token is
                    // valid Base64, and failure surfaces as SOLRANEXSystemException.
                    Convert.FromBase64String(transaction.vpc_VerToken);
                }
                catch
                {
                    throw new SOLRANEXSystemException("Invalid VerToken");
                }
                fld63NetworkId = "260";
                fld57TotalLength = 3;
                var tokenF57UCA = string.Format(NPSConstants.UcafMessage, transaction.vpc_VerToken);
                // The UCAF text is right-padded to 202 characters. PadRight does not shorten, so a
                // longer value makes the segment exceed that width.
                fld57TagCOOO80 = string.Format("! CE00202 {0}", tokenF57UCA.PadRight(202));
            }

            var tokenF57LLindicator = string.Empty;
            // An explicit MOTO flag always wins. Otherwise the indicator is "5" with a 3-D Secure
            // token, "6" when enforcement is on but no token was given, and "8" otherwise.
            if (hasMotoFlag)
                tokenF57LLindicator = motoFlag;
            else if (has3DS)
                tokenF57LLindicator = "5";
            else if (MerchantChannel.Enforce3DSecure)
                tokenF57LLindicator = "6";
            else
                tokenF57LLindicator = "8";

            var tokenF57TCC = string.Empty;
            // "2" when the 3-D Secure token was used, "1" when the merchant is flagged as 3-D
            // Secure without a token, "0" otherwise.
            if (has3DS)
                tokenF57TCC = "2";
            else if (transaction.IsMerchant3DSecure)
                tokenF57TCC = "1";
            else
                tokenF57TCC = "0";

            tokenF57SD = string.Format("! C000026 {0}              {1}  1 {2}  ", transaction.cvv2.PadRight(4, ' '), tokenF57LLindicator, tokenF57TCC);
            // fld57TotalLength counts the segments that follow, 2 or 3, and must stay in step with
            // whether the CE segment is appended.
            var tokenf57 = string.Format("& 0000{0}00{1}{2}{3}", fld57TotalLength, fld63NetworkId, tokenF57SD, fld57TagCOOO80);
            return tokenf57;
        }
        #endregion
    }
}
