/*
 * Turns internal payment requests into ISO 8583 (1993 layout) messages for one host, builds that
 * host's settlement messages, and maps host replies back onto internal response objects.
 * ConvertToExternalRequest first runs CheckEntryMode, which rewrites the request in place (PAN,
 * track 2, card data) according to the POS entry mode. It then fills the message fields and a
 * private sub-field. For chip sales it adds field 55 from the tags listed in ALlowedEMVTags. Last,
 * calucalateLength prefixes the header with the message length. ConvertFromExternalResponse reads
 * back whatever fields are present and converts the host action code through MapResponceCode and
 * the cached response list.
 */
using Common.Constants;
using Common.Exceptions;
using Common.Message.CubeMessages;
using Common.Message.IntegrationMessages;
using Framework.Manager;
using Newtonsoft.Json;
using SOLRANEX.Adapters;
using SOLRANEX.DBHelper;
using SOLRANEX.HostsCommunicatorEngine;
using SOLRANEX.ISOEngine;
using SOLRANEX.TLVParser;
using SOLRANEX.Utilities;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SOLRANEX.Adapters
{
    /// <summary>
    /// Adapter for one host, built on ISOMessagesAdapter; the members IsWebRequest,
    /// MerchantChannel, LogException and GetEncryptionKeysFromHost used below come from that base.
    /// </summary>
    public class SYRINEXMessagesAdapter : ISOMessagesAdapter
    {
        public override ExternalRequestBase ConvertToExternalRequest(ExecuteTransactionReq transaction, MessageFormat format)
        {
            // Mutates the request in place, so the returned reference is not needed; it must run
            // before any field is set, because it may replace PAN and Track2Data.
            CheckEntryMode(transaction);

            // The message type is parsed as hex, so "1200" becomes 0x1200; this happens before the
            // padding below, which only affects the string kept on the request.
            var reqMessage = MessageFactory.Instance.NewMessage(ISOEngineConstants.ISO8583v1993Index, Convert.ToInt32(transaction.MessageTypeID, 16));
            // Padding to four characters lets the comparisons with the MT1200 and MT1400 constants
            // below match short inputs such as "200".
            transaction.MessageTypeID = transaction.MessageTypeID.PadLeft(4, '0');
            // Forced on every request, so the reconciliation field further down is always sent.
            transaction.ReconciliationIndicator = "001";

            // A request that carries an original transaction date (for example a reversal) reuses
            // it, so its date fields match the original; otherwise the current local time is used.
            DateTime requestDate = transaction.OrgTranDate.HasValue ? transaction.OrgTranDate.Value : DateTime.Now;
            var date = requestDate.ToString("MMddHHmmss");
            var time = requestDate.ToString("yyMMddHHmmss");

            // Normalises the trace number to exactly six characters: "123" becomes "000123", and
            // "1234567" is cut to "123456"; a blank value is left as it is.
            if (!String.IsNullOrWhiteSpace(transaction.SystemTraceNr) && transaction.SystemTraceNr.Length != 6)
            {
                transaction.SystemTraceNr = transaction.SystemTraceNr.Length < 6 ?
                     transaction.SystemTraceNr.PadLeft(6, '0') :
                     transaction.SystemTraceNr.Substring(0, 6);
            }

            // Private buffer: two characters decoded from hex 8000, then the terminal ID
            // space-padded to 8, then the trace number, then five spaces. With a 6-character trace
            // number and a terminal ID of up to 8 characters, this is 21 characters long.
            string privateBuffer = HexConverter.HexToAsciiString("8000") + transaction.AcquirerTerminalId.PadRight(8, ' ') + transaction.SystemTraceNr + "     " ;
            // Wraps the buffer as a tag decoded from hex f0, followed by a two-character length
            // and the buffer itself; for the 21-character case the length is the hex pair "0015".
            string PrivateA = HexConverter.HexToAsciiString("f0") + HexConverter.HexToAsciiString(privateBuffer.Length.ToString("X").PadLeft(4, '0')) + privateBuffer;

            MessageFactory.Instance.SetMessageFieldValue(reqMessage, ISOFields.PAN, transaction.PAN);

            // Only 1200 messages send the request's own processing code; every other type,
            // reversals included, sends the constant code instead.
            if (transaction.MessageTypeID == MessageTypeConstants.MT1200)
            {
                MessageFactory.Instance.SetMessageFieldValue(reqMessage, ISOFields.ProcessingCode, transaction.ProcessingCode);
            } else
            {
                MessageFactory.Instance.SetMessageFieldValue(reqMessage, ISOFields.ProcessingCode, ProcessingCodeConstants.PC000000);
            }

            MessageFactory.Instance.SetMessageFieldValue(reqMessage, ISOFields.TrxnAmount, transaction.AmountTrxn.PadLeft(12, '0'));
            MessageFactory.Instance.SetMessageFieldValue(reqMessage, ISOFields.SystemDateTimeGmt, date);
            MessageFactory.Instance.SetMessageFieldValue(reqMessage, ISOFields.STAN, transaction.SystemTraceNr);
            MessageFactory.Instance.SetMessageFieldValue(reqMessage, ISOFields.LocalTxnTime, time);

            if (!String.IsNullOrWhiteSpace(transaction.DateExpiration))
            {
                MessageFactory.Instance.SetMessageFieldValue(reqMessage, ISOFields.DateExpiration, transaction.DateExpiration);
            }

            if (!String.IsNullOrWhiteSpace(transaction.POSEntryMode))
            {
                // The entry mode is padded to three digits before the first two are taken, so "51"
                // becomes "051", which starts with "05" and selects the chip case with its fixed
                // replacement value.
                if (transaction.POSEntryMode.PadLeft(3, '0').Substring(0, 2) != "05")
                {
                    MessageFactory.Instance.SetMessageFieldValue(reqMessage, ISOFields.POSEntryMode, transaction.POSEntryMode);
                }
                else
                {
                    MessageFactory.Instance.SetMessageFieldValue(reqMessage, ISOFields.POSEntryMode, "560101511346101");
                }
            }
            // NII
            if (transaction.MessageTypeID == MessageTypeConstants.MT1200)
            {
                MessageFactory.Instance.SetMessageFieldValue(reqMessage, 24, "200");
            }
            
            if (!String.IsNullOrWhiteSpace(transaction.ReconciliationIndicator))
            {
                MessageFactory.Instance.SetMessageFieldValue(reqMessage, ISOFields.ReconciliationIndicatorMain, transaction.ReconciliationIndicator);
            }

            if (!String.IsNullOrWhiteSpace(transaction.Track2Data))
            {
                MessageFactory.Instance.SetMessageFieldValue(reqMessage, ISOFields.TrackIIData, transaction.Track2Data);
            }
            if (String.IsNullOrWhiteSpace(transaction.RetrievalRefNr))
            {
                // Builds a retrieval reference from the last digit of the year, the zero-padded
                // day of the year, the hour and the trace number. The trace number is a string, so
                // the D6 specifier has no effect on it. For example, year digit 4, day 65, hour 14
                // and trace "000123" give "406514000123".
                transaction.RetrievalRefNr = string.Format("{0}{1:D3}{2:HH}{3:D6}", requestDate.Year % 10, requestDate.DayOfYear, requestDate, transaction.SystemTraceNr);
            }

            // Left-padding keeps a supplied reference that is shorter than 12 characters at the
            // field width of 12.
            MessageFactory.Instance.SetMessageFieldValue(reqMessage, ISOFields.RetrievalRefNr, transaction.RetrievalRefNr.PadLeft(12,'0'));
            MessageFactory.Instance.SetMessageFieldValue(reqMessage, ISOFields.AcquirerTerminalId, transaction.AcquirerTerminalId.PadRight(8, ' '));
            MessageFactory.Instance.SetMessageFieldValue(reqMessage, ISOFields.AcquiringInstID, transaction.AcquiringInstID.PadRight(15, ' '));
            // The true flag is passed here and for field 55, but not for field 56; the exact
            // effect belongs to MessageFactory.
            MessageFactory.Instance.SetMessageFieldValue(reqMessage, ISOFields.AddRespData, PrivateA, true);
            MessageFactory.Instance.SetMessageFieldValue(reqMessage, ISOFields.CurrencyCodeTrxn, transaction.CurrencyCodeTrxn.PadLeft(3, '0'));

            EMVInfoWrapper emvInfo = new EMVInfoPlainWrapper();
            // EMV data is sent only on 1200 messages; for chip entry, CheckEntryMode has already
            // required the chip data to be present.
            if (transaction.MessageTypeID == MessageTypeConstants.MT1200 && transaction.ICCardSystemRelatedData != null)
            {
                emvInfo.LoadData(transaction.ICCardSystemRelatedData);
                // Copies the card details read from the chip onto the request, where they are
                // available to later processing.
                transaction.CardHolderName = emvInfo.CardHolderName;
                transaction.ApplicationID = emvInfo.ApplicationID;
                transaction.ApplicationName = emvInfo.ApplicationName;
                transaction.ApplicationLabel = emvInfo.ApplicationLabel;
                transaction.SignatureRequired = emvInfo.SignatureRequired;


                string emvData = "";
                
                string privateb = "FF20";
                // Keeps only the TLVs whose tag is in ALlowedEMVTags and joins their upper-case
                // hex forms in the order the wrapper extracted them.
                emvInfo.ExtractedTLVList
                    .Where(e => ALlowedEMVTags.Contains(e.TagInt))
                    .ToList()
                    .ForEach(v => { emvData += v.ToString().ToUpper(); });
                                
                
                // The length is counted in bytes, so every two hex characters count as one byte.
                int emvDataLen = (emvData.Length / 2);
                // BER long-form length: up to 255 bytes uses 81 plus one length byte, so 200 bytes
                // gives "81C8"; anything longer uses 82 plus two bytes, so 300 bytes gives
                // "82012C". An empty tag list still produces "8100".
                if (emvDataLen <= 255)
                {
                    privateb += "81" + emvDataLen.ToString("X").PadLeft(2, '0');
                }
                else
                {
                    privateb += "82" + emvDataLen.ToString("X").PadLeft(4, '0');
                }
                privateb += emvData;


                // The constructed FF20 template is converted from hex into characters before it is
                // stored in field 55.
                MessageFactory.Instance.SetMessageFieldValue(reqMessage, 55, HexConverter.HexToAsciiString(privateb), true);
            }

           
            // Reversal
            if (transaction.MessageTypeID == MessageTypeConstants.MT1400)
            {
                // Original data elements: the 1200 type, the trace number and the MMddHHmmss date.
                // When OrgTranDate is supplied, these refer to the original sale.
                MessageFactory.Instance.SetMessageFieldValue(reqMessage, 56, MessageTypeConstants.MT1200 + transaction.SystemTraceNr + date, false);
            }
            
            // Fields are cleaned up first so that the length header is computed on the final
            // message text.
            reqMessage.CleanUpFields();
            reqMessage = calucalateLength(reqMessage);

            return new IsoMessageReq()
            {
                ISO = reqMessage.ToString(),
                MessageBuffer = reqMessage.GetBytes()
            };
        }

        /// <summary>
        /// Works out the length of the message text as four upper-case hex digits; for example, 300
        /// characters gives "012C". It puts that value, followed by a backslash, in front of the
        /// existing header and returns the same message object.
        /// </summary>
        private IsoMessage calucalateLength(IsoMessage message)
        {
            var noOfOctet = message.ToString().Length.ToString("X").PadLeft(4, '0');
            message.IsoHeader = HexStringToString(noOfOctet) + @"\" + message.IsoHeader;
            return message;
        }

        private string HexStringToString(string hexString)
        {
            // Rejects a null string or one of odd length with ArgumentException; otherwise it
            // appends each two-character pair in order.
            if (hexString == null || (hexString.Length & 1) == 1)
            {
                throw new ArgumentException();
            }
            var sb = new StringBuilder();
            for (var i = 0; i < hexString.Length; i += 2)
            {
                string hexChar = hexString.Substring(i, 2);
                sb.Append(hexChar);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Normalises card data by entry mode. Web requests and requests with a blank entry mode
        /// pass through unchanged. The mode is padded to three digits and its first two digits
        /// choose the case.
        /// </summary>
        private ExecuteTransactionReq CheckEntryMode(ExecuteTransactionReq transaction)
        {
            if (IsWebRequest)
            {
                return transaction;
            }
            if (string.IsNullOrWhiteSpace(transaction.POSEntryMode))
            {
                return transaction;
            }
            switch (transaction.POSEntryMode.PadLeft(3, '0').Substring(0, 2))
            {
                case "01":// Manual
                    break;
                case "02":// Swipped without chip
                case "80":// fall back to swipe
                    // Track 2 holds the PAN before '=', so ";1234=5678?" gives the PAN "1234" and
                    // the track "1234=5678". These cases need Track2Data to be present.
                    transaction.PAN = transaction.Track2Data.Split('=')[0].TrimStart(';');
                    transaction.Track2Data = transaction.Track2Data.TrimStart(';').TrimEnd('?') ;
                    break;
                case "05":// Swipped with chip
                    transaction.TerminalInputCapability = "CHIP";
                    var emvSwipeCreditData = new EMVInfoPlainWrapper();
                    // Chip entry cannot continue without the chip data, because the card details
                    // and sequence number are read from it.
                    if (transaction.ICCardSystemRelatedData == null)
                    {
                        throw new SOLRANEXSystemException("ICCardSystemRelatedData Is empty");
                    }
                    emvSwipeCreditData.LoadData(transaction.ICCardSystemRelatedData);

                    transaction.CardHolderName = emvSwipeCreditData.CardHolderName;
                    transaction.ApplicationID = emvSwipeCreditData.ApplicationID;
                    transaction.ApplicationName = emvSwipeCreditData.ApplicationName;
                    transaction.ApplicationLabel = emvSwipeCreditData.ApplicationLabel;
                    transaction.SignatureRequired = emvSwipeCreditData.SignatureRequired;
                    // A sequence number from the chip is padded to three digits. If there is none,
                    // any value already on the request is kept, and the default constant is used
                    // only when the request also has none.
                    if (!String.IsNullOrWhiteSpace(emvSwipeCreditData.CardSeqNum))
                    {
                        transaction.CardSequenceNr = emvSwipeCreditData.CardSeqNum;
                        transaction.CardSequenceNr = transaction.CardSequenceNr.PadLeft(3, '0');
                    }
                    if (string.IsNullOrWhiteSpace(transaction.CardSequenceNr))
                    {
                        transaction.CardSequenceNr = MiGSConstants.CardSeqNumDefault;
                    }
                    transaction.PAN = transaction.Track2Data.Split('=')[0].TrimStart(';');
                    transaction.Track2Data = $"{transaction.Track2Data.TrimStart(';').TrimEnd('?')}";
                    break;
                default:
                    // Any other two-digit prefix is refused, which also stops
                    // ConvertToExternalRequest before a message is built.
                    throw new SOLRANEXSystemException("Unkown POS Entry Mode " + transaction.POSEntryMode);

            }
            return transaction;
        }
        /// <summary>
        /// Builds a token string: a fixed prefix plus the CVV2 left-padded with spaces to three
        /// characters, where a null CVV2 counts as empty. When the merchant channel enforces 3-D
        /// Secure and a verification token is present, a second token is added.
        /// </summary>
        private string GetTokens(ExecuteTransactionReq transaction)
        {
            if (transaction.cvv2 == null)
            {
                transaction.cvv2 = string.Empty;
            }
            // cvv2
            var TagC0 = "00923" + transaction.cvv2.PadLeft(3, ' ');
            var TagC1ForVisa = string.Empty;
            if (MerchantChannel.Enforce3DSecure && !String.IsNullOrWhiteSpace(transaction.vpc_VerToken))
            {
                try
                {
                    // The token only has to decode as Base64; any decode failure becomes a
                    // SOLRANEXSystemException.
                    Convert.FromBase64String(transaction.vpc_VerToken);
                }
                catch
                {
                    throw new SOLRANEXSystemException("Invalid VerToken");
                }
                // The token is right-padded with spaces to 32 characters after a fixed prefix.
                TagC1ForVisa = "C01212C01332" + transaction.vpc_VerToken.PadRight(32, ' ');
            }
            return TagC0 + TagC1ForVisa;
        }
        /// <summary>
        /// Decrypts the request's PIN key with the host's encryption keys, then 3DES-encrypts the
        /// chip's online PIN block with that plain key. Any failure is logged and thrown again.
        /// </summary>
        private string EncryptPIN(ExecuteTransactionReq transaction, EMVInfoWrapper swipeEmvData)
        {
            try
            {
                //Decrypt the PINKey
                var plainPInKey = DUKPKey.DUKPTDecrypter.Dcrypt3DES(GetEncryptionKeysFromHost(transaction), transaction.PINKey);
                LogManager.LogMessage("set online PIN", 18);
                return DUKPKey.DUKPTDecrypter.Encrypt3DES(swipeEmvData.OnlinePinBlock, plainPInKey);
            }
            catch (Exception ex)
            {
                LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Builds a settlement message. Batch totals must be present and at least 105 characters
        /// long, or a SOLRANEXSystemException is thrown. The identifiers are left-padded with '0',
        /// and no length header is added here.
        /// </summary>
        public override IsoMessage ConvertSettlementModelToISO(SettlementModel settlement, MessageFormat format)
        {
            if (settlement.BatchTotals == null || settlement.BatchTotals.Length < 105)
                throw new SOLRANEXSystemException("Invalid Settlement Totals Length");

            var sysMessage = MessageFactory.Instance.NewMessage(ISOEngineConstants.ISO8583v1993Index, Convert.ToInt32(settlement.MessageTypeID, 16));
            MessageFactory.Instance.SetMessageFieldValue(sysMessage, ISOFields.ProcessingCode, settlement.ProcessingCode.PadLeft(6, '0'));
            MessageFactory.Instance.SetMessageFieldValue(sysMessage, ISOFields.STAN, settlement.STAN.PadLeft(6, '0'));
            MessageFactory.Instance.SetMessageFieldValue(sysMessage, ISOFields.NII, settlement.Acquirer.PadLeft(3, '0'));
            // Unlike the request path, where the terminal ID is padded on the right with spaces,
            // settlement pads it on the left with zeros.
            MessageFactory.Instance.SetMessageFieldValue(sysMessage, ISOFields.AcquirerTerminalId, settlement.TerminalID.PadLeft(8, '0'));
            MessageFactory.Instance.SetMessageFieldValue(sysMessage, ISOFields.AcquiringInstID, settlement.MerchantID.PadLeft(15, '0'));
            MessageFactory.Instance.SetMessageFieldValue(sysMessage, ISOFields.BatchNbr, settlement.BatchID.PadLeft(6, '0'));
            MessageFactory.Instance.SetMessageFieldValue(sysMessage, ISOFields.BatchTotals, settlement.BatchTotals);
            return sysMessage;
        }

        public override void ConvertFromExternalResponse(ExternalResponseBase externalResponse, ExecuteTransactionRes internalResponse)
        {
            // The response must be an IsoMessage; any other ExternalResponseBase makes this cast
            // throw InvalidCastException.
            var resMessage = (IsoMessage)externalResponse;
            internalResponse.MessageTypeID = resMessage.TypeStr;

            // Each field is copied only when the reply contains it, so absent fields keep whatever
            // the internal response already holds.
            var fieldValue = resMessage.GetObjectValue(ISOFields.ProcessingCode);
            if (fieldValue != null)
            {
                internalResponse.ProcessingCode = fieldValue.ToString().PadLeft(6, '0');
            }

            fieldValue = resMessage.GetObjectValue(ISOFields.TrxnAmount);
            if (fieldValue != null)
            {
                internalResponse.AmountTrxn = fieldValue.ToString();
            }

            fieldValue = resMessage.GetObjectValue(ISOFields.SystemDateTimeGmt);
            if (fieldValue != null)
            {
                // The field carries MMddHHmmss without a year, so the current year is put in
                // front; for example, "0305143000" becomes 14:30:00 on March 5 of the current
                // year.
                internalResponse.DateTime =  DateTime.ParseExact((DateTime.Now.Year.ToString() + fieldValue.ToString().PadLeft(10, '0')), "yyyyMMddHHmmss", null);
            }

            fieldValue = resMessage.GetObjectValue(ISOFields.STAN);
            if (fieldValue != null)
            {
                internalResponse.SystemTraceNr = fieldValue.ToString();
            }

            fieldValue = resMessage.GetObjectValue(ISOFields.LocalTxnTime);
            if (fieldValue != null)
            {
                internalResponse.DateTimeLocalTrxn = fieldValue.ToString();
            }

            fieldValue = resMessage.GetObjectValue(ISOFields.DateEffective);
            if (fieldValue != null)
            {
                internalResponse.DateEffective =  System.Convert.ToString(fieldValue);
            }

            fieldValue = resMessage.GetObjectValue(ISOFields.POSEntryMode);
            if (fieldValue != null)
            {
                internalResponse.POSEntryMode = System.Convert.ToString(fieldValue);
            }

            fieldValue = resMessage.GetObjectValue(ISOFields.RetrievalRefNr);
            if (fieldValue != null)
            {
                internalResponse.RetrievalRefNr = fieldValue.ToString();
                // The retrieval reference is also used as the transaction number.
                internalResponse.TransactionNo = fieldValue.ToString();
            }


            fieldValue = resMessage.GetObjectValue(ISOFields.CurrencyCodeTrxn);
            if (fieldValue != null)
            {
                internalResponse.CurrencyCode = fieldValue.ToString();
            }

            fieldValue = resMessage.GetObjectValue(ISOFields.TransRespCode);
            if (fieldValue != null)
            {
                internalResponse.ActionCode = Convert.ToString(resMessage.GetObjectValue(ISOFields.TransRespCode));
                try
                {
                    // Three-digit host codes are mapped to two-digit codes, for example "116" to
                    // "51"; a code with no mapping is kept as received.
                    var newRes = this.MapResponceCode(internalResponse.ActionCode);
                    if (string.IsNullOrEmpty(newRes))
                    {
                        newRes = internalResponse.ActionCode;
                    }
                    internalResponse.ActionCode = newRes;
                    internalResponse.TxnResponseCode = internalResponse.ActionCode;
                    // Int32.Parse turns "05" into 5, and that number is looked up in the cached
                    // response list; a code with no entry leaves the message empty.
                    var responce = CacheManager.Instance.TransactionResponseList.FirstOrDefault(t => t.Code == Int32.Parse(newRes));
                    internalResponse.Message = responce == null ? "" : responce.Description;
                    
                }
                catch (Exception ex)
                {
                    // Failures while mapping or parsing are only logged, so ActionCode may still
                    // hold the raw host code and TxnResponseCode may stay unset.
                    LogException(ex);
                }

            }
            
        }

        /// <summary>
        /// Rebuilds the lookup table on each call and returns an empty string for a code that is
        /// not in it, which the caller treats as "keep the original code".
        /// </summary>
        private string MapResponceCode(string code)
        {
            var dict = new Dictionary<string, string>();
            dict.Add("000", "00");
            dict.Add("107", "01");
            dict.Add("108", "02");
            dict.Add("109", "03");
            dict.Add("200", "04");
            dict.Add("100", "05");
            dict.Add("913", "06");
            dict.Add("207", "07");
            dict.Add("001", "08");
            dict.Add("923", "09");
            dict.Add("002", "10");
            dict.Add("003", "11");
            dict.Add("902", "12");
            dict.Add("110", "13");
            dict.Add("111", "14");
            dict.Add("908", "15");
            dict.Add("004", "16");
            dict.Add("903", "19");
            dict.Add("921", "21");
            dict.Add("909", "22");
            dict.Add("113", "23");
            dict.Add("301", "24");
            dict.Add("302", "25");
            dict.Add("308", "26");
            dict.Add("304", "27");
            dict.Add("305", "28");
            dict.Add("306", "29");
            dict.Add("904", "30");
            dict.Add("905", "31");
            dict.Add("201", "33");
            dict.Add("202", "34");
            dict.Add("203", "35");
            dict.Add("204", "36");
            dict.Add("205", "37");
            dict.Add("206", "38");
            dict.Add("114", "39");
            dict.Add("115", "40");
            dict.Add("208", "41");
            dict.Add("209", "43");
            dict.Add("116", "51");
            dict.Add("101", "54");
            dict.Add("117", "55");
            dict.Add("118", "56");
            dict.Add("119", "57");
            dict.Add("120", "58");
            dict.Add("102", "59");
            dict.Add("103", "60");
            dict.Add("121", "61");
            dict.Add("104", "62");
            dict.Add("122", "63");
            dict.Add("123", "65");
            dict.Add("105", "66");
            dict.Add("911", "68");
            dict.Add("106", "75");
            dict.Add("906", "90");
            dict.Add("907", "91");
            dict.Add("124", "93");
            dict.Add("915", "95");


            var res = string.Empty;
            if (dict.ContainsKey(code))
            {
                res = dict[code];
            }
            return res;
        }

        public override bool CheckTerminalWithMerchant(ExecuteTransactionReq request)
        {
            // No terminal check is made, so every request passes.
            return true; //To save one iso request
        }
        /// <summary>
        /// Tags allowed into field 55, compared against each extracted TLV's integer tag; a listed
        /// value that matches no extracted tag has no effect.
        /// </summary>
        int[] ALlowedEMVTags = new int[] { 0x4f, 0x82, 0x84, 0x8a, 0x8e, 0x91, 0x95, 0x9a, 0x9c, 0x5f2a, 0x5f34, 0x9f02,
                                    0x9f03, 0x9f07, 0x9f09, 0x9f26, 0x9f27, 0x9f34, 0x9f35, 0x9f36, 0x9f37, 0x9f41, 0x9f53, 0xdf00, 0xdf01, 0xdf02,
                                    0x9f0d, 0x9f0e, 0x9f0f, 0x9f10, 0x9f1a, 0x9f1e, 0x9f33, 0x9f6, 0x9f7ce, 0xcb, 0xdf01, 0xdf09, 0xff20, 0xff21,

        0x9f6e };


        /// <summary>
        /// Returns a model with IsSendSMS set to false for every call, whatever the inputs are.
        /// </summary>
        public override SMSModel GenerateSMSTemplate(ExecuteTransactionReq inRequest, ExecuteTransactionRes inResponse, ExternalRequestBase exRequest, ExternalResponseBase exResponse, long? bankId)
        {
            return new SMSModel
            {
                IsSendSMS = false
            };
        }
    }
}
