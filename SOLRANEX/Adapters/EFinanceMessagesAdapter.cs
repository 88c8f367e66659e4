/*
 * Turns internal ExecuteTransactionReq objects into ISO 8583 IsoMessage requests in the
 * MessageFormat.Efinance layout, and maps IsoMessage replies back onto ExecuteTransactionRes.
 * ConvertToExternalRequest normalizes the message type and card data, then picks one private
 * builder by message type and processing code. Each builder fills fields through
 * MessageFactory.Instance.SetMessageFieldValue, reading TerminalAcquirerID, MerchantAcquirerID and
 * the shared functionCode and ALlowedEMVTags fields. SendBatch calls BatchUpload once per packed
 * record over a single Host connection. Several builders write derived PAN, expiry and EMV
 * application details back onto the request they are given, so callers see those changes.
 */
using System;
using System.Linq;
using System.Web;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.CubeMessages;
using Common.Message.IntegrationMessages;
using Common.Message.IntegrationMessages.CYDAREL;
using Framework.Manager;
using Newtonsoft.Json;
using SOLRANEX.DBHelper;
using SOLRANEX.DUKPKey;
using SOLRANEX.HostsCommunicatorEngine;
using SOLRANEX.ISOEngine;
using SOLRANEX.TLVParser;
using SOLRANEX.Utilities;
using RestSharp;

namespace SOLRANEX.Adapters
{
    /// <summary>
    /// Implements the ISOMessagesAdapter overrides. All per-request data arrives in the
    /// ExecuteTransactionReq. The only instance fields are the two below, and no method here
    /// reassigns them.
    /// </summary>
    public class EFinanceMessagesAdapter : ISOMessagesAdapter
    {

        /// <summary>
        /// Value written to NetworkInternationalIdentifier by every builder here except
        /// DynamicCurrencyConversion. ConvertSettlementModelToISO puts settlement.Acquirer in that
        /// field instead.
        /// </summary>
        private string functionCode = "001";
        /// <summary>
        /// Whitelist of TagInt values. When a builder copies chip data into
        /// CardIssuerReferencedata, it keeps only the TLV entries whose TagInt appears here, in the
        /// order ExtractedTLVList yields them. Editing this list changes that field for sale,
        /// offline sale, offline void, refund and batch-upload messages alike.
        /// </summary>
        private int[] ALlowedEMVTags = {
            130,
            132,
            149,
            154,
            156,
            24362,
            40706,
            40707,
            40720,
            40730,
            40742,
            40743,
            40758,
            40759,
            24372,
            40713,
            40734,
            40755,
            40757,
            40769,
            40787,
            40756,
            40814
        };

        /// <summary>
        /// Entry point for single requests. It mutates the passed request (MTI padding,
        /// track-2-derived PAN and expiry, and the 0200/200100 rewrite) before dispatching. Any
        /// combination of message type and processing code not handled below throws
        /// SOLRANEXSystemException.
        /// </summary>
        public override ExternalRequestBase ConvertToExternalRequest(ExecuteTransactionReq transaction, MessageFormat format)
        {
            // The MTI string is read as hexadecimal, so "0200" becomes 0x200 = 512, and a non-hex
            // MTI throws FormatException before any validation. Every branch below either replaces
            // this message or throws.
            IsoMessage message = MessageFactory.Instance.NewMessage(MessageFormat.Efinance, Convert.ToInt32(transaction.MessageTypeID, 16));
            // Normalizes the MTI to four characters so the string comparisons below match; for
            // example, "200" becomes "0200".
            transaction.MessageTypeID = transaction.MessageTypeID.PadLeft(4, '0');
            // Settlement (0500) requests skip this step. For every other type, a non-empty
            // Track2Data overwrites PAN and DateExpiration on the caller's request object.
            if (!string.IsNullOrEmpty(transaction.Track2Data) && transaction.MessageTypeID != "0500")
            {
                // Trailing '?' characters are removed so they do not end up in the split values.
                transaction.Track2Data = transaction.Track2Data.TrimEnd('?');
                // Everything before the first '=' becomes PAN. For example,
                // "1234567890123456=2712101..." gives PAN "1234567890123456".
                transaction.PAN = transaction.Track2Data.Split('=')[0];
                // The first four characters after '=' become DateExpiration ("2712" in the example
                // above). Track data with no '=' throws IndexOutOfRangeException, and fewer than
                // four characters after it throws ArgumentOutOfRangeException.
                transaction.DateExpiration = transaction.Track2Data.Split('=')[1].Substring(0, 4);
            }

            // A 0200 with processing code 200100 is rewritten as a 0100 with 300000 before
            // dispatch. It therefore lands in the 0100 branch below and is built by
            // PreauthorizationISo, that is SaleISo, with message type 0x100.
            if (transaction.MessageTypeID == "0200" && transaction.ProcessingCode == "200100")
            {
                transaction.MessageTypeID = "0100";
                transaction.ProcessingCode = "300000";
            }

            if (transaction.MessageTypeID == "0200")
            {
                // Every builder in this branch pads AmountTrxn, so a missing amount is rejected
                // here. Only null and empty are caught; whitespace passes.
                if (string.IsNullOrEmpty(transaction.AmountTrxn))
                {
                    throw new SOLRANEXSystemException("Transaction Data Not Set");
                }
                    
                // Processing codes are compared as given, without padding. So "0" does not match
                // "000000" and ends in the final else.
                if (transaction.ProcessingCode == "200000")
                {
                    message = RefundISo(transaction, format);
                }
                else if (transaction.ProcessingCode == "020000" || transaction.ProcessingCode == "220000")
                {
                    // Both 020000 and 220000 go to VoidISo, which sends the code back unchanged.
                    message = VoidISo(transaction, format);
                }
                else if (transaction.ProcessingCode == "000000")
                {
                    message = SaleISo(transaction, format);
                }
                else if (transaction.ProcessingCode == "002000")
                {
                    message = Installment(transaction, format);
                }
                else
                {
                    throw new SOLRANEXSystemException("ProcessingCode Not valid");
                }
            }
            else if (transaction.MessageTypeID == "0400")
            {
                // No amount check is made for reversals, but ReversalISo still pads AmountTrxn and
                // throws NullReferenceException if it is null.
                message = ReversalISo(transaction, format);
            }
            else if (transaction.MessageTypeID == "0500")
            {
                // Settlement is the only type whose track 2 was not parsed above.
                message = SettlmentISo(transaction, format);
            }
            else if (transaction.MessageTypeID == "0320")
            {
                // Handles a single 0320 built directly. SendBatch calls BatchUpload itself for
                // each packed record.
                message = BatchUpload(transaction, format);
            }
            else if (transaction.MessageTypeID == "0800")
            {
                message = NetworkISo(transaction, format);
            }
            else if (transaction.MessageTypeID == "0220")
            {
                // Within 0220, only 020000 is built as an offline void. Any other processing code,
                // including an empty one, is built as an offline sale.
                if (transaction.ProcessingCode == "020000")
                {
                    message = OfflineVoidISo(transaction, format);
                }
                else
                {
                    message = SaleOffline(transaction, format);
                }

            }
            else if (transaction.MessageTypeID == "0904")
            {
                // 0904 accepts only 970000. ConvertFromExternalResponse maps the reply to it in
                // its MT0914 / PC970000 branch.
                if (transaction.ProcessingCode == "970000")
                {
                    message = DynamicCurrencyConversion(transaction, format);
                }
                else
                {
                    throw new SOLRANEXSystemException("ProcessingCode Not valid");
                }
            }
            else if (transaction.MessageTypeID == "0100")
            {
                // Same amount rule as 0200. Both original 0100 requests and rewritten 0200/200100
                // ones reach this point.
                if (string.IsNullOrEmpty(transaction.AmountTrxn))
                    throw new SOLRANEXSystemException("Transaction Data Not Set");
                if (transaction.ProcessingCode == "300000")
                {
                    message = PreauthorizationISo(transaction, format);
                }
                else
                {
                    throw new SOLRANEXSystemException("ProcessingCode Not valid");
                }
            }
            else
            {
                throw new SOLRANEXSystemException("Message Type ID Not valid");
            }

            // CleanUpFields runs on the finished message before ToString and GetBytes are taken,
            // so any change it makes shows in both the ISO text and MessageBuffer of the returned
            // IsoMessageReq.
            message.CleanUpFields();
            return new IsoMessageReq()
            {
                ISO = message.ToString(),
                MessageBuffer = message.GetBytes()
            };
        }

        /// <summary>
        /// Pre-authorizations use the sale layout unchanged. Only the message type (0x100) and the
        /// request's processing code differ.
        /// </summary>
        private IsoMessage PreauthorizationISo(ExecuteTransactionReq transaction, MessageFormat format)
        {
            return SaleISo(transaction, format);
        }

        /// <summary>
        /// Builds the 0904 request. It carries only the card's first six digits, the amount, an RRN
        /// made from the terminal ID and trace number, the merchant ID and a fixed AdditionalData2
        /// value, under a fixed IsoHeader. No SystemTraceAuditNumber or
        /// NetworkInternationalIdentifier field is set.
        /// </summary>
        private IsoMessage DynamicCurrencyConversion(ExecuteTransactionReq transaction, MessageFormat format)
        {
            var isoMessage = MessageFactory.Instance.NewMessage(MessageFormat.Efinance, Convert.ToInt32(transaction.MessageTypeID, 16));
            // No other builder here sets IsoHeader.
            isoMessage.IsoHeader = "6000050000";
            MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.ProcessingCode, transaction.ProcessingCode.PadLeft(6, '0'));

            MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.AmountTransaction, transaction.AmountTrxn.PadLeft(12, '0'));

            if (!string.IsNullOrWhiteSpace(transaction.Track2Data))
            {
                // Repeats the PAN extraction from track 2 whenever Track2Data is non-blank,
                // overwriting transaction.PAN again.
                transaction.PAN = transaction.Track2Data.Split('=')[0];
            }
            // PAN must have at least six characters. A shorter one throws
            // ArgumentOutOfRangeException, and a null one (no PAN and no track 2) throws
            // NullReferenceException.
            string BIN = transaction.PAN.Substring(0, 6);

            MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.PrimaryAccountNumber, BIN);

            // The RRN is the terminal ID followed by the trace number, left-padded to fill 12
            // characters. TerminalAcquirerID "12345678" with SystemTraceNr "42" gives "12345678" +
            // "0042". A terminal ID longer than 12 makes the PadLeft width negative and throws
            // ArgumentOutOfRangeException. A trace number longer than the remaining space is kept
            // whole, so the RRN exceeds 12 characters.
            string rrn = TerminalAcquirerID;
            rrn += transaction.SystemTraceNr.PadLeft(12 - (rrn.Length), '0');
            MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.RetrievalReferenceNumber, rrn.PadLeft(12, '0'));

            // Here the merchant ID is left-padded with zeros to 15, whereas the other builders
            // right-pad it with spaces.
            MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.CardAcceptorIdentificationCode, MerchantAcquirerID.PadLeft(15, '0'));

            // AdditionalData2 is set as a byte array holding the ASCII bytes of this literal, not
            // as a string.
            MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.AdditionalData2, System.Text.Encoding.ASCII.GetBytes("CIB"));
            return isoMessage;
        }
        /// <summary>
        /// Installments reuse the full sale message and add only ReservedPrivateUseField2, a
        /// 14-character value. It holds six digits of the local date (yyMMdd), a '1' language
        /// indicator, CampaignId right-padded with spaces to six, and a '0' information-text flag.
        /// With CampaignId "A12", the part after the date is "1A12   0". A null CampaignId throws
        /// NullReferenceException, and one longer than six characters is not cut, which lengthens
        /// the field.
        /// </summary>
        private IsoMessage Installment(ExecuteTransactionReq transaction, MessageFormat format)
        {
            IsoMessage message = SaleISo(transaction, format);
            // Takes the date from the server clock (DateTime.Now), not from the request's
            // DateTimeLocalTrxn.
            string val = DateTime.Now.ToString("yyMMdd"); //first 6
            val += (1).ToString().PadLeft(1); //second (Language Indicator)
            val += transaction.CampaignId.PadRight(6, ' '); //third 6 (campaign id)
            val += (0).ToString().PadLeft(1); //infomation text

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.ReservedPrivateUseField2, val);
            return message;
        }

        /// <summary>
        /// Builds one 0320 batch-upload record. It copies the original transaction's processing
        /// code, amount, trace number, local date and time, expiry, entry mode, reason code, RRN,
        /// approval and action codes, and the B60/B62/B63 values that SendBatch prepares. Filtered
        /// EMV data is added whenever ICCardSystemRelatedData is present.
        /// </summary>
        private IsoMessage BatchUpload(ExecuteTransactionReq transaction, MessageFormat format)
        {
            var message = MessageFactory.Instance.NewMessage(MessageFormat.Efinance, Convert.ToInt32(transaction.MessageTypeID, 16));

            // PAN is mandatory. Null or empty aborts before any other field is set.
            if (transaction.PAN != null && transaction.PAN != "")
            {
                byte[] panData = null;
                // Two digits per byte, rounding up for an odd count: a 16-digit PAN needs 8 bytes,
                // and a 19-digit PAN needs 9 + 1 = 10.
                panData = new byte[(transaction.PAN.Length / 2) + (transaction.PAN.Length % 2)];
                IsoValue.ToBcd(transaction.PAN, panData);
                MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.PrimaryAccountNumber, panData);

            }
            else
            {
                throw new SOLRANEXSystemException("PAN Not Set");
            }

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.ProcessingCode, transaction.ProcessingCode.PadLeft(6, '0'));

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.AmountTransaction, transaction.AmountTrxn.PadLeft(12, '0'));

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.SystemTraceAuditNumber, transaction.SystemTraceNr.PadLeft(6, '0'));

            // DateTimeLocalTrxn is read as yyMMddHHmmss. Characters 6–11 give the time, and
            // characters 2–5 (next step) give MMdd. For example, "AABBCCDDEEFF" yields time
            // "DDEEFF" and date "BBCC". A string shorter than 12 characters throws
            // ArgumentOutOfRangeException.
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.TimeLocalTransaction, transaction.DateTimeLocalTrxn.Substring(6, 6));


            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.DateLocalTransaction, transaction.DateTimeLocalTrxn.Substring(2, 4));

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.DateExpiration, transaction.DateExpiration);

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.PointOfServiceEntryMode, transaction.POSEntryMode.PadLeft(3, '0'));

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.NetworkInternationalIdentifier, functionCode);

            // The reason code is padded to two digits here. SaleISo, VoidISo, RefundISo and
            // ReversalISo send it as given.
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.MessageReasonCode, transaction.MsgReasonCode.PadLeft(2, '0'));

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.RetrievalReferenceNumber, transaction.RetrievalRefNr);

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.ApprovalCode, transaction.ApprovalCode);

            // ActionCode is padded to two characters. A null value throws NullReferenceException.
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.ActionCode, transaction.ActionCode.PadLeft(2, '0'));

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CardAcceptorTerminalIdentification, TerminalAcquirerID.PadLeft(8, '0'));

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CardAcceptorIdentificationCode, MerchantAcquirerID.PadRight(15, ' '));

            // B60 is right-padded to 22 characters. SendBatch already pads it, so this matters
            // only for a 0320 built through ConvertToExternalRequest. A null B60 throws.
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.ReservedPrivateUseField1, transaction.B60.PadRight(22, ' '));
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.ReservedPrivateUseField3, transaction.B62);

            // Runs only when B63 is set. The field becomes a 10-byte array whose first two bytes
            // are 0 and 8, followed by the first eight ASCII bytes of B63 padded with spaces. "AB"
            // yields 0, 8, 'A', 'B' and six spaces. Characters past the eighth are dropped by the
            // fixed-length copy.
            if (transaction.B63 != null)
            {
                byte[] v1 = System.Text.Encoding.ASCII.GetBytes(transaction.B63.PadRight(8, ' '));
                byte[] v2 = new byte[10];
                v2[1] = Convert.ToByte(8);
                Array.Copy(v1, 0, v2, 2, 8);
                MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.ReservedPrivateUseField2, v2);
            }
            // EMV data is added whenever ICCardSystemRelatedData is non-null, whatever the POS
            // entry mode. The wrapper's cardholder and application details are also copied back
            // onto the request.
            if (transaction.ICCardSystemRelatedData != null)
            {
                EMVInfoWrapper wrapper = new EMVInfoPlainWrapper();
                wrapper.LoadData(transaction.ICCardSystemRelatedData);

                transaction.CardHolderName = wrapper.CardHolderName;
                transaction.ApplicationID = wrapper.ApplicationID;
                transaction.ApplicationName = wrapper.ApplicationName;
                transaction.ApplicationLabel = wrapper.ApplicationLabel;
                transaction.SignatureRequired = wrapper.SignatureRequired;
                string Field55Content = "";
                // Appends, upper-cased, the string form of each TLV entry whose TagInt is in
                // ALlowedEMVTags, in the wrapper's order. HexConverter.StringToByteArray then
                // turns that text into the field's bytes. The same pattern recurs in the other EMV
                // builders below.
                wrapper.ExtractedTLVList.Where(e => ALlowedEMVTags.Contains(e.TagInt)).ToList().ForEach(v => { Field55Content += v.ToString().ToUpper(); });
                MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CardIssuerReferencedata, HexConverter.StringToByteArray(Field55Content));

            }
            return message;
        }

        /// <summary>
        /// Builds a 0220 offline sale. PAN is mandatory, while track 2 and ApprovalCode are
        /// optional. The middle digit of the entry mode decides whether EMV data (digit 5) or the
        /// expiry date (digit 1) is added; any other digit adds neither.
        /// </summary>
        private IsoMessage SaleOffline(ExecuteTransactionReq transaction, MessageFormat format)
        {
            var message = MessageFactory.Instance.NewMessage(MessageFormat.Efinance, Convert.ToInt32(transaction.MessageTypeID, 16));

            if (transaction.PAN != null && transaction.PAN != "")
            {
                byte[] panData = null;
                panData = new byte[(transaction.PAN.Length / 2) + (transaction.PAN.Length % 2)];
                IsoValue.ToBcd(transaction.PAN, panData);
                MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.PrimaryAccountNumber, panData);

            }
            else
            {
                throw new SOLRANEXSystemException("PAN Not Set");
            }

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.ProcessingCode, transaction.ProcessingCode.PadLeft(6, '0'));

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.AmountTransaction, transaction.AmountTrxn.PadLeft(12, '0'));

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.SystemTraceAuditNumber, transaction.SystemTraceNr.PadLeft(6, '0'));

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.TimeLocalTransaction, transaction.DateTimeLocalTrxn.Substring(6, 6));


            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.DateLocalTransaction, transaction.DateTimeLocalTrxn.Substring(2, 4));

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.PointOfServiceEntryMode, transaction.POSEntryMode.PadLeft(3, '0'));

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.NetworkInternationalIdentifier, functionCode);

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.MessageReasonCode, transaction.MsgReasonCode.PadLeft(2, '0'));

            // Track 2 is packed with ToBcd here. SaleISo's chip branch and RefundISo use
            // ToBcdCustom for the same field.
            if (transaction.Track2Data != null && transaction.Track2Data != "")
            {
                byte[] trackData = null;
                trackData = new byte[(transaction.Track2Data.Length / 2) + (transaction.Track2Data.Length % 2)];
                IsoValue.ToBcd(transaction.Track2Data, trackData);
                MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.DataTrack2, trackData);
            }

            if (transaction.ApprovalCode != null)
            {
                MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.ApprovalCode, transaction.ApprovalCode);
            }

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CardAcceptorTerminalIdentification, TerminalAcquirerID.PadLeft(8, '0'));

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CardAcceptorIdentificationCode, MerchantAcquirerID.PadRight(15, ' '));



            // Takes the middle digit of the three-digit entry mode: "051" gives 5, and "12" pads
            // to "012" and gives 1. A non-digit in that position throws FormatException.
            int posEntryMod = int.Parse(transaction.POSEntryMode.PadLeft(3, '0').Substring(1, 1));

            if (posEntryMod == 5)
            {
                EMVInfoWrapper wrapper = new EMVInfoPlainWrapper();
                // Missing chip data fails here with a dedicated message before LoadData is called.
                if (transaction.ICCardSystemRelatedData == null) throw new SOLRANEXSystemException("ICCardSystemRelatedData Is empty");
                wrapper.LoadData(transaction.ICCardSystemRelatedData);

                transaction.CardHolderName = wrapper.CardHolderName;
                transaction.ApplicationID = wrapper.ApplicationID;
                transaction.ApplicationName = wrapper.ApplicationName;
                transaction.ApplicationLabel = wrapper.ApplicationLabel;
                transaction.SignatureRequired = wrapper.SignatureRequired;
                string Field55Content = "";
                wrapper.ExtractedTLVList.Where(e => ALlowedEMVTags.Contains(e.TagInt)).ToList().ForEach(v => { Field55Content += v.ToString().ToUpper(); });
                MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CardIssuerReferencedata, HexConverter.StringToByteArray(Field55Content));

            }
            else if (posEntryMod == 1)
            {
                // For mode 1, only the expiry is added, taken from DateExpiration as given.
                MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.DateExpiration, transaction.DateExpiration);
            }


            return message;


        }

        /// <summary>
        /// Shared layout for sales, pre-authorizations and installments. Common fields are set
        /// first. Then the first two digits of the padded entry mode choose how card data is sent:
        /// 01 sends PAN and expiry; 02 and 80 send track 2 and PIN data; 05 and 07 parse chip data
        /// and add filtered EMV tags, track 2 and PIN; any other mode throws.
        /// </summary>
        private IsoMessage SaleISo(ExecuteTransactionReq transaction, MessageFormat format)
        {
            var message = MessageFactory.Instance.NewMessage(MessageFormat.Efinance, Convert.ToInt32(transaction.MessageTypeID, 16));

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.ProcessingCode, transaction.ProcessingCode.PadLeft(6, '0'));

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.AmountTransaction, transaction.AmountTrxn.PadLeft(12, '0'));

            // Foreign currency code and settlement amount are added only when the request carries
            // them. ForeignAmount's ToString form is zero-padded to 12.
            if (!string.IsNullOrWhiteSpace(transaction.ForeignCurrencyCode))
            {
                MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.TransactionCurrencyCode, transaction.ForeignCurrencyCode.PadLeft(3, '0'));
            }
            if (transaction.ForeignAmount > 0)
            {
                MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.AmountSettlement, transaction.ForeignAmount.ToString().PadLeft(12, '0'));
            }

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.SystemTraceAuditNumber, transaction.SystemTraceNr.PadLeft(6, '0'));

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.PointOfServiceEntryMode, transaction.POSEntryMode.PadLeft(3, '0'));

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.NetworkInternationalIdentifier, functionCode);

            // The reason code goes in unpadded, as received.
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.MessageReasonCode, transaction.MsgReasonCode);

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CardAcceptorTerminalIdentification, TerminalAcquirerID.PadLeft(8, '0'));

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CardAcceptorIdentificationCode, MerchantAcquirerID.PadRight(15, ' '));
            // ReservedPrivateUseField3 gets the raw trace number here, while VoidISo, RefundISo
            // and OfflineVoidISo pad it to six digits.
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.ReservedPrivateUseField3, transaction.SystemTraceNr);


            // Uses the first two digits, unlike SaleOffline and OfflineVoidISo, which use the
            // middle digit. "051" gives "05", and "21" pads to "021" and gives "02".
            string posEntryMod = transaction.POSEntryMode.PadLeft(3, '0').Substring(0, 2);
            switch (posEntryMod)
            {
                case "01":
                    // Manual entry: PAN and expiry are each optional. If neither is set, the
                    // message carries no card data.
                    if (transaction.PAN != null && transaction.PAN != "")
                    {
                        byte[] panData = null;
                        panData = new byte[(transaction.PAN.Length / 2) + (transaction.PAN.Length % 2)];
                        IsoValue.ToBcd(transaction.PAN, panData);
                        MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.PrimaryAccountNumber, panData);
                    }
                    if (!string.IsNullOrEmpty(transaction.DateExpiration))
                    {
                        MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.DateExpiration, transaction.DateExpiration);
                    }
                    break;
                case "02":
                case "80":
                    {
                        if (transaction.Track2Data != null && transaction.Track2Data != "")
                        {
                            byte[] trackData = null;
                            trackData = new byte[(transaction.Track2Data.Length / 2) + (transaction.Track2Data.Length % 2)];
                            IsoValue.ToBcd(transaction.Track2Data, trackData);
                            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.DataTrack2, trackData);
                            // After packing, PAN and expiry on the request are re-derived from
                            // track 2. A track with no '=' throws IndexOutOfRangeException here,
                            // after DataTrack2 has already been set.
                            transaction.PAN = transaction.Track2Data.Split('=')[0];
                            transaction.DateExpiration = transaction.Track2Data.Split('=')[1].Substring(0, 4);
                        }

                        if (!string.IsNullOrEmpty(transaction.PINData))
                        {
                            // PINData is hex text and is converted to bytes.
                            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.PersonalIdentificationNumberdata, HexConverter.StringToByteArray(transaction.PINData));
                        }
                        break;
                    }
                case "05":
                case "07":
                    {
                        //This is a EMV transaction
                        EMVInfoWrapper wrapper = new EMVInfoPlainWrapper();
                        // LoadData parses the chip data. The wrapper's properties read below
                        // (cardholder, application, Track2Data, OnlinePinBlock, ExtractedTLVList)
                        // come from it.
                        wrapper.LoadData(transaction.ICCardSystemRelatedData);
                        transaction.CardHolderName = wrapper.CardHolderName;
                        transaction.ApplicationID = wrapper.ApplicationID;
                        transaction.ApplicationName = wrapper.ApplicationName;
                        transaction.ApplicationLabel = wrapper.ApplicationLabel;
                        transaction.SignatureRequired = wrapper.SignatureRequired;
                        string Field55Content = "";
                        wrapper.ExtractedTLVList.Where(e => ALlowedEMVTags.Contains(e.TagInt)).ToList().ForEach(v => { Field55Content += v.ToString().ToUpper(); });
                        MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CardIssuerReferencedata, HexConverter.StringToByteArray(Field55Content));

                        // Track 2 found in the chip data replaces the request's value and is
                        // written back to the request. The request's own track 2 is used only when
                        // the chip has none.
                        if (wrapper.Track2Data != null)
                        {
                            transaction.Track2Data = wrapper.Track2Data;
                        }

                        if (transaction.Track2Data != null && transaction.Track2Data != "")
                        {
                            byte[] trackData = null;
                            trackData = new byte[(transaction.Track2Data.Length / 2) + (transaction.Track2Data.Length % 2)];
                            // Chip-sourced track 2 is packed with ToBcdCustom rather than ToBcd,
                            // as in RefundISo.
                            IsoValue.ToBcdCustom(transaction.Track2Data, trackData);
                            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.DataTrack2, trackData);

                        }

                        if (!string.IsNullOrEmpty(transaction.PINData))
                        {
                            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.PersonalIdentificationNumberdata, HexConverter.StringToByteArray(transaction.PINData));
                        }

                        // An online PIN block from the chip is written after PINData, so it is the
                        // later value for the PIN field. With a PINKey, it is re-encrypted by
                        // EncryptPIN and upper-cased. Without one, the wrapper's block is set as a
                        // string rather than as bytes.
                        if (wrapper.OnlinePinBlock != null && wrapper.OnlinePinBlock != "")
                        {
                            if (transaction.PINKey != null && transaction.PINKey != "")
                            {

                                string encPIN = EncryptPIN(transaction, wrapper).ToUpper();
                                MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.PersonalIdentificationNumberdata, encPIN);
                            }
                            else
                            {
                                MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.PersonalIdentificationNumberdata, wrapper.OnlinePinBlock);
                            }
                        }

                        break;
                    }
                default:
                    // Any mode whose first two padded digits are not 01, 02, 80, 05 or 07 (for
                    // example "901") ends the build with an exception.
                    throw new SOLRANEXSystemException("Unkown POS Entry Mode " + transaction.POSEntryMode);
            }


            return message;

        }
        /// <summary>
        /// Builds a void of an earlier transaction. PAN is mandatory, and the original RRN and
        /// approval code are echoed. The amount appears both in AmountTransaction and, padded to
        /// 12, in ReservedPrivateUseField1.
        /// </summary>
        private IsoMessage VoidISo(ExecuteTransactionReq transaction, MessageFormat format)
        {
            var message = MessageFactory.Instance.NewMessage(MessageFormat.Efinance, Convert.ToInt32(transaction.MessageTypeID, 16));
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.ProcessingCode, transaction.ProcessingCode.PadLeft(6, '0'));

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.AmountTransaction, transaction.AmountTrxn.PadLeft(12, '0'));

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.SystemTraceAuditNumber, transaction.SystemTraceNr.PadLeft(6, '0'));

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.PointOfServiceEntryMode, transaction.POSEntryMode.PadLeft(3, '0'));

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.NetworkInternationalIdentifier, functionCode);

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.MessageReasonCode, transaction.MsgReasonCode);

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CardAcceptorTerminalIdentification, TerminalAcquirerID.PadLeft(8, '0'));

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CardAcceptorIdentificationCode, MerchantAcquirerID.PadRight(15, ' '));

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.ReservedPrivateUseField3, transaction.SystemTraceNr.PadLeft(6, '0'));

            if (transaction.PAN != null && transaction.PAN != "")
            {
                byte[] panData = null;
                panData = new byte[(transaction.PAN.Length / 2) + (transaction.PAN.Length % 2)];
                IsoValue.ToBcd(transaction.PAN, panData);
                MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.PrimaryAccountNumber, panData);

                MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.TimeLocalTransaction, transaction.DateTimeLocalTrxn.Substring(6, 6));
            }
            else
            {
                throw new SOLRANEXSystemException("PAN not set");
            }

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.TimeLocalTransaction, transaction.DateTimeLocalTrxn.Substring(6, 6));


            // Same yyMMddHHmmss slicing as BatchUpload: characters 2–5 become MMdd.
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.DateLocalTransaction, transaction.DateTimeLocalTrxn.Substring(2, 4));

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.DateExpiration, transaction.DateExpiration);

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.RetrievalReferenceNumber, transaction.RetrievalRefNr);

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.ApprovalCode, transaction.ApprovalCode);

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.ReservedPrivateUseField1, transaction.AmountTrxn.PadLeft(12, '0'));

            return message;


        }

        /// <summary>
        /// Builds a 0220 offline void. AmountTransaction is always twelve zeros, the voided amount
        /// goes into ReservedPrivateUseField1, and the padded trace number goes into
        /// ReservedPrivateUseField3. EMV tags are added only when the middle digit of the entry
        /// mode is 5.
        /// </summary>
        private IsoMessage OfflineVoidISo(ExecuteTransactionReq transaction, MessageFormat format)
        {
            var message = MessageFactory.Instance.NewMessage(MessageFormat.Efinance, Convert.ToInt32(transaction.MessageTypeID, 16));



            if (transaction.PAN != null && transaction.PAN != "")
            {
                byte[] panData = null;
                panData = new byte[(transaction.PAN.Length / 2) + (transaction.PAN.Length % 2)];
                IsoValue.ToBcd(transaction.PAN, panData);
                MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.PrimaryAccountNumber, panData);

            }
            else
            {
                throw new SOLRANEXSystemException("PAN not set");
            }

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.ProcessingCode, transaction.ProcessingCode.PadLeft(6, '0'));

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.AmountTransaction, "000000000000");
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.SystemTraceAuditNumber, transaction.SystemTraceNr.PadLeft(6, '0'));

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.TimeLocalTransaction, transaction.DateTimeLocalTrxn.Substring(6, 6));


            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.DateLocalTransaction, transaction.DateTimeLocalTrxn.Substring(2, 4));
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.DateExpiration, transaction.DateExpiration);

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.PointOfServiceEntryMode, transaction.POSEntryMode.PadLeft(3, '0'));

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.NetworkInternationalIdentifier, functionCode);

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.MessageReasonCode, transaction.MsgReasonCode);

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.RetrievalReferenceNumber, transaction.RetrievalRefNr);

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.ApprovalCode, transaction.ApprovalCode);

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.ActionCode, transaction.ActionCode);

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CardAcceptorTerminalIdentification, TerminalAcquirerID.PadLeft(8, '0'));

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CardAcceptorIdentificationCode, MerchantAcquirerID.PadRight(15, ' '));



            // Same middle-digit rule as SaleOffline: "051" gives 5. A non-digit throws
            // FormatException.
            int posEntryMod = int.Parse(transaction.POSEntryMode.PadLeft(3, '0').Substring(1, 1));

            if (posEntryMod == 5)
            {
                EMVInfoWrapper wrapper = new EMVInfoPlainWrapper();
                wrapper.LoadData(transaction.ICCardSystemRelatedData);

                transaction.CardHolderName = wrapper.CardHolderName;
                transaction.ApplicationID = wrapper.ApplicationID;
                transaction.ApplicationName = wrapper.ApplicationName;
                transaction.ApplicationLabel = wrapper.ApplicationLabel;
                transaction.SignatureRequired = wrapper.SignatureRequired;
                string Field55Content = "";
                wrapper.ExtractedTLVList.Where(e => ALlowedEMVTags.Contains(e.TagInt)).ToList().ForEach(v => { Field55Content += v.ToString().ToUpper(); });
                MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CardIssuerReferencedata, HexConverter.StringToByteArray(Field55Content));

            }


            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.ReservedPrivateUseField1, transaction.AmountTrxn.PadLeft(12, '0'));
            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.ReservedPrivateUseField3, transaction.SystemTraceNr.PadLeft(6, '0'));

            return message;

        }

        /// <summary>
        /// Builds a refund. Card data travels only in track 2, PIN data and, for entry modes
        /// starting with 05, chip data; no PrimaryAccountNumber or expiry field is set.
        /// RetrievalRefNr is included only when it is non-blank.
        /// </summary>
        private IsoMessage RefundISo(ExecuteTransactionReq transaction, MessageFormat format)
        {
            var message = MessageFactory.Instance.NewMessage(MessageFormat.Efinance, Convert.ToInt32(transaction.MessageTypeID, 16));

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.ProcessingCode, transaction.ProcessingCode.PadLeft(6, '0'));

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.AmountTransaction, transaction.AmountTrxn.PadLeft(12, '0'));

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.SystemTraceAuditNumber, transaction.SystemTraceNr.PadLeft(6, '0'));

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.PointOfServiceEntryMode, transaction.POSEntryMode.PadLeft(3, '0'));

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.NetworkInternationalIdentifier, functionCode);

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.MessageReasonCode, transaction.MsgReasonCode);

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CardAcceptorTerminalIdentification, TerminalAcquirerID.PadLeft(8, '0'));

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CardAcceptorIdentificationCode, MerchantAcquirerID.PadRight(15, ' '));

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.ReservedPrivateUseField3, transaction.SystemTraceNr.PadLeft(6, '0'));

            if (!string.IsNullOrWhiteSpace(transaction.RetrievalRefNr))
            {
                MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.RetrievalReferenceNumber, transaction.RetrievalRefNr);
            }

            if (transaction.Track2Data != null && transaction.Track2Data != "")
            {
                byte[] trackData = null;
                trackData = new byte[(transaction.Track2Data.Length / 2) + (transaction.Track2Data.Length % 2)];
                IsoValue.ToBcdCustom(transaction.Track2Data, trackData);
                MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.DataTrack2, trackData);

            }

            if (!string.IsNullOrEmpty(transaction.PINData))
            {
                MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.PersonalIdentificationNumberdata, HexConverter.StringToByteArray(transaction.PINData));
            }
            // EMV tags are added only when both the entry mode and the chip data are non-blank and
            // the first two padded digits are 05. Mode 07 and all others add nothing here, unlike
            // SaleISo.
            if (!string.IsNullOrWhiteSpace(transaction.POSEntryMode) && !string.IsNullOrWhiteSpace(transaction.ICCardSystemRelatedData))
            {

                string posEntryMod = transaction.POSEntryMode.PadLeft(3, '0').Substring(0, 2);
                switch (posEntryMod)
                {
                    case "05":
                        {
                            EMVInfoWrapper wrapper = new EMVInfoPlainWrapper();
                            wrapper.LoadData(transaction.ICCardSystemRelatedData);

                            transaction.CardHolderName = wrapper.CardHolderName;
                            transaction.ApplicationID = wrapper.ApplicationID;
                            transaction.ApplicationName = wrapper.ApplicationName;
                            transaction.ApplicationLabel = wrapper.ApplicationLabel;
                            transaction.SignatureRequired = wrapper.SignatureRequired;
                            string Field55Content = "";
                            wrapper.ExtractedTLVList.Where(e => ALlowedEMVTags.Contains(e.TagInt)).ToList().ForEach(v => { Field55Content += v.ToString().ToUpper(); });
                            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CardIssuerReferencedata, HexConverter.StringToByteArray(Field55Content));
                            break;
                        }

                }
            }
            return message;

        }

        /// <summary>
        /// Builds a 0500 settlement with no card or amount fields. BatchID goes into
        /// ReservedPrivateUseField1 as given, and B63 goes into ReservedPrivateUseField2,
        /// right-padded with '0' to 90 characters. A null B63 throws NullReferenceException, and
        /// one longer than 90 is kept whole.
        /// </summary>
        private IsoMessage SettlmentISo(ExecuteTransactionReq transaction, MessageFormat format)
        {
            var message = MessageFactory.Instance.NewMessage(MessageFormat.Efinance, Convert.ToInt32(transaction.MessageTypeID, 16));

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.ProcessingCode, transaction.ProcessingCode.PadLeft(6, '0'));

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.SystemTraceAuditNumber, transaction.SystemTraceNr.PadLeft(6, '0'));

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.NetworkInternationalIdentifier, functionCode);

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CardAcceptorTerminalIdentification, TerminalAcquirerID.PadLeft(8, '0'));

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CardAcceptorIdentificationCode, MerchantAcquirerID.PadRight(15, ' '));

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.ReservedPrivateUseField1, transaction.BatchID);

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.ReservedPrivateUseField2, transaction.B63.PadRight(90, '0'));

            return message;
        }

        /// <summary>
        /// Builds a 0400 reversal from the original financial fields. PAN and expiry are added
        /// together only when PAN is set; without one, no exception is raised.
        /// </summary>
        private IsoMessage ReversalISo(ExecuteTransactionReq transaction, MessageFormat format)
        {
            var message = MessageFactory.Instance.NewMessage(MessageFormat.Efinance, Convert.ToInt32(transaction.MessageTypeID, 16));

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.ProcessingCode, transaction.ProcessingCode.PadLeft(6, '0'));

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.AmountTransaction, transaction.AmountTrxn.PadLeft(12, '0'));

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.SystemTraceAuditNumber, transaction.SystemTraceNr.PadLeft(6, '0'));

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.NetworkInternationalIdentifier, functionCode);

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.MessageReasonCode, transaction.MsgReasonCode);

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CardAcceptorTerminalIdentification, TerminalAcquirerID.PadLeft(8, '0'));

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CardAcceptorIdentificationCode, MerchantAcquirerID.PadRight(15, ' '));

            if (transaction.PAN != null && transaction.PAN != "")
            {
                byte[] panData = null;
                panData = new byte[(transaction.PAN.Length / 2) + (transaction.PAN.Length % 2)];
                IsoValue.ToBcd(transaction.PAN, panData);
                MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.PrimaryAccountNumber, panData);
                MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.DateExpiration, transaction.DateExpiration);
            }

            return message;
        }

        /// <summary>
        /// 0800 network-management messages carry only the processing code, trace number, the
        /// functionCode value, and the terminal and merchant IDs.
        /// </summary>
        private IsoMessage NetworkISo(ExecuteTransactionReq transaction, MessageFormat format)
        {
            var message = MessageFactory.Instance.NewMessage(MessageFormat.Efinance, Convert.ToInt32(transaction.MessageTypeID, 16));

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.ProcessingCode, transaction.ProcessingCode.PadLeft(6, '0'));

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.SystemTraceAuditNumber, transaction.SystemTraceNr.PadLeft(6, '0'));

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.NetworkInternationalIdentifier, functionCode);

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CardAcceptorTerminalIdentification, TerminalAcquirerID.PadLeft(8, '0'));

            MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.CardAcceptorIdentificationCode, MerchantAcquirerID.PadRight(15, ' '));

            return message;
        }

        /// <summary>
        /// Sends every record packed in transaction.B60 as its own 0320 over one Host connection.
        /// Records are separated by '|' and their values by ','. It stops at the first reply whose
        /// ActionCode is present and not "00" and returns that reply; otherwise it returns the last
        /// reply. If Connect throws, Disconnect is not called, because the try begins after it.
        /// Once connected, the finally disconnects on every exit.
        /// </summary>
        public override IsoMessage SendBatch(ExecuteTransactionReq transaction, MessageFormat format)
        {
            // Starting value only. Even an empty B60 splits into one record, so the loop always
            // either replaces this value or throws.
            IsoMessage lastMessage = new IsoMessage();
            var connection = Host;
            connection.Connect();
            try
            {
            // Trailing '|' characters are trimmed so that a terminating separator adds no empty
            // record: "r1|r2|" gives two records.
            string[] batchRecords = transaction.B60.TrimEnd('|').Split('|');
            for (int i = 0; i < batchRecords.Length; i++)
            {
                // The JSON round trip gives each record its own copy of the request. The fields
                // set below, and the values BatchUpload writes back, therefore do not reach the
                // caller's transaction or the next record.
                ExecuteTransactionReq request = JsonConvert.DeserializeObject<ExecuteTransactionReq>(JsonConvert.SerializeObject(transaction));
                // Each record needs at least 13 values (indexes 0–12), with an optional 14th;
                // fewer throws IndexOutOfRangeException. Trailing commas are trimmed first, so an
                // empty last value is dropped before this count.
                string[] inBatchRecord = batchRecords[i].TrimEnd(',').Split(',');
                request.PAN = inBatchRecord[1];
                request.ProcessingCode = inBatchRecord[2];
                request.AmountTrxn = inBatchRecord[3].PadLeft(12, '0');
                request.DateTimeLocalTrxn = inBatchRecord[5];
                request.DateExpiration = inBatchRecord[6];
                request.POSEntryMode = inBatchRecord[7].PadLeft(3, '0');
                request.MsgReasonCode = inBatchRecord[8];
                request.RetrievalRefNr = inBatchRecord[9];
                request.ApprovalCode = inBatchRecord[10];
                request.ActionCode = inBatchRecord[11];


                // B60 joins value 0 with value 4 zero-padded to six, then space-pads to 22. "A1"
                // and "123" give "A1000123" followed by 14 spaces.
                request.B60 = (inBatchRecord[0] + inBatchRecord[4].PadLeft(6, '0'));
                request.B60 = request.B60.PadRight(22, ' ');
                request.B62 = inBatchRecord[12].PadLeft(6, '0');
                // A 14th value becomes B63 with the prefix "1610". BatchUpload keeps only the
                // first eight characters of B63, so at most four characters of that value are
                // sent.
                if (inBatchRecord.Length == 14)
                {
                    request.B63 = "1610" + inBatchRecord[13];
                }
                else
                {
                    request.B63 = null;
                }

                IsoMessage message = BatchUpload(request, format);
                // The reply is cast to IsoMessage, so a reply of any other type throws
                // InvalidCastException. The finally block still disconnects.
                IsoMessage retResponse = (IsoMessage)connection.SendMessageOnConnected(new IsoMessageReq()
                {
                    ISO = message.ToString(),
                    MessageBuffer = message.GetBytes()
                });
                // A reply with no ActionCode field counts as success, and the loop continues.
                if (!(retResponse.GetField((int)ISOFields.ActionCode)==null) && retResponse.GetField((int)ISOFields.ActionCode).Value.ToString() != "00")
                {
                    return retResponse;
                }
                lastMessage = retResponse;

            }
            return lastMessage;
            }
            finally
            {
                connection.Disconnect();
            }
        }

        /// <summary>
        /// Re-encrypts the chip's online PIN block. Dcrypt3DES receives the result of
        /// GetEncryptionKeysFromHost(transaction) together with transaction.PINKey, and its output
        /// is the key that Encrypt3DES applies to OnlinePinBlock. Any failure is logged through
        /// LogException and rethrown to SaleISo.
        /// </summary>
        private string EncryptPIN(ExecuteTransactionReq transaction, EMVInfoWrapper swipeEmvData)
        {
            try
            {
                string pinEncKey = DUKPTDecrypter.Dcrypt3DES(GetEncryptionKeysFromHost(transaction), transaction.PINKey);

                LogManager.LogMessage("set online PIN", 15);

                return DUKPTDecrypter.Encrypt3DES(swipeEmvData.OnlinePinBlock, pinEncKey);
            }
            catch (Exception ex)
            {
                LogException(ex);
                throw ex;
            }
        }


        /// <summary>
        /// Builds a settlement message from a SettlementModel using MessageFormat.Eichrom rather
        /// than the Efinance layout the other builders use. BatchTotals must be at least 105
        /// characters and goes into ReservedPrivateUseField2 unpadded. STAN, Acquirer, TerminalID,
        /// MerchantID and BatchID are zero-left-padded to 6, 3, 8, 15 and 6.
        /// </summary>
        public override IsoMessage ConvertSettlementModelToISO(SettlementModel settlement, MessageFormat format)
        {
            if (settlement.BatchTotals == null || settlement.BatchTotals.Length < 105)
            {
                throw new SOLRANEXSystemException("Invalid Settlement Totals Length");
            }
            var isoMessage = MessageFactory.Instance.NewMessage(MessageFormat.Eichrom, Convert.ToInt32(settlement.MessageTypeID, 16));
            MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.ProcessingCode, settlement.ProcessingCode.PadLeft(6, '0'));
            MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.SystemTraceAuditNumber, settlement.STAN.PadLeft(6, '0'));
            MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.NetworkInternationalIdentifier, settlement.Acquirer.PadLeft(3, '0'));
            MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.CardAcceptorTerminalIdentification, settlement.TerminalID.PadLeft(8, '0'));
            MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.CardAcceptorIdentificationCode, settlement.MerchantID.PadLeft(15, '0'));
            MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.ReservedPrivateUseField1, settlement.BatchID.PadLeft(6, '0'));
            MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.ReservedPrivateUseField2, settlement.BatchTotals);
            return isoMessage;
        }

        /// <summary>
        /// Copies reply fields onto internalResponse and skips any field the reply lacks.
        /// ProcessingCode is the exception: it must be present, or ToString throws
        /// NullReferenceException. Replies matching the MT0914 / PC970000 constants take the
        /// currency-conversion path and return early. All other replies also get chip data,
        /// ReservedPrivateUseField2 and ReservedPrivateUseField3 as hex strings.
        /// </summary>
        public override void ConvertFromExternalResponse(ExternalResponseBase externalResponse, ExecuteTransactionRes internalResponse)
        {
            var isoResponse = (IsoMessage)externalResponse;
            internalResponse.MessageTypeID = isoResponse.TypeStr;
            internalResponse.ProcessingCode = isoResponse.GetObjectValue(ISOFields.ProcessingCode).ToString().PadLeft(6, '0');
            if (isoResponse.GetObjectValue(ISOFields.AmountTransaction) != null)
            {
                internalResponse.AmountTrxn = isoResponse.GetObjectValue(ISOFields.AmountTransaction).ToString();
            }
            if (isoResponse.GetObjectValue(ISOFields.SystemTraceAuditNumber) != null)
            {
                internalResponse.SystemTraceNr = isoResponse.GetObjectValue(ISOFields.SystemTraceAuditNumber).ToString();
            }
            if (isoResponse.GetObjectValue(ISOFields.TimeLocalTransaction) != null)
            {
                // Holds only the time (HHmmss) until it is combined with the date below.
                internalResponse.DateTimeLocalTrxn = isoResponse.GetObjectValue(ISOFields.TimeLocalTransaction).ToString();
            }
            if (isoResponse.GetObjectValue(ISOFields.DateLocalTransaction) != null)
            {
                internalResponse.DateEffective = isoResponse.GetObjectValue(ISOFields.DateLocalTransaction).ToString().PadLeft(4, '0');
            }
            try
            {
                // The reply date (MMdd) and time (HHmmss) are parsed together as MMddHHmmss, a
                // pattern with no year, then rewritten as yyMMddHHmmss with the year digits in
                // front. A parse failure is logged and swallowed, leaving DateTimeLocalTrxn as the
                // bare time.
                if (internalResponse.DateEffective != null && internalResponse.DateTimeLocalTrxn != null)
                {
                    internalResponse.DateTime = DateTime.ParseExact(internalResponse.DateEffective + internalResponse.DateTimeLocalTrxn, "MMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);
                }
                if (internalResponse.DateTime!=null)
                {
                    internalResponse.DateTimeLocalTrxn = internalResponse.DateTime.Value.ToString("yyMMddHHmmss");
                }
            }
            catch (Exception e)
            {
                LogException(e);
            }
            if (isoResponse.GetObjectValue(ISOFields.NetworkInternationalIdentifier) != null)
            {
                internalResponse.FunctionCode = isoResponse.GetObjectValue(ISOFields.NetworkInternationalIdentifier).ToString();
            }
            if (isoResponse.GetObjectValue(ISOFields.RetrievalReferenceNumber) != null)
            {
                internalResponse.RetrievalRefNr = isoResponse.GetObjectValue(ISOFields.RetrievalReferenceNumber).ToString();
            }
            if (isoResponse.GetObjectValue(ISOFields.ApprovalCode) != null)
            {
                internalResponse.ApprovalCode = isoResponse.GetObjectValue(ISOFields.ApprovalCode).ToString();
            }
            if (isoResponse.GetObjectValue(ISOFields.ActionCode) != null)
            {
                internalResponse.ActionCode = isoResponse.GetObjectValue(ISOFields.ActionCode).ToString();
                try
                {
                    // ActionCode is parsed as an integer for each cached entry, so "05" matches
                    // Code 5. A non-numeric code throws inside the lookup, is logged, and leaves
                    // Message unchanged. With no match, Message becomes empty.
                    TransactionResponseCode transactionResponseCode = CacheManager.Instance.TransactionResponseList.FirstOrDefault(t => t.Code == int.Parse(internalResponse.ActionCode));
                    internalResponse.Message = transactionResponseCode == null ? "" : transactionResponseCode.Description;
                }
                catch (Exception ex)
                {
                    LogException(ex);
                }
            }
            if (isoResponse.GetObjectValue(ISOFields.CardAcceptorTerminalIdentification) != null)
            {
                internalResponse.CardAcceptorTerminalID = isoResponse.GetObjectValue(ISOFields.CardAcceptorTerminalIdentification).ToString();
            }

            // Currency-conversion replies are identified by message type and processing code
            // together.
            if (internalResponse.MessageTypeID == MessageTypeConstants.MT0914 && internalResponse.ProcessingCode == ProcessingCodeConstants.PC970000)
            {
                if (isoResponse.GetObjectValue(ISOFields.CardIssuerReferencedata) != null)
                {
                    // Exchange rate and margin arrive as byte arrays and are read as ASCII text,
                    // not converted to hex like the chip data below.
                    internalResponse.ExchangeRate = System.Text.Encoding.ASCII.GetString((byte[])isoResponse.GetObjectValue(ISOFields.CardIssuerReferencedata));
                }
                if (isoResponse.GetObjectValue(ISOFields.CardIssuerReferencedataC) != null)
                {
                    internalResponse.MarginRatePercentage = System.Text.Encoding.ASCII.GetString((byte[])isoResponse.GetObjectValue(ISOFields.CardIssuerReferencedataC));
                }

                if (isoResponse.GetObjectValue(ISOFields.TransactionCurrencyCode)!=null)
                {
                    internalResponse.ForeignCurrencyCode = isoResponse.GetObjectValue(ISOFields.TransactionCurrencyCode).ToString();
                }

                if (isoResponse.GetObjectValue(ISOFields.AmountSettlement) != null)
                {
                    // AmountSettlement replaces the AmountTrxn copied earlier, so this reply
                    // reports that value in AmountTrxn.
                    internalResponse.AmountTrxn = isoResponse.GetObjectValue(ISOFields.AmountSettlement).ToString();
                }





                // Returning here skips the chip and private-field mapping below for
                // currency-conversion replies.
                return;
            }
            if (isoResponse.GetObjectValue(ISOFields.CardIssuerReferencedata) != null)
            {
                // Byte fields become hex text via HexConverter.ByteArrayToString. The casts
                // require the factory to have parsed these fields as byte[].
                internalResponse.ICCardSystemRelatedData = HexConverter.ByteArrayToString((byte[])isoResponse.GetObjectValue(ISOFields.CardIssuerReferencedata));
            }
            if (isoResponse.GetObjectValue(ISOFields.ReservedPrivateUseField2) != null)
            {
                internalResponse.field63 = HexConverter.ByteArrayToString((byte[])isoResponse.GetObjectValue(ISOFields.ReservedPrivateUseField2));
            }
            if (isoResponse.GetObjectValue(ISOFields.ReservedPrivateUseField3) != null)
            {
                internalResponse.B62 = HexConverter.ByteArrayToString((byte[])isoResponse.GetObjectValue(ISOFields.ReservedPrivateUseField3));
            }
        }



        /// <summary>
        /// Accepts every request; this adapter performs no terminal-merchant check.
        /// </summary>
        public override bool CheckTerminalWithMerchant(ExecuteTransactionReq request)
        {
            return true;
        }

        /// <summary>
        /// Never asks for an SMS, and none of the arguments are read.
        /// </summary>
        public override SMSModel GenerateSMSTemplate(ExecuteTransactionReq inRequest, ExecuteTransactionRes inResponse, ExternalRequestBase exRequest, ExternalResponseBase exResponse, long? bankId)
        {
           
            return new SMSModel { IsSendSMS = false };
        }
    }
}
