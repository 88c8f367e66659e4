/*
 * Turns internal transaction requests into Selrelia 8583 messages for a host, and maps the host's
 * replies back into internal responses. It also uploads batches and sends scheduled
 * network-management messages. ConvertToExternalRequest runs in a fixed order: it remaps the
 * processing code to a message type and sets the common fields. It then looks up the terminal and
 * merchant, applies the per-type helper, adds the composed private fields, fills card data by
 * entry mode, and lastly prefixes the length header. ConvertFromExternalResponse copies the reply
 * fields back and undoes the message-type remapping made on the way out. SendBatchData holds one
 * host connection for a run of upload messages, and the Start methods send fixed messages over raw
 * TCP sockets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using SOLRANEX.ISOEngine;
using SOLRANEX.HostsCommunicatorEngine;
using SOLRANEX.Utilities;
using Common.Message.CubeMessages;
using Common.Constants;
using SOLRANEX.TLVParser;
using SOLRANEX.DBHelper;
using Framework.Manager;
using Common.Message.IntegrationMessages;
using Common.DbPropertyLayer;
using Common.Message.IntegrationMessages.CYDAREL;
using Common.Exceptions;
using SOLRANEX.DUKPKey;
using System.Globalization;
using System.Net.Sockets;
using System.Timers;

namespace SOLRANEX.Adapters
{
    /// <summary>
    /// Adapter for the Selrelia message format; the overrides are the entry points the adapter base
    /// type exposes, and the remaining methods are helpers they call.
    /// </summary>
    public class SelreliaMessagesAdapter : ISOMessagesAdapter
    {
        /// <summary>
        /// Thirteen EMV tag numbers written as integers; for example 0x9F27 is the same tag that
        /// MapEMV looks up by the string "9F27".
        /// </summary>
        int[] ALlowedEMVTags = new int[]
        {
            0x9F27,
            0x95,
            0x9F26,
            0x9F02,
            0x9F03,
            0x82,
            0x9F36,
            0x9F1A,
            0x5F2A,
            0x9A,
            0x9C,
            0x9F37,
            0x9F10
        };

        /// <summary>
        /// Builds the outgoing message and returns both its text form and its byte buffer. The
        /// transaction object is changed in place: its message type, processing code, local
        /// date-time, PAN, expiry, track 2 and EMV card details are rewritten. The caller therefore
        /// sees the values that were actually sent. Throws SOLRANEXSystemException when the amount
        /// is missing or the entry mode is not chip or stripe.
        /// </summary>
        public override Common.Message.IntegrationMessages.ExternalRequestBase ConvertToExternalRequest(Common.Message.CubeMessages.ExecuteTransactionReq transaction, Common.Constants.MessageFormat format)
        {
            // The amount is checked first because every path pads it into the amount field; an
            // empty amount stops the request before any lookup or message work.
            if (string.IsNullOrEmpty(transaction.AmountTrxn))
            {
                throw new SOLRANEXSystemException("Transaction Data Not Set");
            }
            // Processing code "020000" is sent as a 0420 with code "000000", and "200000" is sent
            // as a 0220. Any other code keeps its incoming message type, which the switch below
            // only acts on when it is 0200. ConvertFromExternalResponse maps 0430 and "200000"
            // replies back the other way.
            if (transaction.ProcessingCode == "020000")

            {
                transaction.MessageTypeID = "0420";
                transaction.ProcessingCode = "000000";

            }
            else if (transaction.ProcessingCode == "200000")

            {
                transaction.MessageTypeID = "0220";
                transaction.ProcessingCode = "200000";

            }

            // One timestamp in MMddHHmmss form feeds several fields below: the last six characters
            // (HHmmss) become the local time, and the first four (MMdd) become the local and
            // capture dates.
            transaction.DateTimeLocalTrxn = DateTime.Now.ToString("MMddHHmmss");
            // The message type string is parsed as hexadecimal, so "0420" gives 0x420 (1056
            // decimal), the numeric form the factory expects.
            IsoMessage message = MessageFactory.Instance.NewMessage(MessageFormat.Selrelia8583, Convert.ToInt32(transaction.MessageTypeID, 16), false);

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.ProcessingCode, transaction.ProcessingCode.PadLeft(6, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.AmountTrxn, transaction.AmountTrxn.PadLeft(12, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.DateTimeLocalTrxn, transaction.DateTimeLocalTrxn, false);
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.SystemTraceNr, transaction.SystemTraceNr.PadLeft(6, '0'), false);
            // Substring(4, Length - 4) takes everything after MMdd, so a ten-character value
            // yields six characters of HHmmss.
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.TimeLocalTrxn, transaction.DateTimeLocalTrxn.Substring(4, transaction.DateTimeLocalTrxn.Length - 4), false);
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.DateLocalTrxn, transaction.DateTimeLocalTrxn.Substring(0, 4), false);
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.DateCapture, transaction.DateTimeLocalTrxn.Substring(0, 4), false);
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.POSEntryMode, transaction.POSEntryMode, false);
            string ForwardingAcquirerIDCode = "09596579524";
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.AcquiringInstIDCode, ForwardingAcquirerIDCode, false);
            // The terminal ID is right-padded with spaces to 16 characters, for example "12345678"
            // followed by eight spaces.
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CardAcceptorTerminalID, transaction.CardAcceptorTerminalID.PadRight(16, ' '), false);
            // Both IDs are converted to decimal before the lookups, so a non-numeric terminal or
            // merchant ID throws a FormatException here. The terminal and merchant found are
            // passed on to ComposeP43, ComposeP48 and ComposeP120, which fall back to blanks when
            // either lookup returns null.
            Terminal terminal = TerminalDBHelper.GetTerminalByTerminalId(Convert.ToDecimal(transaction.CardAcceptorTerminalID));
            Merchant terminalMerchant = MerchantDBHelper.GetMerchantByMerchantId(Convert.ToDecimal(transaction.CardAcceptorIDcode), false);
            // Field 43 is built from the looked-up merchant name, so this step has to come after
            // the two database lookups above.
            string P43 = ComposeP43(terminal, terminalMerchant);
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.NameLocationTrxn, P43, false);
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CurrencyCodeTrxn, transaction.CurrencyCodeTrxn, false);
            // Adds the fields that depend on the message type, using the type chosen by the
            // processing-code remap above. Any type other than 0200, 0220 or 0420 gets no extra
            // fields.
            switch (transaction.MessageTypeID)
            {
                case "0200":
                    ConvertTransactionRequest(transaction, message);
                    break;
                case "0220":
                    ConvertRefundRequest(transaction, message);
                    break;
                case "0420":
                    ConvertReversalRequest(transaction, message);
                    break;
                default:
                    break;
            }
            // The private fields below are set after the type-specific helpers. For fields 48,
            // 120, 123 and 124 the values come from the Compose helpers, while fields 60 and 61
            // and fields 100, 121, 125 and 126 are fixed strings.
            string P48 = ComposeP48(terminal, terminalMerchant);
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.AdditionalPrivateData, P48, false);
            string P60 = ComposeP60();
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.ReservedNational, P60, false);
            string P61 = ComposeP61();
            MessageFactory.Instance.SetMessageFieldValue(message, 61, P61, false);
            string P100 = "09596579524";
            MessageFactory.Instance.SetMessageFieldValue(message, 100, P100, false);
            string P120 = ComposeP120(terminal, terminalMerchant);
            MessageFactory.Instance.SetMessageFieldValue(message, 120, P120, false);
            string P121 = "                  P0";
            MessageFactory.Instance.SetMessageFieldValue(message, 121, P121, false);
            string P123 = ComposeP123(transaction);
            MessageFactory.Instance.SetMessageFieldValue(message, 123, P123, false);
            string P124 = ComposeP124(transaction);
            MessageFactory.Instance.SetMessageFieldValue(message, 124, P124, false);
            //P125
            string P125 = "111000100103";
            MessageFactory.Instance.SetMessageFieldValue(message, 125, P125, false);
            //P126
            string P126 = "201            (+000) 0 5550 100   000";
            MessageFactory.Instance.SetMessageFieldValue(message, 126, P126, false);
            // The second character of the entry mode selects how card data is read; for example
            // "051" gives 5 (chip) and "021" gives 2 (stripe). int.Parse throws if that character
            // is not a digit, and an entry mode shorter than two characters throws from Substring.
            switch (int.Parse(transaction.POSEntryMode.Substring(1, 1)))
            {
            // Chip path: the EMV data is parsed once, its card-holder and application details are
            // copied onto the transaction, and the parsed tag list is packed into field 63 by
            // MapEMV.
            case 5:
                EMVInfoWrapper emvWrapper = new EMVInfoPlainWrapper();
                emvWrapper.LoadData(transaction.ICCardSystemRelatedData);
                transaction.CardHolderName = emvWrapper.CardHolderName;
                transaction.ApplicationID = emvWrapper.ApplicationID;
                transaction.ApplicationName = emvWrapper.ApplicationName;
                transaction.ApplicationLabel = emvWrapper.ApplicationLabel;
                transaction.SignatureRequired = emvWrapper.SignatureRequired;

                MessageFactory.Instance.SetMessageFieldValue(message, 63, MapEMV(emvWrapper.ExtractedTLVList, transaction.POSEntryMode), false);

                // Track 2 read from the chip replaces the one on the request only when the chip
                // supplied one; otherwise the request's own track 2 is kept.
                if (emvWrapper.Track2Data != null)
                {
                    transaction.Track2Data = emvWrapper.Track2Data;
                }
                // Track 2 is split at '=': the part before it is the PAN, and the first four
                // characters after it are the expiry. For example "4111111111111111=2512101" gives
                // PAN "4111111111111111" and expiry "2512". A track 2 without '=' throws an
                // IndexOutOfRangeException.
                if (transaction.Track2Data != null && transaction.Track2Data != "")
                {
                    MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Track2Data, transaction.Track2Data, false);
                    transaction.PAN = transaction.Track2Data.Split('=')[0];
                    transaction.DateExpiration = transaction.Track2Data.Split('=')[1].Substring(0, 4);
                }

                // Field 52 is first set from any PIN data already on the request; the block below
                // overwrites it when the chip carries an online PIN block and a PIN key is
                // present.
                if (!string.IsNullOrEmpty(transaction.PINData))
                {
                    MessageFactory.Instance.SetMessageFieldValue(message, 52, transaction.PINData, false);
                }
                // EncryptPIN re-encrypts the chip's online PIN block under a key decrypted from
                // the request's PIN key; the result is upper-cased before it is set into field 52.
                if (emvWrapper.OnlinePinBlock != null && emvWrapper.OnlinePinBlock != "" && transaction.PINKey != null && transaction.PINKey != "")
                {
                    string test = EncryptPIN(transaction, emvWrapper).ToUpper();
                    MessageFactory.Instance.SetMessageFieldValue(message, 52, test, false);
                }
                break;
            case 2:// magnetic stripe
            case 8:// magnetic stripe
                // Stripe path: PAN and expiry come straight from the request's track 2 using the
                // same '=' split as the chip path, so a null or empty track 2 throws here.
                transaction.PAN = transaction.Track2Data.Split('=')[0];
                transaction.DateExpiration = transaction.Track2Data.Split('=')[1].Substring(0, 4);
                MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Track2Data, transaction.Track2Data, false);
                break;

            // Any other entry-mode digit, such as 1 for manual entry, stops the conversion with an
            // exception.
            default:
                throw new SOLRANEXSystemException("Unkown POS Entry Mode " + transaction.POSEntryMode);

            }
            // Trailing 'F' characters are removed after upper-casing, so a track-2 PAN such as
            // "476173000000001f" becomes "476173000000001".
            if (!string.IsNullOrEmpty(transaction.PAN))
            {
                transaction.PAN = transaction.PAN.ToUpper().TrimEnd('F');
            }

            // The cleanup has to come before calucalateLength, because the length header is
            // measured from the final text of the message.
            message.CleanUpFields();
            IsoMessage finalMsg = calucalateLength(message);
            return new IsoMessageReq() { ISO = finalMsg.ToString(), MessageBuffer = finalMsg.GetBytes() };
        }

        /// <summary>
        /// Returns nine characters: "000", the batch ID left-padded with zeros to three digits,
        /// then "000". For example BatchID "7" gives "000007000". PadLeft does not truncate, so a
        /// longer batch ID makes the field longer, and a blank batch ID gives "000000000".
        /// </summary>
        private string ComposeP124(ExecuteTransactionReq transaction)
        {
            string P124 = string.Empty;
            //P124 ISO Format (Private use 11):-
            //3 N PricePoint
            P124 += "000";
            //3 N Batch Number
            string batchNumber = string.Empty;
            if (!string.IsNullOrWhiteSpace(transaction.BatchID))
            {
                batchNumber = transaction.BatchID;
            }
            P124 += batchNumber.PadLeft(3, '0');
            //DCC Rate
            P124 += "000";
            return P124;
        }
        /// <summary>
        /// Returns two ten-character halves, each right-padded with spaces. The first half is the
        /// STAN, and the second is the retrieval reference or, when that is blank, the STAN again.
        /// STAN "123" with reference "456789" gives "123" plus seven spaces, then "456789" plus
        /// four spaces. With both blank the result is twenty spaces.
        /// </summary>
        private string ComposeP123(ExecuteTransactionReq transaction)
        {
            string P123 = string.Empty;
            //P123 ISO Format (Private use 10):-
            //First 10 characters : Terminal unique identification number (STAN)
            //Last 10 characters : A unique identifier which must be returned in terminal receipt
            string stan = string.Empty;
            string trax = string.Empty;
            if (!string.IsNullOrWhiteSpace(transaction.SystemTraceNr))
            {
                stan = trax = transaction.SystemTraceNr;
            }
            if (!string.IsNullOrWhiteSpace(transaction.RetrievalRefNr))
            {
                trax = transaction.RetrievalRefNr;
            }
            P123 += stan.PadRight(10, ' ') + trax.PadRight(10, ' ');
            return P123;
        }

        /// <summary>
        /// Returns the merchant's first address line right-padded to 25 characters, followed by
        /// "0000". The rate part is always empty, so only the address fills the first 25
        /// characters. It falls back to 25 spaces when the terminal or merchant is null or the
        /// address is blank. A longer address is not truncated.
        /// </summary>
        private string ComposeP120(Terminal terminal, Merchant terminalMerchant)
        {
            string P120 = string.Empty;
            //P120 ISO Format (Private use 06):-
            string rate = string.Empty;
            string blanks = string.Empty;
            if (terminal != null && terminalMerchant != null)
            {
                if (terminalMerchant != null && !string.IsNullOrWhiteSpace(terminalMerchant.Address1))
                {
                    blanks = terminalMerchant.Address1;
                }
            }
            //25 <ans Merchant Location
            P120 += string.Format("{0}{1}", rate, blanks).PadRight(25, ' ');
            //4 N Country Code
            P120 += "0000";
            return P120;
        }

        /// <summary>
        /// Always returns the same 15-character value: four fixed characters, a three-character
        /// location, and two four-digit zero groups. Nothing in it depends on the transaction.
        /// </summary>
        private string ComposeP60()
        {
            string P60 = string.Empty;
            //P60 ISO Format (Reserved National):-
            //PoS Entry Mode + POS Condition Code which specifies Terminal Type
            P60 += "4430";
            //Terminal Location
            string terminalLocation = "EG2";
            P60 += terminalLocation;
            //DCC reference ID
            string reference = "0000";
            P60 += reference;
            //DCC Transparency mark up (0.0000%)
            string mark = "0000";
            P60 += mark;
            return P60;
        }

        /// <summary>
        /// Builds the same fixed 15 characters as ComposeP60 and then adds "000", so field 61 is
        /// always 18 characters long.
        /// </summary>
        private string ComposeP61()
        {
            string P61 = string.Empty;
            //P61 ISO Format (Reserved Private 03):-
            //POS Entry Mode + POS Condition Code which specifies Terminal Type
            P61 += "4430";
            //Terminal Location
            string terminalLocation = "EG2";
            P61 += terminalLocation;
            //DCC reference ID
            string reference = "0000";
            P61 += reference;
            //DCC Transparency mark up (0.0000%)
            string mark = "0000";
            P61 += mark;
            //3N DCC Miscellanceous
            string misc = "000";
            P61 += misc;

            return P61;
        }

        /// <summary>
        /// Returns the merchant ID right-padded with spaces to 19 characters, followed by eight
        /// zeros, giving 27 characters. The ID is left blank (19 spaces) when either the terminal
        /// or the merchant lookup returned null.
        /// </summary>
        private string ComposeP48(Terminal terminal, Merchant terminalMerchant)
        {
            string P48 = string.Empty;
            //P48 ISO Format (Additional Private Data):-
            //19ans MerchantId
            string merchantId = string.Empty;
            if (terminal != null && terminalMerchant != null)
            {
                merchantId = terminalMerchant.MerchantId.ToString();
            }
            // PadRight never shortens its input, so a merchant ID longer than 19 characters pushes
            // the trailing zeros further right.
            P48 += merchantId.PadRight(19, ' ');
            //4N DCC reference ID
            string reference = "0000";
            P48 += reference;
            //4N Transparency rate
            string rate = "0000";
            P48 += rate;

            return P48;
        }

        /// <summary>
        /// Returns the merchant name padded to 22 characters, then 16 spaces (13 and 3), then "EG",
        /// which is 40 characters for a name of up to 22. The name is left blank when the terminal
        /// or merchant is null or the name is blank.
        /// </summary>
        private string ComposeP43(Terminal terminal, Merchant terminalMerchant)
        {
            string P43 = string.Empty;
            //P43 ISO Format (Card Acceptor Name/Location): -
            //Merchant Name
            string name = string.Empty;
            string zeros = string.Empty;
            string blanks = string.Empty;
            if (terminal != null && terminalMerchant != null)
            {
                if (terminalMerchant != null && !string.IsNullOrWhiteSpace(terminalMerchant.MerchantName))
                {
                    name = terminalMerchant.MerchantName;
                }
            }
            // A name longer than 22 characters is kept whole, which makes the field longer than
            // 40.
            P43 += name.PadRight(22, ' ');
            //13ans
            P43 += blanks.PadRight(13, ' ');
            //3ans
            P43 += string.Empty.PadRight(3, ' ');
            //2an Country
            P43 += "EG";

            return P43;
        }

        #region EMV Mapping

        /// <summary>
        /// Packs selected EMV tags into one string, in a fixed tag order, as three marked sections.
        /// Each tag's hex value is appended when the tag is present. When a tag is absent it is
        /// skipped, except 9F03, 9F1E, 9F09 and 9F34, which are replaced by zero strings. The
        /// finished string is prefixed with its own total length; each lookup takes the first
        /// matching tag.
        /// </summary>
        private string MapEMV(List<TLVObject> ExtractedTLVList, string POSEntrymode)
        {
            string iccData = "! B200158 7FF90000";
            //9F27
            TLVObject cryptInformationData = ExtractedTLVList.FirstOrDefault(x => x.TagStr == "9F27");
            if (cryptInformationData != null)
            {
                iccData += cryptInformationData.Value;
            }
            //95
            TLVObject terminalVerificationResults = ExtractedTLVList.FirstOrDefault(x => x.TagStr == "95");
            if (terminalVerificationResults != null)
            {
                // The terminal verification results are left-padded with zeros to 10 hex
                // characters.
                iccData += terminalVerificationResults.Value.PadLeft(10, '0');
            }
            //9F26
            TLVObject arqc = ExtractedTLVList.FirstOrDefault(x => x.TagStr == "9F26");
            if (arqc != null)
            {
                iccData += arqc.Value;
            }
            //9F02
            TLVObject amountAuthorised = ExtractedTLVList.FirstOrDefault(x => x.TagStr == "9F02");
            if (amountAuthorised != null)
            {
                iccData += amountAuthorised.Value.PadLeft(12, '0');
            }
            //9F03
            TLVObject amountOtherData = ExtractedTLVList.FirstOrDefault(x => x.TagStr == "9F03");
            if (amountOtherData != null)
            {
                iccData += amountOtherData.Value.PadLeft(12, '0');
            }
            else
            {
                iccData += "000000000000";
            }
            //82
            TLVObject aip = ExtractedTLVList.FirstOrDefault(x => x.TagStr == "82");
            if (aip != null)
            {
                iccData += aip.Value;
            }
            //9F36
            TLVObject atc = ExtractedTLVList.FirstOrDefault(x => x.TagStr == "9F36");
            if (atc != null)
            {
                iccData += atc.Value;
            }
            //9F1A
            TLVObject terminalCountryCode = ExtractedTLVList.FirstOrDefault(x => x.TagStr == "9F1A");
            if (terminalCountryCode != null)
            {
                iccData += terminalCountryCode.Value.TrimStart('0') + terminalCountryCode.Value.TrimStart('0');
            }
            //9A
            TLVObject terminalDate = ExtractedTLVList.FirstOrDefault(x => x.TagStr == "9A");
            if (terminalDate != null)
            {
                iccData += terminalDate.Value;
            }

            //9C
            TLVObject transtype = ExtractedTLVList.FirstOrDefault(x => x.TagStr == "9C");
            if (transtype != null)
            {
                iccData += transtype.Value;
            }


            //9F37
            TLVObject unpredictableNumber = ExtractedTLVList.FirstOrDefault(x => x.TagStr == "9F37");
            if (unpredictableNumber != null)
            {
                iccData += unpredictableNumber.Value;
            }
            //9F10
            TLVObject cryptInformationData9f10 = ExtractedTLVList.FirstOrDefault(x => x.TagStr == "9F10");
            if (cryptInformationData9f10 != null)
            {
                // The length written before the issuer data counts hex characters, not bytes, and
                // is zero-padded to four digits. The value itself is right-padded with '0' to 64
                // characters. For example a 36-character value gives "0036", the value, then 28
                // zeros.
                iccData += cryptInformationData9f10.Value.Length.ToString().PadLeft(4, '0') + cryptInformationData9f10.Value.PadRight(64, '0');
            }
            //discretionary data
            iccData += "! B300080 4F00";
            //9F1E
            //IFD serial number, sent as ASCII
            TLVObject ifdSerialNumber = ExtractedTLVList.FirstOrDefault(x => x.TagStr == "9F1E");
            if (ifdSerialNumber != null)
            {
                // The serial number tag holds hex, which is turned into bytes and then read as
                // ASCII text. For example "3132333435363738" becomes "12345678". When the tag is
                // absent, eight '0' characters take its place.
                iccData += Encoding.ASCII.GetString(HexConverter.StringToByteArray(ifdSerialNumber.Value));
            }
            else
            {
                iccData += "00000000";
            }


            //9F33
            TLVObject terminalCapablities = ExtractedTLVList.FirstOrDefault(x => x.TagStr == "9F33");
            if (terminalCapablities != null)
            {
                iccData += terminalCapablities.Value.PadRight(8, '0');
            }

            iccData += "000000000000";
            TLVObject terminalTypeCode = ExtractedTLVList.FirstOrDefault(x => x.TagStr == "9F35");
            if (terminalTypeCode != null)
            {
                iccData += terminalTypeCode.Value;
            }

            TLVObject merchantCategoryCode = ExtractedTLVList.FirstOrDefault(x => x.TagStr == "9F09");
            if (merchantCategoryCode != null)
            {
                iccData += merchantCategoryCode.Value.PadLeft(4, '0');
            }
            else
            {
                iccData += "0000";
            }
            TLVObject transactionTime = ExtractedTLVList.FirstOrDefault(x => x.TagStr == "9F34");
            if (transactionTime != null)
            {
                iccData += transactionTime.Value.PadLeft(6, '0');
            }
            else
            {
                iccData += "000000";
            }

            //84
            TLVObject dedicatedFileName = ExtractedTLVList.FirstOrDefault(x => x.TagStr == "84");
            if (dedicatedFileName != null)
            {
                iccData += dedicatedFileName.Value.Length.ToString().PadLeft(4, '0') + dedicatedFileName.Value.PadRight(32, '0');
            }


            iccData += "! B400020 ";
            // The entry mode is written as itself, then without its leading zeros, then "0". For
            // example "051" becomes "051" + "51" + "0", that is "051510".
            iccData += POSEntrymode + POSEntrymode.TrimStart('0') + "0";
            TLVObject posEntryMode = ExtractedTLVList.FirstOrDefault(x => x.TagStr == "5F34");
            if (posEntryMode != null)
            {
                iccData += posEntryMode.Value;
            }

            TLVObject cardSeq = ExtractedTLVList.FirstOrDefault(x => x.TagStr == "9F34");
            if (cardSeq != null)
            {
                iccData += cardSeq.Value;
            }
            else
            {
                iccData += "000000";
            }
            iccData += "    0 ";

            string part1 = "& 00005";
            // The prefix carries the length of the whole returned string. That length is the body,
            // plus the seven characters of "& 00005", plus the five digits being added now. For
            // example a 300-character body gives 312, and the result starts with "& 0000500312".
            int eclength = iccData.Length + part1.Length + 5;
            part1 += eclength.ToString().PadLeft(5, '0');
            iccData = part1 + iccData;

            return iccData;
        }
        #endregion

        /// <summary>
        /// Adds the 0220 fields. The retrieval reference is the STAN left-padded to 12 digits, and
        /// the approval code is the request's retrieval reference left-padded to 6, with response
        /// "00". This runs before the entry-mode switch fills DateExpiration from track 2, so it
        /// sends whatever expiry the request already held.
        /// </summary>
        private void ConvertRefundRequest(ExecuteTransactionReq transaction, IsoMessage message)
        {
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.DateExpiration, transaction.DateExpiration, false);
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.MerchantType, transaction.MerchantType.PadLeft(4, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.RetrievalReferenceNr, transaction.SystemTraceNr.PadLeft(12, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.ApprovalCode, transaction.RetrievalRefNr.PadLeft(6, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.ResponseIdent, "00", false);
        }

        /// <summary>
        /// Adds the 0420 fields: a settlement date taken from the MMdd part of the local date-time,
        /// the same reference and approval mapping as refunds, and field 90 built by ComposeP90.
        /// </summary>
        private void ConvertReversalRequest(ExecuteTransactionReq transaction, IsoMessage message)
        {
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.DateSettlement, transaction.DateTimeLocalTrxn.Substring(0, 4), false);
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.RetrievalReferenceNr, transaction.SystemTraceNr.PadLeft(12, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.ApprovalCode, transaction.RetrievalRefNr.PadLeft(6, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.ResponseIdent, "00", false);
            string p90 = ComposeP90(transaction);
            MessageFactory.Instance.SetMessageFieldValue(message, 90, p90, false);
        }

        /// <summary>
        /// Builds field 90 as "0200" + the STAN left-padded to 12 + the current time as
        /// yyMMddHHmmss, which is 28 characters. It then adds an optional capture date and pads
        /// with '0' to 42. The time is taken now, not copied from the transaction.
        /// </summary>
        private string ComposeP90(ExecuteTransactionReq transaction)
        {
            string result = string.Empty;
            //4 N Original MTI: 0200
            result += "0200";
            //12 N Original system trace number
            result += transaction.SystemTraceNr.PadLeft(12, '0');
            //Original transmission time
            result += DateTime.Now.ToString("yyMMddHHmmss");
            //6 Date, capture ,OPTIONAL
            if (!string.IsNullOrWhiteSpace(transaction.DateCapture))
            {
                // PadLeft(6) with no pad character pads with spaces, so capture date "1225" is
                // added as two spaces and "1225", bringing the value to 34 characters before the
                // zero fill.
                result += transaction.DateCapture.PadLeft(6);
            }
            //Filled with 0
            result = result.PadRight(42, '0');
            return result;
        }

        /// <summary>
        /// Adds the 0200 fields: the retrieval reference is the STAN left-padded to 12 digits, and
        /// the merchant type is left-padded to 4.
        /// </summary>
        private void ConvertTransactionRequest(ExecuteTransactionReq transaction, IsoMessage message)
        {
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.RetrievalReferenceNr, transaction.SystemTraceNr.PadLeft(12, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.MerchantType, transaction.MerchantType.PadLeft(4, '0'), false);
        }

        /// <summary>
        /// Fills a network-management message from the transaction. The date and time fields use
        /// the current UTC time, field 24 takes the function code, the retrieval reference is the
        /// STAN with six zeros appended, and security information is set only when present.
        /// </summary>
        private void ConvertNetworkRequest(ExecuteTransactionReq transaction, IsoMessage message)
        {
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.DateTimeLocalTrxn, DateTime.UtcNow.ToString("yyMMddHHmm"), false);
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.SystemTraceNr, transaction.SystemTraceNr, false);
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.TimeLocalTrxn, DateTime.UtcNow.ToString("yyMMddHHmmss"), false);
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.DateCapture, transaction.DateCapture.PadLeft(4, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(message, 24, transaction.FunctionCode, false);
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.RetrievalReferenceNr, transaction.SystemTraceNr + "000000", false);
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CardAcceptorTerminalID, transaction.CardAcceptorTerminalID.PadLeft(8, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CardAcceptorIDcode, transaction.CardAcceptorIDcode.PadRight(15, ' '), false);
            if (!String.IsNullOrEmpty(transaction.SecurityRelatedControlInfo))
            {
                MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.SecurityRelatedControlInf, transaction.SecurityRelatedControlInfo, false);
            }
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Reserved, transaction.versions, false);
        }

        /// <summary>
        /// Fills a file-transfer message. It sets the same header fields as ConvertNetworkRequest,
        /// plus the message number left-padded to 8, and a data record and file name when each is
        /// non-empty.
        /// </summary>
        private void ConvertFileManagementRequest(ExecuteTransactionReq transaction, IsoMessage message)
        {
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.DateTimeLocalTrxn, DateTime.UtcNow.ToString("yyMMddHHmm"), false);
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.SystemTraceNr, transaction.SystemTraceNr, false);
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.TimeLocalTrxn, DateTime.UtcNow.ToString("yyMMddHHmmss"), false);
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.DateCapture, transaction.DateCapture.PadLeft(4, '0'), false);
            if (!String.IsNullOrEmpty(transaction.FunctionCode))
            {
                MessageFactory.Instance.SetMessageFieldValue(message, 24, transaction.FunctionCode, false);
            }
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.AcquiringInstIDCode, transaction.FunctionCode, false);
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.RetrievalReferenceNr, transaction.SystemTraceNr + "000000", false);
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CardAcceptorTerminalID, transaction.CardAcceptorTerminalID.PadLeft(8, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CardAcceptorIDcode, transaction.CardAcceptorIDcode.PadRight(15, ' '), false);
            if (!String.IsNullOrEmpty(transaction.SecurityRelatedControlInfo))
            {
                MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.SecurityRelatedControlInf, transaction.SecurityRelatedControlInfo, false);
            }
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Reserved, transaction.versions, false);
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.MsgNr, transaction.MsgNr.PadLeft(8, '0'), false);
            if (!String.IsNullOrEmpty(transaction.DataRecord))
            {
                MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.DataRecord, transaction.DataRecord, false);
            }
            if (!String.IsNullOrEmpty(transaction.Filename))
            {
                MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.FileName, transaction.Filename, false);
            }
        }

        /// <summary>
        /// Fills a settlement message from the transaction's settlement totals. Each count is
        /// left-padded to 10 digits and each amount to 16, the net amount to 17. Pay counts are
        /// written only when their nullable values are set.
        /// </summary>
        private void ConvertSttlementRequest(ExecuteTransactionReq transaction, IsoMessage message)
        {
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.SystemTraceNr, transaction.SystemTraceNr.PadLeft(6, '0'), false);
            if (!String.IsNullOrEmpty(transaction.SettlementData.MessageAuthentication))
            {
                MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.MessageAuthenticationCode, transaction.SettlementData.MessageAuthentication.PadLeft(8, '0'), false);
            }
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.DateCapture, transaction.DateCapture.PadLeft(4, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CardAcceptorTerminalID, transaction.CardAcceptorTerminalID.PadLeft(8, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CardAcceptorIDcode, transaction.CardAcceptorIDcode.PadRight(15, ' '), false);
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CreditsNumber, transaction.SettlementData.CreditNumber.ToString().PadLeft(10, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CreditsAmount, transaction.SettlementData.CreditAmount.ToString().PadLeft(16, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CreditsReversalAmount, transaction.SettlementData.CreditReversalAmount.ToString().PadLeft(16, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CreditsReversalNumber, transaction.SettlementData.CreditReverseNo.ToString().PadLeft(10, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.DebitsAmount, transaction.SettlementData.DebtAmount.ToString().PadLeft(16, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.DebitsReversalAmount, transaction.SettlementData.DebtReversalAmount.ToString().PadLeft(16, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.DebitsNumber, transaction.SettlementData.DebitNumber.ToString().PadLeft(10, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.DebitsReversalNumber, transaction.SettlementData.DebitReverseNo.ToString().PadLeft(10, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(message, 24, transaction.FunctionCode.PadLeft(3, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.AmountNetSettlement, transaction.SettlementData.NetAmount.ToString().PadLeft(17, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.AcquiringInstIDCode, transaction.FunctionCode, false);
            if (!String.IsNullOrEmpty(transaction.ExtendedPAN))
            {
                MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.ExtendedPAN, transaction.ExtendedPAN, false);
            }
            if (transaction.SettlementData.PayNo.HasValue)
            {
                MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.PayNumber, transaction.SettlementData.PayNo.ToString().PadLeft(10, '0'), false);
            }
            if (transaction.SettlementData.PayReverseNo.HasValue)
            {
                MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.PayReversalNumber, transaction.SettlementData.PayReverseNo.ToString().PadLeft(10, '0'), false);
            }
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CurrencyCode, transaction.CurrencyCodeTrxn.PadLeft(3, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.VoucherNumber, transaction.SettlementData.RedemptionNumber.ToString(), false);
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.RetrievalReferenceNr, transaction.SystemTraceNr + "000000", false);
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.SecurityRelatedControlInf, transaction.SecurityRelatedControlInfo, false);
            // The local date-time field drops the last two characters of the stored value, and the
            // time field takes the whole value.
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.DateTimeLocalTrxn, transaction.DateTimeLocalTrxn.Substring(0, transaction.DateTimeLocalTrxn.Length - 2), false);
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.TimeLocalTrxn, transaction.DateTimeLocalTrxn, false);
            MessageFactory.Instance.SetMessageFieldValue(message, 54, transaction.SettlementData.AdditionalAmounts, false);
        }

        /// <summary>
        /// Returns the online PIN block encrypted with 3DES under the working key. Any failure is
        /// logged against the communication log ID and thrown again to the caller.
        /// </summary>
        private string EncryptPIN(ExecuteTransactionReq transaction, EMVInfoWrapper swipeEmvData)
        {
            try
            {
                // Two steps in order: the request's PIN key is first decrypted with the key
                // returned by GetEncryptionKeysFromHost, and the result is then the key for
                // encrypting the chip's PIN block.
                string decriptedKey = DUKPTDecrypter.Dcrypt3DES(GetEncryptionKeysFromHost(transaction), transaction.PINKey);
                LogManager.LogMessage("set online PIN", LogLevel.LOGLEVEL_INFO);
                return DUKPTDecrypter.Encrypt3DES(swipeEmvData.OnlinePinBlock, decriptedKey);
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, this.CommunicationLogId);
                throw ex;
            }
        }
        /// <summary>
        /// Copies the host reply into the internal response, setting each property only when its
        /// field is present, so absent fields leave earlier values untouched. Failures in the
        /// action-code lookup and in date parsing are logged and do not stop the mapping.
        /// </summary>
        public override void ConvertFromExternalResponse(Common.Message.IntegrationMessages.ExternalResponseBase externalResponse, Common.Message.CubeMessages.ExecuteTransactionRes internalResponse)
        {

            // The reply must be an IsoMessage; any other response type throws an
            // InvalidCastException at this cast.
            IsoMessage res = (IsoMessage)externalResponse;
            internalResponse.MessageTypeID = res.TypeStr;
            if (res.GetObjectValue(ISOFields.CardAcceptorTerminalID) != null)
            {
                internalResponse.CardAcceptorTerminalID = res.GetObjectValue(ISOFields.CardAcceptorTerminalID).ToString();
            }
            if (res.GetObjectValue(ISOFields.CardAcceptorIDcode) != null)
            {
                internalResponse.CardAcceptorIDcode = res.GetObjectValue(ISOFields.CardAcceptorIDcode).ToString();
            }
            if (res.GetObjectValue(ISOFields.AdditionalData) != null)
            {
                internalResponse.field63 = res.GetObjectValue(ISOFields.AdditionalData).ToString();
            }
            if (res.GetObjectValue(ISOFields.SecurityRelatedControlInf) != null)
            {
                internalResponse.SecurityRelatedControlInfo = res.GetObjectValue(ISOFields.SecurityRelatedControlInf).ToString();
            }
            if (res.GetObjectValue(ISOFields.Reserved) != null)
            {
                internalResponse.versions = res.GetObjectValue(ISOFields.Reserved).ToString();
            }
            if (res.GetObjectValue(ISOFields.DataRecord) != null)
            {
                internalResponse.DataRecord = res.GetObjectValue(ISOFields.DataRecord).ToString();
            }
            if (res.GetObjectValue(ISOFields.DateAction) != null)
            {
                internalResponse.DateAction = res.GetObjectValue(ISOFields.DateAction).ToString();
            }
            if (res.GetObjectValue(ISOFields.FileName) != null)
            {
                internalResponse.Filename = res.GetObjectValue(ISOFields.FileName).ToString();
            }
            if (res.GetObjectValue(ISOFields.ProcessingCode) != null)
            {
                internalResponse.ProcessingCode = res.GetObjectValue(ISOFields.ProcessingCode).ToString();
            }
            if (res.GetObjectValue(24) != null)
            {
                internalResponse.FunctionCode = res.GetObjectValue(24).ToString();
            }
            if (res.GetObjectValue(ISOFields.ApprovalCode) != null)
            {
                internalResponse.ApprovalCode = res.GetObjectValue(ISOFields.ApprovalCode).ToString();
            }
            if (res.GetObjectValue(ISOFields.ResponseIdent) != null)
            {
                internalResponse.ActionCode = res.GetObjectValue(ISOFields.ResponseIdent).ToString();
                // The response code is parsed as an integer to find its description in the cached
                // list. A non-numeric code is logged and leaves Message unset, and an unknown code
                // sets it to "".
                try
                {
                    TransactionResponseCode transactionResponseCode = CacheManager.Instance.TransactionResponseList.FirstOrDefault(t => t.Code == int.Parse(internalResponse.ActionCode));
                    internalResponse.Message = transactionResponseCode == null ? "" : transactionResponseCode.Description;

                }
                catch (Exception ex)
                {
                    LogManager.LogException(ex, this.CommunicationLogId);
                }

            }

            if (res.GetObjectValue(ISOFields.SystemTraceNr) != null)
            {
                internalResponse.SystemTraceNr = res.GetObjectValue(ISOFields.SystemTraceNr).ToString();
            }
            if (res.GetObjectValue(ISOFields.RetrievalReferenceNr) != null)
            {
                internalResponse.RetrievalRefNr = res.GetObjectValue(ISOFields.RetrievalReferenceNr).ToString();
            }
            if (res.GetObjectValue(ISOFields.TimeLocalTrxn) != null)
            {
                //host-specific time format
                if (res.MessageFormat == MessageFormat.Selrelia8583)
                {
                    // For this format the time field is prefixed with today's yyMMdd from the
                    // local clock. The parse below expects yyMMddHHmmss, so it succeeds only when
                    // the field holds six HHmmss characters.
                    internalResponse.DateTimeLocalTrxn = DateTime.Now.ToString("yyMMdd");
                    internalResponse.DateTimeLocalTrxn += res.GetObjectValue(ISOFields.TimeLocalTrxn).ToString();
                }
                else
                {
                    internalResponse.DateTimeLocalTrxn = res.GetObjectValue(ISOFields.TimeLocalTrxn).ToString();
                    internalResponse.RetrievalRefNr = internalResponse.ApprovalCode.PadLeft(12, '0');
                }

            }

            try
            {
                // A parse failure is logged and leaves DateTime as it was.
                internalResponse.DateTime = DateTime.ParseExact(internalResponse.DateTimeLocalTrxn, "yyMMddHHmmss", CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, this.CommunicationLogId);
            }

            if (res.GetObjectValue(63) != null)
            {
                internalResponse.ICCardSystemRelatedData = res.GetObjectValue(63).ToString();
            }

            //map the reply back to the original MTI and processing code
            if (internalResponse.MessageTypeID == "0430")
            {
                // A 0430 reply is turned back into a 0210 with processing code "020000", matching
                // the request that ConvertToExternalRequest sent as 0420. A reply with code
                // "200000" is reported as 0210 as well.
                internalResponse.MessageTypeID = "0210";
                internalResponse.ProcessingCode = "020000";
            }

            else if (internalResponse.ProcessingCode == "200000")

            {
                internalResponse.MessageTypeID = "0210";
                internalResponse.ProcessingCode = "200000";
            }


        }

        /// <summary>
        /// Uploads the '?'-separated records of a batch, one 0x1304 message per record, over a
        /// single connection that is always closed in the finally block. The result holds the host
        /// code of the first rejected record, or 0 when all are accepted. It also holds the STAN
        /// reached by then.
        /// </summary>
        public override Common.Message.CubeMessages.BatchResponseModel SendBatchData(BatchUploadModel batchData)
        {
            HostsCommunicator hostCommunicator = Host;
            hostCommunicator.Connect();
            try
            {
            int batchSTAN = int.Parse(batchData.STAN);
            // Trailing '?' marks are removed before the split, and each record gets one '?' back
            // when it is sent. For example "A?B?C?" gives three records sent as "A?", "B?" and
            // "C?". An empty DATA still yields one empty record, sent as "?".
            string[] transactionToUpload = batchData.DATA.TrimEnd('?').Split('?');
            for (int i = 0; i < transactionToUpload.Length; i++)
            {
                string function = "301";
                // Every record is sent with function code "301" except the last, which is sent
                // with "300"; a single-record batch sends only "300".
                if (i == transactionToUpload.Length - 1)
                {
                    function = "300";                    //function code: upload acceptance
                }
                // The STAN drives several fields: it is the trace number padded to 6, the message
                // number padded to 8, and the first six digits of the retrieval reference.
                IsoMessage request = MessageFactory.Instance.NewMessage(MessageFormat.Coral8583, 0x1304, false);

                MessageFactory.Instance.SetMessageFieldValue(request, ISOFields.DateTimeLocalTrxn, batchData.LocalTransTime.Substring(0, 10), false);
                MessageFactory.Instance.SetMessageFieldValue(request, ISOFields.SystemTraceNr, batchSTAN.ToString().PadLeft(6, '0'), false);
                MessageFactory.Instance.SetMessageFieldValue(request, ISOFields.TimeLocalTrxn, batchData.LocalTransTime, false);
                MessageFactory.Instance.SetMessageFieldValue(request, ISOFields.DateCapture, batchData.CaptureDate.PadLeft(4, '0'), false);
                MessageFactory.Instance.SetMessageFieldValue(request, 24, function, false);
                MessageFactory.Instance.SetMessageFieldValue(request, ISOFields.RetrievalReferenceNr, batchSTAN.ToString().PadLeft(6, '0') + "000000", false);
                MessageFactory.Instance.SetMessageFieldValue(request, ISOFields.CardAcceptorTerminalID, batchData.TerminalID.PadLeft(8, '0'), false);
                MessageFactory.Instance.SetMessageFieldValue(request, ISOFields.CardAcceptorIDcode, batchData.MerchantID.PadRight(15, ' '), false);
                MessageFactory.Instance.SetMessageFieldValue(request, ISOFields.Reserved, batchData.Versions, false);
                MessageFactory.Instance.SetMessageFieldValue(request, ISOFields.MsgNr, batchSTAN.ToString().PadLeft(8, '0'), false);
                MessageFactory.Instance.SetMessageFieldValue(request, ISOFields.DataRecord, transactionToUpload[i] + "?", false);
                MessageFactory.Instance.SetMessageFieldValue(request, ISOFields.FileName, "TRANSACTION", false);
                IsoMessageReq isoMSG = new IsoMessageReq();
                isoMSG.ISO = request.ToString();
                isoMSG.MessageBuffer = request.GetBytes();
                IsoMessage response = (IsoMessage)hostCommunicator.SendMessageOnConnected(isoMSG);
                // Only a field 39 of "300" counts as accepted. The STAN is then incremented for
                // the next record, so after three accepted records it is the starting STAN plus
                // three.
                if (response.GetField(39) != null && response.GetField(39).Value.ToString() == "300")
                {
                    batchSTAN++;
                }
                else
                {
                    // The first record that is not accepted ends the upload; its code is parsed as
                    // an integer, and later records are not sent.
                    return new Common.Message.CubeMessages.BatchResponseModel() { ResponseCode = int.Parse(response.GetField(39).Value.ToString()), LastStan = batchSTAN };
                }
            }
            return new Common.Message.CubeMessages.BatchResponseModel() { ResponseCode = 0, LastStan = batchSTAN };
            }
            finally
            {
                // Disconnect runs on every exit, including the early return and exceptions,
                // because Connect was called before the try.
                hostCommunicator.Disconnect();
            }
        }

        /// <summary>
        /// Returns a new, empty IsoMessage without using the transaction or format.
        /// </summary>
        public override IsoMessage SendBatch(ExecuteTransactionReq transaction, MessageFormat format)
        {
            return new IsoMessage();
        }
        #region
        /// <summary>
        /// Creates a message of the settlement's type, parsed as hexadecimal, and sets no fields on
        /// it.
        /// </summary>
        public override IsoMessage ConvertSettlementModelToISO(SettlementModel settlement, MessageFormat format)
        {
            IsoMessage temp = MessageFactory.Instance.NewMessage(MessageFormat.Selrelia8583, Convert.ToInt32(settlement.MessageTypeID, 16), false);

            return temp;
        }

        /// <summary>
        /// Puts the message's text length, written as four uppercase hex digits, in front of the
        /// existing ISO header, separated by a single backslash. For example a 300-character
        /// message gets "012C\" added in front. It returns the same message object it was given.
        /// </summary>
        private IsoMessage calucalateLength(IsoMessage message)
        {


            // A message text longer than 65535 characters needs five hex digits, and
            // HexStringToString below rejects that odd length with an ArgumentException.
            string messageSize = message.ToString().Length.ToString("X").PadLeft(4, '0');

            message.IsoHeader = HexStringToString(messageSize) + "\\" + message.IsoHeader;
            return message;

        }

        /// <summary>
        /// Walks the string two characters at a time and appends each pair in order. It accepts
        /// only non-null strings of even length.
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
        /// Starts a thread-pool task that creates a timer calling OnTimedEventForEco at the given
        /// interval in milliseconds. The task ends as soon as the timer is enabled, and the timer
        /// keeps firing after that.
        /// </summary>
        public void StartTCPClientECO(double selreliaEcoTimerInterval, string serverHostIp, string serverHostPort)
        {
            // Task creating and executing in the thread pool
            Task task = Task.Factory.StartNew(() =>
            {

                TcpClient tcpclnt = new TcpClient();
                try
                {

                    System.Timers.Timer aTimer = new System.Timers.Timer();

                    LogManager.LogMessage("ECO Message Connecting.....", LogLevel.LOGLEVEL_INFO);
                    
                    // The client created above is captured by the handler and passed to every
                    // tick.
                    aTimer.Elapsed += (sender, e) => OnTimedEventForEco(sender, e, tcpclnt, serverHostIp, serverHostPort);
                    
                    aTimer.Interval = selreliaEcoTimerInterval;
                    aTimer.Enabled = true;

                }
                catch (Exception ex)
                {
                    LogManager.LogException(ex, 0);
                }

            });
        }

        // Specify what you want to happen when the Elapsed event is raised.
        private void OnTimedEventForEco(Object sender, ElapsedEventArgs e, TcpClient tcpclnt, String serverHostIp, String serverHostPort)
        {
            // Each tick sends one fixed network message and reads one reply. The client it opens
            // is closed at the end of the tick, so later ticks see an unconnected client and open
            // a new connection. Exceptions are not caught here.
            if (!tcpclnt.Connected)
            {
                tcpclnt = new TcpClient();
                tcpclnt.Connect(serverHostIp, Convert.ToInt32(serverHostPort));
            }
            //network management information, administrative request start
              string day = DateTime.Now.Month + ""+ DateTime.Now.Day;
            // The day string is the month and day numbers written back to back and left-padded
            // with zeros to four characters. For example month 11 and day 25 give "1125", and
            // month 3 and day 5 give "35", then "0035".
            day = day.PadLeft(4, '0');
            string data = "\00C";
            data += "ISO006000060080082200000000000000400000000000000"
                + day
                + "093912001421"
                + "301";
            NetworkStream stream = tcpclnt.GetStream();
            byte[] data1 = new ASCIIEncoding().GetBytes(data);
            LogManager.LogMessage("ECO Message Transmitting.....", LogLevel.LOGLEVEL_INFO);
            stream.Write(data1, 0, data1.Length);
            LogManager.LogMessage("Eco Message transmitted "+ data, LogLevel.LOGLEVEL_INFO);
            //network management information, administrative request end

            byte[] data2 = new byte[100];

            // A single read of at most 100 bytes; a reply longer than that is not read further.
            int data3 = stream.Read(data2, 0, 100);
            LogManager.LogMessage(Convert.ToString(data2), LogLevel.LOGLEVEL_INFO);
            if (data3 == 0)
            {
                tcpclnt.Close();
            }
            tcpclnt.Close();

        }

        /// <summary>
        /// Starts a thread-pool task that creates a timer calling OnTimedEventForCutOver at the
        /// given interval; the timer keeps firing after the task has returned.
        /// </summary>
        public void StartTCPClientCutOver(double selreliaCutOverTimerInterval, string serverHostIp, string serverHostPort)
        {
            Task task = Task.Factory.StartNew(() =>
            {

               
                try
                {
                    System.Timers.Timer aTimer = new System.Timers.Timer();
                    aTimer.Elapsed += (sender, e) => OnTimedEventForCutOver(sender, e, serverHostIp, serverHostPort);
                    aTimer.Interval = selreliaCutOverTimerInterval;
                    aTimer.Enabled = true;

                }
                catch (Exception ex)
                {
                    LogManager.LogException(ex, 0);
                }

            });
        }

        /// <summary>
        /// Sends one fixed network message, ending in "201", over a new connection, reads up to 100
        /// bytes of reply, and closes the connection. Any exception is logged with log ID 0.
        /// </summary>
        private void OnTimedEventForCutOver(Object sender, ElapsedEventArgs e, String serverHostIp, String serverHostPort)
        {
            try
            {
                String[] time = DateTime.Now.ToString("HH:mm").Split(":".ToCharArray());
                // Returns early unless the hour is at least 23 and the minute at least 59. So only
                // ticks that fall in 23:59 local time go on; a tick at 23:58 returns, and one at
                // 23:59 sends.
                if (Convert.ToInt32(time[0]) < 23 || Convert.ToInt32(time[1]) < 59)
                {
                    return;
                }


                TcpClient tcpclnt = new TcpClient();

                LogManager.LogMessage("CutOver Message Connecting.....", LogLevel.LOGLEVEL_INFO);
                tcpclnt.Connect(serverHostIp, Convert.ToInt32(serverHostPort));
                LogManager.LogMessage("CutOver Message Connected", LogLevel.LOGLEVEL_INFO);
              

                //network management information, administrative request start

                  string day = DateTime.Now.Month +""+ DateTime.Now.Day;
                  day = day.PadLeft(4, '0');
                string data = "\00C";
                data += "ISO006000060080082200000000000000400000000000000"
                    + day
                    + "093912001421"
                    + "201";
                  NetworkStream stream = tcpclnt.GetStream();
                  byte[] data1 = new ASCIIEncoding().GetBytes(data);

                LogManager.LogMessage("CutOver Message Transmitting.....", LogLevel.LOGLEVEL_INFO);
                stream.Write(data1, 0, data1.Length);
                LogManager.LogMessage("CutOver Message transmitted "+data, LogLevel.LOGLEVEL_INFO);
                //network management information, administrative request end

                  byte[] data2 = new byte[100];

                // As with the other timed message, a single read of at most 100 bytes is made.
                int data3 = stream.Read(data2, 0, 100);

                LogManager.LogMessage(Convert.ToString(data2), LogLevel.LOGLEVEL_INFO);

                tcpclnt.Close();

               


            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, 0);
            }
            
        }

        /// <summary>
        /// Listens on the given address and port and blocks the calling thread, accepting clients
        /// one at a time. For each client it reads up to 256 bytes once, writes them back
        /// upper-cased as ASCII, and closes the client. Only SocketException is caught and logged,
        /// after which the listener is stopped.
        /// </summary>
        public void StartTCPListnerServer(string localIp, string localPort)
        {

            TcpListener server = null;
            try
            {

                Int32 port = Convert.ToInt32(localPort);
                IPAddress localAddr = IPAddress.Parse(localIp);
                server = new TcpListener(localAddr, port);
                server.Start();
                Byte[] bytes = new Byte[256];
                String data = null;

                // The loop has no exit condition, so the method returns only through an exception.
                while (true)
                {
                    Console.Write("Waiting for a connection with Server... ");
                    TcpClient client = server.AcceptTcpClient();
                    LogManager.LogMessage("Server Connected!", LogLevel.LOGLEVEL_INFO);
                    data = null;
                    NetworkStream stream = client.GetStream();
                    int i;

                    // A client that closes without sending anything gets no reply and is simply
                    // closed.
                    if ((i = stream.Read(bytes, 0, bytes.Length)) != 0)
                    {
                        data = System.Text.Encoding.ASCII.GetString(bytes, 0, i);
                        LogManager.LogMessage(String.Format("Server Received Data: {0}", data), LogLevel.LOGLEVEL_INFO);
                        data = data.ToUpper();
                        byte[] _msg = System.Text.Encoding.ASCII.GetBytes(data);
                        stream.Write(_msg, 0, _msg.Length);
                        LogManager.LogMessage(String.Format("Server Sent Data: {0}", data), LogLevel.LOGLEVEL_INFO);
                    }
                    client.Close();
                }
            }
            catch (SocketException e)
            {
                LogManager.LogMessage(String.Format("SocketException: {0}", e), LogLevel.LOGLEVEL_INFO);
            }
            finally
            {
                server.Stop();
            }


        }
        #endregion
        /// <summary>
        /// Always returns true, whatever the request holds.
        /// </summary>
        public override bool CheckTerminalWithMerchant(ExecuteTransactionReq request)
        {
            return true;
        }

        #region SMS

        /// <summary>
        /// Always returns a template with IsSendSMS false, whatever the request, response or bank.
        /// </summary>
        public override SMSModel GenerateSMSTemplate(ExecuteTransactionReq inRequest, ExecuteTransactionRes inResponse, ExternalRequestBase exRequest, ExternalResponseBase exResponse, Nullable<long> bankId)
        { return new SMSModel { IsSendSMS = false }; }



        #endregion


    }
}
