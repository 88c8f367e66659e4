/*
 * Builds outgoing ISO messages in the DRAVOLIN format from internal transaction requests, and maps
 * ISO responses back onto internal response objects. ConvertToExternalRequest chooses a builder by
 * message type ID: sale or refund, void, balance inquiry, network request or network response.
 * Each builder fills fields through the MessageFactory singleton and may write normalized values
 * back onto the request, such as the trace number, the retrieval reference or the local time. The
 * finished message is cleaned up and returned as both text and a byte buffer.
 * ConvertFromExternalResponse copies each response field that is present into the internal
 * response and resolves the response code against the cached response list.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.CubeMessages;
using Common.Message.IntegrationMessages;
using Common.Message.IntegrationMessages.CYDAREL;
using Framework.Manager;
using SOLRANEX.Adapters;
using SOLRANEX.ISOEngine;
using SOLRANEX.Utilities;
using System;
using System.Data;
using System.Linq;

namespace SOLRANEX.Adapters
{
    /// <summary>
    /// Reads MerchantChannel and TransactionTerminal state while building messages, but never
    /// assigns that state in this class.
    /// </summary>
    public class DRAVOLINMessagesAdapter : ISOMessagesAdapter
    {
        #region ISO-DRAVOLIN Messages properties
        private int[] ALlowedEMVTags = new int[]{
            40742, 40743, 40759, 40758, 156, 149, 154, 40706, 24362, 130,
            40730, 40720, 40756, 40755, 40757, 40734, 79, 40769, 40787, 132, 40713, 40707
        };
        #endregion
        #region Private Members

        /// <summary>
        /// Constructor of the DRAVOLINMessagesAdapter class.
        /// </summary>
        public DRAVOLINMessagesAdapter()
        {

        }

        #endregion

        #region Public Methods
        private static Random random = new Random(DateTime.Now.Millisecond);

        /// <summary>
        /// This method converts an internal request object to an external request object.
        /// </summary>
        /// <param name="internalRequest">internal request object.</param>
        /// <param name="request">external request object.</param>
        public override ExternalRequestBase ConvertToDCRequest(ExecuteTransactionReq internalRequest, ExternalRequestBase request)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// This method converts an internal request object to an external request object.
        /// </summary>
        /// <param name="internalRequest">internal request object.</param>
        /// <param name="format">external message format.</param>
        public override ExternalRequestBase ConvertToExternalRequest(ExecuteTransactionReq internalRequest, MessageFormat format)
        {
            IsoMessage request = new IsoMessage();

            // MessageTypeID is a string, so the first three branches match it as text. The last
            // two parse it as a decimal integer, which throws FormatException for a non-numeric ID
            // that missed the first three branches.
            if (internalRequest.MessageTypeID.ToString() == MessageTypeConstants.MT1200)
            {
                request = SaleOrRefundDRAVOLIN(internalRequest, format);
            }
            else if (internalRequest.MessageTypeID.ToString() == MessageTypeConstants.MT1420)
            {
                request = VoidDRAVOLIN(internalRequest, format);
            }
            else if (internalRequest.MessageTypeID == MessageTypeConstants.MT1100)
            {
                request = BalanceInquiryDRAVOLIN(internalRequest, format);
            }
            else if (int.Parse(internalRequest.MessageTypeID) == 1804)
            {
                request = NetworkMessageISO(internalRequest, format);
            }
            else if (int.Parse(internalRequest.MessageTypeID) == 1814)
            {
                request = NetworkMessageISOResponse(internalRequest, format);
            }
            // If no branch matched, request is still the blank IsoMessage created above, and it is
            // cleaned up and serialized as it is.
            request.CleanUpFields();

            // ISO holds the text form and MessageBuffer the bytes of the same message; both are
            // taken after cleanup.
            return new IsoMessageReq()
            {
                ISO = request.ToString(),
                MessageBuffer = request.GetBytes()
            };
        }

        /// <summary>
        /// This method converts an settlement model to an ISO object.
        /// </summary>
        /// <param name="settlement">The settlement model.</param>
        /// <param name="format">external message format.</param>
        public override IsoMessage ConvertSettlementModelToISO(SettlementModel settlement, MessageFormat format)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// This method uploads a batch of data to the host. used by host integration stand along applications.
        /// </summary>
        /// <param name="batchModel">The batch of data object.</param>
        public override BatchResponseModel SendBatchData(BatchUploadModel batchModel)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// This method uploads a single ISO message to the host.
        /// </summary>
        /// <param name="transaction">The ISO message.</param>
        /// <param name="format">external message format.</param>
        public override IsoMessage SendBatch(ExecuteTransactionReq transaction, MessageFormat format)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// This method converts an external response object to an internal response object.
        /// </summary>
        /// <param name="externalResponse">external response object.</param>
        /// <param name="internalResponse">internal response object.</param>
        public override void ConvertFromExternalResponse(ExternalResponseBase externalResponse, ExecuteTransactionRes internalResponse)
        {
            // The cast throws InvalidCastException if the response is not an IsoMessage. Each
            // field below is copied only when present, so a field missing from the response leaves
            // the internal response's earlier value untouched.
            IsoMessage response = (IsoMessage)externalResponse;
            internalResponse.MessageTypeID = response.TypeStr;

            // set ProcessingCode
            object pc = response.GetObjectValue(ISOFields.Field_003_ProcessingCode);
            if (pc != null)
            {
                // Restores leading zeros to six digits; for example, a value of 3000 becomes
                // 003000.
                internalResponse.ProcessingCode = pc.ToString().PadLeft(6, '0');
            }

            // set Amount
            object amount = response.GetObjectValue(ISOFields.Field_004_Amount);
            if (amount != null)
            {
                internalResponse.AmountTrxn = amount.ToString();
            }

            // set Date/Time
            object dtTrxn = response.GetObjectValue(ISOFields.Field_007_Date_Time);
            if (dtTrxn != null)
            {
                // Field 7 has no year, so the current year is put in front after the value is
                // left-padded to ten digits. For example, 315143022 becomes 0315143022 and is read
                // as month 03, day 15, 14:30:22. ParseExact throws FormatException on text that
                // does not fit this layout.
                internalResponse.DateTime = DateTime.ParseExact(DateTime.Now.Year.ToString() + dtTrxn.ToString().PadLeft(10, '0'), "yyyyMMddHHmmss", null);
            }


            object stan = response.GetObjectValue(ISOFields.Field_011_Trace_Audit_Number);
            if (stan != null)
            {
                internalResponse.SystemTraceNr = stan.ToString();
            }

            // set Date/Time local transaction
            object dtLocalTrxn = response.GetObjectValue(ISOFields.Field_012_Time_Local_Transaction);
            if (dtLocalTrxn != null)
            {
                internalResponse.DateTimeLocalTrxn = dtLocalTrxn.ToString();
            }

            object dateEffective = response.GetObjectValue(ISOFields.Field_013_Date_Effective);
            if (dateEffective != null)
            {
                internalResponse.DateEffective = Convert.ToString(dateEffective);
            }

            object posEntryMode = response.GetObjectValue(ISOFields.Field_022_POS_Entry_Mode_Code);
            if (posEntryMode != null)
            {
                internalResponse.POSEntryMode = Convert.ToString(posEntryMode);
            }


            object retrievalRefNr = response.GetObjectValue(ISOFields.Field_037_Retrieval_Reference_Number);
            if (retrievalRefNr != null)
            {
                internalResponse.RetrievalRefNr = retrievalRefNr.ToString();
                // The retrieval reference number also serves as the internal transaction number.
                internalResponse.TransactionNo = retrievalRefNr.ToString();
            }

            object currencyTrxn = response.GetObjectValue(ISOFields.Field_049_Trans_Currency_Code);
            if (currencyTrxn != null)
            {
                internalResponse.CurrencyCode = currencyTrxn.ToString();
            }

            object actionCode = response.GetObjectValue(ISOFields.Field_039_Response_Code);

            if (actionCode != null)
            {
                internalResponse.ActionCode = actionCode.ToString();
                // int.Parse throws if the code is not numeric. The lookup matches on the numeric
                // value, so the codes 0 and 00 find the same entry.
                var res = CacheManager.Instance.TransactionResponseList.FirstOrDefault(t => t.Code == int.Parse(internalResponse.ActionCode));

                // Only the exact text 0 with a known entry is mapped to the success action code,
                // which is written to both ActionCode and TxnResponseCode. For example, 00 finds
                // the same entry but takes the else branch, giving the message "Response: 00 - "
                // followed by the description.
                if(res != null && internalResponse.ActionCode == "0")
                {
                    internalResponse.Message = res.Description;
                    internalResponse.ActionCode = internalResponse.TxnResponseCode = MiGSConstants.SuccessActionCode;

                }
                else
                {
                    // For an unknown code the message stays empty, while ActionCode keeps the raw
                    // code.
                    internalResponse.Message = (res == null) ? "" : string.Format("Response: {0} - {1}", internalResponse.ActionCode,res.Description);
                }
            }

            object availableBalance = response.GetObjectValue(ISOFields.Field_102_Account_ID_1);
            if (availableBalance != null)
            {
                // The value of field 102 is stored as the available balance.
                internalResponse.AvailableBalance = availableBalance.ToString();
            }
            
        }

        /// <summary>
        /// Accepts every request; this adapter makes no terminal-to-merchant check.
        /// </summary>
        public override bool CheckTerminalWithMerchant(ExecuteTransactionReq request)
        {
            bool found = true;
            return found;
        }
        #endregion

        #region Private Methods
        #region Amex
        /// <summary>
        /// This method creates a Network Management ISO message based on the internal request message fields.
        /// </summary>
        /// <param name="transaction">The internal request object.</param>
        /// <param name="format">The preferred ISO message format.</param>
        private IsoMessage NetworkMessageISO(ExecuteTransactionReq transaction, MessageFormat format)
        {

            // Overwrites the request's DateTimeLocalTrxn with the current local time in
            // MMddHHmmss, so the caller sees the same value that goes into field 7.
            transaction.DateTimeLocalTrxn = DateTime.Now.ToString("MMddHHmmss");

            // The MTI text is parsed as hexadecimal, so 1804 becomes 0x1804 (6148), while the
            // dispatch above parsed the same text as decimal.
            IsoMessage request = MessageFactory.Instance.NewMessage(MessageFormat.DRAVOLIN, Convert.ToInt32(transaction.MessageTypeID, 16), true);
            MessageFactory.Instance.SetMessageFieldValue(request, ISOFields.Field_007_Date_Time, transaction.DateTimeLocalTrxn);
            MessageFactory.Instance.SetMessageFieldValue(request, ISOFields.Field_011_Trace_Audit_Number, transaction.SystemTraceNr);
            // Unlike the response builder, this request sets field 24 and leaves fields 28 and 39
            // unset.
            MessageFactory.Instance.SetMessageFieldValue(request, 24, "800");

            return request;
        }

        /// <summary>
        /// This method creates a Network Management ISO message based on the internal request message fields.
        /// </summary>
        /// <param name="transaction">The internal request object.</param>
        /// <param name="format">The preferred ISO message format.</param>
        private IsoMessage NetworkMessageISOResponse(ExecuteTransactionReq transaction, MessageFormat format)
        {
            transaction.DateTimeLocalTrxn = DateTime.Now.ToString("MMddHHmmss");

            IsoMessage request = MessageFactory.Instance.NewMessage(MessageFormat.DRAVOLIN, Convert.ToInt32(transaction.MessageTypeID, 16), true);
            MessageFactory.Instance.SetMessageFieldValue(request, ISOFields.Field_007_Date_Time, transaction.DateTimeLocalTrxn);
            MessageFactory.Instance.SetMessageFieldValue(request, ISOFields.Field_011_Trace_Audit_Number, transaction.SystemTraceNr);
            // Field 28 takes DateReconciliation as supplied, and field 39 carries 800; field 24 is
            // not set in the response.
            MessageFactory.Instance.SetMessageFieldValue(request, (ISOFields)28, transaction.DateReconciliation);
            MessageFactory.Instance.SetMessageFieldValue(request, ISOFields.Field_039_Response_Code, "800");
            return request;
        }

        /// <summary>
        /// This method creates a sale or refund ISO message based on the internal request message fields.
        /// </summary>
        /// <param name="transaction">The internal request object.</param>
        /// <param name="format">The preferred ISO message format.</param>
        private IsoMessage SaleOrRefundDRAVOLIN(ExecuteTransactionReq transaction, MessageFormat format)
        {
            // The channel-wide 3DS enforcement flag and the per-request Disable3DS flag are
            // checked before anything is built. Either failing check throws the same business
            // exception, so no message is produced.
            if (!MerchantChannel.Enforce3DSecure)
            {
                throw new SOLRANEXBusinessException("Merchant Not Enabled For Secure Transactions (3DS)", true);
            }

            if (transaction.Disable3DS)
            {
                throw new SOLRANEXBusinessException("Merchant Not Enabled For Secure Transactions (3DS)", true);
            }
            
            // Uses the current time when there is no original transaction date. Every date field,
            // and any generated retrieval reference, comes from this one value.
            DateTime dtOrig = transaction.OrgTranDate ?? DateTime.Now;

            string strDateTimeLocalTrxn = dtOrig.ToString("yyMMddHHmmss");
            string strDateLocalTrxn = dtOrig.ToString("MMdd");
            // Normalizes the trace number to six characters and writes it back onto the request:
            // 123 becomes 000123, and 12345678 is cut to 123456. A null or blank value is left as
            // it is.
            if (!string.IsNullOrWhiteSpace(transaction.SystemTraceNr) && transaction.SystemTraceNr.Length != 6)
            {
                transaction.SystemTraceNr = transaction.SystemTraceNr.Length < 6 ? transaction.SystemTraceNr.PadLeft(6, '0') : transaction.SystemTraceNr.Substring(0, 6);
            }

            IsoMessage request = MessageFactory.Instance.NewMessage(MessageFormat.DRAVOLIN, Convert.ToInt32(transaction.MessageTypeID, 16), true);
            // The PAN is sent with the literal 10 in front of it.
            MessageFactory.Instance.SetMessageFieldValue(request, ISOFields.Field_002_PAN, "10" + transaction.PAN);
            MessageFactory.Instance.SetMessageFieldValue(request, ISOFields.Field_003_ProcessingCode, transaction.ProcessingCode);
            // The amount is left-padded with zeros to 12 characters, so 1500 becomes 000000001500.
            // A longer string is not truncated, and a null amount throws.
            MessageFactory.Instance.SetMessageFieldValue(request, ISOFields.Field_004_Amount, transaction.AmountTrxn.PadLeft(12, '0'));

            // Fields 7, 12 and 28 are all cut from dtOrig, in the MMddHHmmss, yyMMddHHmmss and
            // yyMMdd layouts.
            MessageFactory.Instance.SetMessageFieldValue(request, (ISOFields)7, dtOrig.ToString("MMddHHmmss"));
            MessageFactory.Instance.SetMessageFieldValue(request, (ISOFields)11, transaction.SystemTraceNr);
            MessageFactory.Instance.SetMessageFieldValue(request, (ISOFields)12, strDateTimeLocalTrxn);

            MessageFactory.Instance.SetMessageFieldValue(request, (ISOFields)14, transaction.DateExpiration);
            
            // The transaction currency code goes into both field 19 and field 49.
            MessageFactory.Instance.SetMessageFieldValue(request, (ISOFields)19, transaction.CurrencyCodeTrxn);

            MessageFactory.Instance.SetMessageFieldValue(request, (ISOFields)22, "1S0050TS00  ");
            MessageFactory.Instance.SetMessageFieldValue(request, 24, "200");
            MessageFactory.Instance.SetMessageFieldValue(request, (ISOFields)26, transaction.CardAcceptorBusinessCode);

            MessageFactory.Instance.SetMessageFieldValue(request, (ISOFields)28, dtOrig.ToString("yyMMdd"));



            // set Field 032 
            string merchantCatCode = TransactionTerminal.TerminalTypeId == 103 ? "06363636" : "06373737";
            // The field 32 value depends only on whether the terminal type ID is 103. The void and
            // balance inquiry builders repeat the same choice and reuse the value in their own
            // fields.
            MessageFactory.Instance.SetMessageFieldValue(request, (ISOFields)32, merchantCatCode);

            if (string.IsNullOrWhiteSpace(transaction.RetrievalRefNr))
            {
                // When no retrieval reference is supplied, one is built and saved on the request.
                // It is the last digit of the year, the three-digit day of year, the two-digit
                // hour and the trace number. For example, year digit 4, day 45, hour 09 and trace
                // 000123 give 404509000123.
                transaction.RetrievalRefNr = $"{dtOrig.Year % 10}{dtOrig.DayOfYear:D3}{dtOrig:HH}{transaction.SystemTraceNr:D6}";
            }

            // Left-padding to 12 fills a generated reference whose trace number was short or
            // missing. Longer references pass through uncut.
            MessageFactory.Instance.SetMessageFieldValue(request, (ISOFields)37, transaction.RetrievalRefNr.PadLeft(12, '0'));            
            // The terminal ID is space-padded on the right to 8 characters and the acquirer ID to
            // 15. A null value throws NullReferenceException.
            MessageFactory.Instance.SetMessageFieldValue(request, (ISOFields)41, transaction.AcquirerTerminalId.PadRight(8, ' '));
            MessageFactory.Instance.SetMessageFieldValue(request, (ISOFields)42, transaction.AcquiringInstID.PadRight(15, ' '));
            // After the prefix the merchant name takes exactly 40 characters: longer names are
            // cut, and shorter ones are right-aligned with leading spaces. A null name throws.
            MessageFactory.Instance.SetMessageFieldValue(request, (ISOFields)43, HexConverter.HexToAsciiString("28") + ((transaction.MerchantName.Length > 40) ? transaction.MerchantName.Substring(0, 40) : transaction.MerchantName.PadLeft(40, ' ')));
            
            // Field 48 carries the string from GetTokens, which can also throw if the verification
            // token is not valid Base64.
            MessageFactory.Instance.SetMessageFieldValue(request, (ISOFields)48, GetTokens(transaction));
            MessageFactory.Instance.SetMessageFieldValue(request, (ISOFields)49, transaction.CurrencyCodeTrxn);

            return request;
        }

        /// <summary>
        /// Builds the field 48 content: a CVV block that is always present, followed by a
        /// verification-token block only when the channel enforces 3DS and a token is supplied.
        /// </summary>
        private string GetTokens(ExecuteTransactionReq transaction)
        {
            if (transaction.cvv2 == null)
            {
                // A null CVV is replaced on the request itself, so afterwards it is empty rather
                // than null.
                transaction.cvv2 = string.Empty;
            }
            // Right-aligns the CVV in three characters. For example, 45 gives a space followed by
            // 45, making the block 00923, a space, then 45. An empty CVV gives three spaces.
            string cb = transaction.cvv2.PadLeft(3, ' ');
            string tagT2 = "00" + "92" + "3" + cb;
            string tagT3 = string.Empty;
            string motoFlag = transaction.MotoFlag;

            if (MerchantChannel.Enforce3DSecure && !string.IsNullOrWhiteSpace(transaction.vpc_VerToken))
            {
                try
                {
                    // Decodes the token only to check that it is valid Base64. The decoded bytes
                    // are thrown away, and the raw token text is what gets sent.
                    Convert.FromBase64String(transaction.vpc_VerToken);
                }
                catch
                {
                    throw new SOLRANEXSystemException("Invalid VerToken");
                }
                // The token is right-padded with spaces to 32 characters; a longer token is not
                // shortened.
                tagT3 = "C01" + "212" + "C01" + "332" + transaction.vpc_VerToken.PadRight(32, ' ');
            }

            return tagT2 + tagT3;
        }

        /// <summary>
        /// This method creates a void ISO message based on the internal request message fields.
        /// </summary>
        /// <param name="transaction">The internal request object.</param>
        /// <param name="format">The preferred ISO message format.</param>
        private IsoMessage VoidDRAVOLIN(ExecuteTransactionReq transaction, MessageFormat format)
        {
            #region Common
            // Follows the sale builder's rules for dates, trace number, retrieval reference and
            // field 32, with these differences: no 3DS checks, processing code 000000, no expiry
            // date and no field 48. It adds the amount again in field 30 and the original-data
            // field 56.
            DateTime dtOrig = transaction.OrgTranDate ?? DateTime.Now;

            string strDateTimeLocalTrxn = dtOrig.ToString("yyMMddHHmmss");
            string strDateLocalTrxn = dtOrig.ToString("MMdd");
            if (!string.IsNullOrWhiteSpace(transaction.SystemTraceNr) && transaction.SystemTraceNr.Length != 6)
            {
                transaction.SystemTraceNr = transaction.SystemTraceNr.Length < 6 ? transaction.SystemTraceNr.PadLeft(6, '0') : transaction.SystemTraceNr.Substring(0, 6);
            }

            IsoMessage request = MessageFactory.Instance.NewMessage(MessageFormat.DRAVOLIN, Convert.ToInt32(transaction.MessageTypeID, 16), true);
            MessageFactory.Instance.SetMessageFieldValue(request, ISOFields.Field_002_PAN, "10" + transaction.PAN);
            MessageFactory.Instance.SetMessageFieldValue(request, ISOFields.Field_003_ProcessingCode, "000000");
            
            MessageFactory.Instance.SetMessageFieldValue(request, ISOFields.Field_004_Amount, transaction.AmountTrxn.PadLeft(12, '0'));

            MessageFactory.Instance.SetMessageFieldValue(request, (ISOFields)7, dtOrig.ToString("MMddHHmmss"));
            MessageFactory.Instance.SetMessageFieldValue(request, (ISOFields)11, transaction.SystemTraceNr);
            MessageFactory.Instance.SetMessageFieldValue(request, (ISOFields)12, strDateTimeLocalTrxn);

            MessageFactory.Instance.SetMessageFieldValue(request, (ISOFields)19, transaction.CurrencyCodeTrxn);

            MessageFactory.Instance.SetMessageFieldValue(request, (ISOFields)22, "0S0050T900  ");
            MessageFactory.Instance.SetMessageFieldValue(request, 24, "400");
            MessageFactory.Instance.SetMessageFieldValue(request, (ISOFields)26, transaction.CardAcceptorBusinessCode);

            MessageFactory.Instance.SetMessageFieldValue(request, (ISOFields)28, dtOrig.ToString("yyMMdd"));
            // Field 30 repeats the transaction amount with the same 12-character zero padding as
            // field 4.
            MessageFactory.Instance.SetMessageFieldValue(request, 30, transaction.AmountTrxn.PadLeft(12, '0'));



            // set Field 032 
            string merchantCatCode = TransactionTerminal.TerminalTypeId == 103 ? "06363636" : "06373737";
            MessageFactory.Instance.SetMessageFieldValue(request, (ISOFields)32, merchantCatCode);

            if (string.IsNullOrWhiteSpace(transaction.RetrievalRefNr))
            {
                transaction.RetrievalRefNr = $"{dtOrig.Year % 10}{dtOrig.DayOfYear:D3}{dtOrig:HH}{transaction.SystemTraceNr:D6}";
            }
            MessageFactory.Instance.SetMessageFieldValue(request, (ISOFields)37, transaction.RetrievalRefNr.PadLeft(12, '0'));

            // set Acquirer Terminal ID
            MessageFactory.Instance.SetMessageFieldValue(request, (ISOFields)41, transaction.AcquirerTerminalId.PadRight(8, ' '));

            // set Acquirer ID
            MessageFactory.Instance.SetMessageFieldValue(request, (ISOFields)42, transaction.AcquiringInstID.PadRight(15, ' '));

            // set Merchant Name, City and State
            MessageFactory.Instance.SetMessageFieldValue(request, (ISOFields)43, HexConverter.HexToAsciiString("28") + ((transaction.MerchantName.Length > 40) ? transaction.MerchantName.Substring(0, 40) : transaction.MerchantName.PadLeft(40, ' ')));
            MessageFactory.Instance.SetMessageFieldValue(request, (ISOFields)49, transaction.CurrencyCodeTrxn);

            // set original data elements
            string originalData = string.Format("{0}{1}{2}{3}00", "1200", transaction.SystemTraceNr, transaction.DateTimeLocalTrxn, merchantCatCode);
            // Field 56 is 20 followed by 1200, the normalized trace number, the request's
            // DateTimeLocalTrxn as supplied (not dtOrig), the field 32 value, and then 00. A null
            // DateTimeLocalTrxn simply contributes nothing to the string.
            MessageFactory.Instance.SetMessageFieldValue(request, 56, "20" + originalData);
            #endregion

            return request;
        }

        /// <summary>
        /// This method creates a Balance Inquiry ISO message based on the internal request message fields.
        /// </summary>
        /// <param name="transaction">The internal request object.</param>
        /// <param name="format">The preferred ISO message format.</param>
        private IsoMessage BalanceInquiryDRAVOLIN(ExecuteTransactionReq transaction, MessageFormat format)
        {
            #region Common

            // Always uses the current time and ignores OrgTranDate, so every date field and any
            // generated retrieval reference reflect the moment of sending.
            DateTime dtOrig = DateTime.Now;

            string strDateTimeLocalTrxn = dtOrig.ToString("yyMMddHHmmss");
            string strDateLocalTrxn = dtOrig.ToString("MMdd");
            if (!string.IsNullOrWhiteSpace(transaction.SystemTraceNr) && transaction.SystemTraceNr.Length != 6)
            {
                transaction.SystemTraceNr = transaction.SystemTraceNr.Length < 6 ? transaction.SystemTraceNr.PadLeft(6, '0') : transaction.SystemTraceNr.Substring(0, 6);
            }

            IsoMessage request = MessageFactory.Instance.NewMessage(MessageFormat.DRAVOLIN, Convert.ToInt32(transaction.MessageTypeID, 16), true);
            MessageFactory.Instance.SetMessageFieldValue(request, ISOFields.Field_002_PAN, "10" + transaction.PAN); 
            // The processing code 300000 and the all-zero amount are fixed, while the card expiry
            // date is still sent in field 14.
            MessageFactory.Instance.SetMessageFieldValue(request, ISOFields.Field_003_ProcessingCode, "300000");

            MessageFactory.Instance.SetMessageFieldValue(request, ISOFields.Field_004_Amount, "000000000000");

            MessageFactory.Instance.SetMessageFieldValue(request, (ISOFields)7, dtOrig.ToString("MMddHHmmss"));
            MessageFactory.Instance.SetMessageFieldValue(request, (ISOFields)11, transaction.SystemTraceNr);
            MessageFactory.Instance.SetMessageFieldValue(request, (ISOFields)12, strDateTimeLocalTrxn);

            MessageFactory.Instance.SetMessageFieldValue(request, (ISOFields)14, transaction.DateExpiration);

            MessageFactory.Instance.SetMessageFieldValue(request, (ISOFields)19, transaction.CurrencyCodeTrxn);

            MessageFactory.Instance.SetMessageFieldValue(request, (ISOFields)22, "0S0050T900  ");
            // Field 24 is 100 here, compared with 200 for sale, 400 for void and 800 for the
            // network request.
            MessageFactory.Instance.SetMessageFieldValue(request, 24, "100");
            MessageFactory.Instance.SetMessageFieldValue(request, (ISOFields)26, transaction.CardAcceptorBusinessCode);

            MessageFactory.Instance.SetMessageFieldValue(request, (ISOFields)28, dtOrig.ToString("yyMMdd"));



            // set Field 032 
            string merchantCatCode = TransactionTerminal.TerminalTypeId == 103 ? "06363636" : "06373737";
            MessageFactory.Instance.SetMessageFieldValue(request, (ISOFields)32, merchantCatCode);

            if (string.IsNullOrWhiteSpace(transaction.RetrievalRefNr))
            {
                transaction.RetrievalRefNr = $"{dtOrig.Year % 10}{dtOrig.DayOfYear:D3}{dtOrig:HH}{transaction.SystemTraceNr:D6}";
            }
            MessageFactory.Instance.SetMessageFieldValue(request, (ISOFields)37, transaction.RetrievalRefNr.PadLeft(12, '0'));

            // set Acquirer Terminal ID
            MessageFactory.Instance.SetMessageFieldValue(request, (ISOFields)41, transaction.AcquirerTerminalId.PadRight(8, ' '));

            // set Acquirer ID
            MessageFactory.Instance.SetMessageFieldValue(request, (ISOFields)42, transaction.AcquiringInstID.PadRight(15, ' '));

            // Merchant Name
            MessageFactory.Instance.SetMessageFieldValue(request, (ISOFields)43, HexConverter.HexToAsciiString("28") + ((transaction.MerchantName.Length > 40) ? transaction.MerchantName.Substring(0, 40) : transaction.MerchantName.PadLeft(40, ' ')));
            MessageFactory.Instance.SetMessageFieldValue(request, (ISOFields)49, transaction.CurrencyCodeTrxn);
            #endregion
            return request;
        }
        #endregion
        #endregion
        #region CYDAREL Methods
        /// <summary>
        /// This method converts an external response to an internal response.
        /// </summary>
        /// <param name="externalResponse">The external response.</param>
        /// <param name="internalResponse">The internal response.</param>
        public override void ConvertFromExternalResponse(ExecuteCYDARELTransactionRes externalResponse, CYDARELRes internalResponse)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// This method generates the SMS template of a transaction; this adapter has none.
        /// </summary>
        /// <param name="exRequest">The external request.</param>
        /// <param name="exResponse">The external response.</param>
        public override SMSModel GenerateSMSTemplate(ExecuteTransactionReq inRequest, ExecuteTransactionRes inResponse, ExternalRequestBase exRequest, ExternalResponseBase exResponse, long? bankId)
        {
            // Returns null, so no SMS template is produced for transactions sent through this
            // adapter.
            return null;
        }
        #endregion
    }
}
