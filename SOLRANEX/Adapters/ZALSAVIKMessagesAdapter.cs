/*
 * Builds outgoing host messages from internal transaction requests and maps host replies back onto
 * internal response objects. ConvertToExternalRequest normalises the request and then picks one
 * private builder by message type ID and processing code. Each builder fills fields through
 * MessageFactory.Instance, using the request plus the inherited TerminalAcquirerID and
 * MerchantAcquirerID. Several builders also write derived values (PAN, expiry, card holder and
 * application data, track2) back onto the caller's request object, so the caller sees them after
 * the call. SendBatch reuses BatchUpload for every record over one open host connection, and
 * ConvertFromExternalResponse is the reverse path for replies.
 */
using System;
using System.Linq;
using Common.Exceptions;
using Common.Message.IntegrationMessages;
using SOLRANEX.DUKPKey;
using SOLRANEX.ISOEngine;
using SOLRANEX.TLVParser;

namespace SOLRANEX.Adapters
{

    /// <summary>
    /// Adapter whose working members are the request builders, SendBatch,
    /// ConvertSettlementModelToISO and the IsoMessage overload of ConvertFromExternalResponse. The
    /// remaining overrides either throw NotSupportedException or return fixed values.
    /// </summary>
    public class ZALSAVIKMessagesAdapter : ISOMessagesAdapter
    {
        /// <summary>
        /// Whitelist of tag numbers compared against each extracted TLV's TagInt. Only matching
        /// TLVs are copied into ICC_DATA, in the order the parser returns them. A tag added here is
        /// sent by every builder that fills ICC_DATA: SaleISo, SaleOffline, OfflineVoidISo and
        /// RefundISo.
        /// </summary>
        private int[] ALlowedEMVTags = new int[23]{
            0x82,0x84,0x95,0x9a,0x9c,0x5f2a,0x9f02,0x9f03,0x9f10,0x9f1a,0x9f26,0x9f27,0x9f36,0x9f37,0x5f34,0x9f09,0x9f1e,0x9f33,0x9f35,0x9f41,0x9f53,0x9f34,0x9f6e
        };
        /// <summary>
        /// Direct conversion is not offered by this adapter; any caller reaching it gets
        /// NotSupportedException.
        /// </summary>
        public override ExternalRequestBase ConvertToDCRequest(Common.Message.CubeMessages.ExecuteTransactionReq internalRequest, ExternalRequestBase request)
        {
            throw new NotSupportedException();

        }
        /// <summary>
        /// Routes on the padded type ID: 0200 by processing code, 0400, 0500, 0320 and 0800 each to
        /// one builder, 0220 to offline void or offline sale, 0904 and 0100 only for one processing
        /// code each. Any other type ID throws. The format argument is handed to the builders, but
        /// they ignore it and build ALVAVEX messages. The request object is mutated in place, so
        /// the caller keeps the padded type ID, any remapped codes and any fields derived from
        /// track2.
        /// </summary>
        public override ExternalRequestBase ConvertToExternalRequest(Common.Message.CubeMessages.ExecuteTransactionReq transaction, Common.Constants.MessageFormat format)
        {


            IsoMessage msg = MessageFactory.Instance.NewMessage(Common.Constants.MessageFormat.ALVAVEX,
                                                        Convert.ToInt32(transaction.MessageTypeID, 16), false);
            // Padding lets a three-digit type such as "200" become "0200" and match the string
            // comparisons below. The padded value stays on the caller's request.
            transaction.MessageTypeID = transaction.MessageTypeID.PadLeft(4, '0');
            // Worked example: "1234567890123456=2512101?" loses the trailing '?' and gives PAN
            // "1234567890123456" and DateExpiration "2512", the first four characters after '='. A
            // track2 without '=' yields a one-element split, and index [1] throws
            // IndexOutOfRangeException. Fewer than four characters after '=' makes Substring
            // throw. Settlement requests (0500) skip this step entirely.
            if (!string.IsNullOrEmpty(transaction.Track2Data) && transaction.MessageTypeID != "0500")
            {
                transaction.Track2Data = transaction.Track2Data.TrimEnd('?');
                transaction.PAN = transaction.Track2Data.Split('=')[0];
                transaction.DateExpiration = transaction.Track2Data.Split('=')[1].Substring(0, 4);
            }

            // A 0200 with processing code 200100 is rewritten to 0100 / 300000 before routing. The
            // 0200 test below then fails, and the request reaches the 0100 branch, passes the
            // amount check there and is built by PreauthorizationISo.
            if (transaction.MessageTypeID == "0200" && transaction.ProcessingCode == "200100")
            {
                transaction.MessageTypeID = "0100";
                transaction.ProcessingCode = "300000";
            }
            if (transaction.MessageTypeID == "0200")
            {
                // Every 0200 builder needs an amount, so a null or empty AmountTrxn is rejected
                // before any builder runs.
                if (string.IsNullOrEmpty(transaction.AmountTrxn))
                {
                    throw new SOLRANEXSystemException("Transaction Data Not Set");
                }
                // Processing codes under 0200 map as follows: 200000 goes to refund, 020000 or
                // 220000 to void, 000000 to sale and 002000 to installment.
                if (transaction.ProcessingCode == "200000")
                {
                    msg = RefundISo(transaction, format);
                }
                else if (transaction.ProcessingCode == "020000" || transaction.ProcessingCode == "220000")
                {
                    msg = VoidISo(transaction, format);
                }

                else if (transaction.ProcessingCode == "000000")
                {
                    msg = SaleISo(transaction, format);
                }else if (transaction.ProcessingCode == "002000")
                {
                    msg = Installment(transaction, format);
                }
                else
                {
                    // Any other processing code under 0200 ends here. A 200100 never does, because
                    // the remap above has already moved it to 0100.
                    throw new SOLRANEXSystemException("ProcessingCode Not valid");
                }
            }
            else if (transaction.MessageTypeID == "0400")
            {
                msg = ReversalISo(transaction, format);
            }
            else if (transaction.MessageTypeID == "0500")
            {
                msg = SettlmentISo(transaction, format);
            }
            else if (transaction.MessageTypeID == "0320")
            {
                msg = BatchUpload(transaction, format);
            }
            else if (transaction.MessageTypeID == "0800")
            {
                msg = NetworkISo(transaction, format);
            }
            else if (transaction.MessageTypeID == "0220")
            {
                // Only 020000 selects the offline void. Every other processing code under 0220 is
                // built as an offline sale without further checks.
                if (transaction.ProcessingCode == "020000")
                {
                    msg = OfflineVoidISo(transaction, format);
                }
                else
                {
                    msg = SaleOffline(transaction, format);

                }
            }
            else if (transaction.MessageTypeID == "0904")
            {
                // A 0904 message is accepted only with processing code 970000.
                if (transaction.ProcessingCode == "970000")
                {
                    msg = DynamicCurrencyConversion(transaction, format);
                }
                else
                {
                    throw new SOLRANEXSystemException("ProcessingCode Not valid");
                }
            }
            else if (transaction.MessageTypeID == "0100")
            {
                // Applies the same amount guard as the 0200 path. Requests remapped from 0200 /
                // 200100 also pass through it.
                if (string.IsNullOrEmpty(transaction.AmountTrxn))
                {
                    throw new SOLRANEXSystemException("Transaction Data Not Set");
                }
                if (transaction.ProcessingCode == "300000")
                {
                    msg = PreauthorizationISo(transaction, format);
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
            // Called on whichever message the branches produced, right before both serialised
            // forms are taken from it.
            msg.CleanUpFields();
            // The result carries two views of the same message: the text form from ToString and
            // the byte buffer from GetBytes.
            return new Common.Message.IntegrationMessages.IsoMessageReq { ISO = msg.ToString(), MessageBuffer = msg.GetBytes() };

        }
        /// <summary>
        /// A preauthorisation uses the sale layout. It differs only through the type ID (0100) and
        /// processing code (300000) already on the request, which SaleISo reads into the message.
        /// </summary>
        private IsoMessage PreauthorizationISo(Common.Message.CubeMessages.ExecuteTransactionReq transaction,
                                        Common.Constants.MessageFormat format)
        {
            return SaleISo(transaction, format);
        }

        /// <summary>
        /// Builds the 0904 request. It carries a fixed header, the processing code, the 12-digit
        /// amount and only the first six PAN characters. It also holds a reference made from the
        /// terminal ID and STAN, the merchant ID zero-padded on the left rather than space-padded
        /// on the right as in the other builders, and ASCII bytes as private data.
        /// </summary>
        private IsoMessage DynamicCurrencyConversion(Common.Message.CubeMessages.ExecuteTransactionReq transaction, Common.Constants.MessageFormat format)
        {
            IsoMessage msg = MessageFactory.Instance.NewMessage(Common.Constants.MessageFormat.ALVAVEX,
                                                      Convert.ToInt32(transaction.MessageTypeID, 16), false);
            // This header literal is set only on this message type; the other builders leave
            // IsoHeader as NewMessage created it.
            msg.IsoHeader = "6000050000";

            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.PROCESSING_CODE, transaction.ProcessingCode.PadLeft(6, '0'));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.AMOUNT_TRXN, transaction.AmountTrxn.PadLeft(12, '0'));
            // When track2 is present, the PAN is taken as everything before '='. That overrides
            // any PAN already on the request, and the override stays on the caller's object.
            if (!String.IsNullOrWhiteSpace(transaction.Track2Data))
            {
                transaction.PAN = transaction.Track2Data.Split('=')[0];
            }

            // Substring(0, 6) needs a PAN of at least six characters, otherwise it throws
            // ArgumentOutOfRangeException. A null PAN with a blank track2 throws
            // NullReferenceException here.
            var bin = transaction.PAN.Substring(0, 6);
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.PAN, bin);

            // The STAN is left-padded to fill whatever the terminal ID leaves of twelve
            // characters. Example: terminal "12345678" and STAN "42" give "0042" and then
            // "123456780042". A terminal ID longer than twelve characters gives PadLeft a negative
            // width and throws. A STAN longer than the remaining width is kept whole, so the
            // result exceeds twelve characters.
            string terminalReference = TerminalAcquirerID;
            terminalReference += transaction.SystemTraceNr.PadLeft(12 - terminalReference.Length, '0');
            // The outer PadLeft adds zeros only when the reference is still shorter than twelve
            // characters.
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.RETRIEVAL_REFERENCE_NR, terminalReference.PadLeft(12, '0'));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.CARD_ACCEPTOR_ID_CODE, MerchantAcquirerID.PadLeft(15, '0'));
            // Private data goes in as bytes of ASCII text rather than as a string value.
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.PRIVATE_DATA, System.Text.Encoding.ASCII.GetBytes("ALVAVEX"));


            return msg;
        }

        /// <summary>
        /// Builds an installment as a full sale message plus ADV_DATA. ADV_DATA holds the yyMMdd
        /// date from the server clock, then "1", then CampaignId right-padded to six with spaces,
        /// then "0". Example: CampaignId "AB12" gives the six-digit date + "1" + "AB12  " + "0", 14
        /// characters. A CampaignId longer than six characters lengthens the value, and a null one
        /// throws NullReferenceException.
        /// </summary>
        private IsoMessage Installment(Common.Message.CubeMessages.ExecuteTransactionReq transaction, Common.Constants.MessageFormat format)
        {
            IsoMessage msg = SaleISo(transaction, format);

            // DateTime.Now is the local clock at build time, not the request's own
            // DateTimeLocalTrxn.
            String advVal = DateTime.Now.ToString("yyMMdd");
            advVal += 1.ToString().PadLeft(1);
            advVal += transaction.CampaignId.PadRight(6, ' ');
            advVal += 0.ToString().PadLeft(1);


            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.ADV_DATA, advVal);

            return msg;
        }


        /// <summary>
        /// Builds one batch-upload record from a transaction that was already completed: its
        /// original RRN, approval code and action code are sent back to the host. It serves 0320
        /// requests from ConvertToExternalRequest and every record of SendBatch. A missing PAN is
        /// rejected.
        /// </summary>
        private IsoMessage BatchUpload(Common.Message.CubeMessages.ExecuteTransactionReq transaction,
                                        Common.Constants.MessageFormat format)
        {
            IsoMessage msg = MessageFactory.Instance.NewMessage(Common.Constants.MessageFormat.ALVAVEX,
                                                                Convert.ToInt32(transaction.MessageTypeID, 16), false);
            if (transaction.PAN != null && transaction.PAN != "")
            {
                byte[] pan = null;
                // The BCD buffer holds half the digit count rounded up: 16 digits need 8 bytes,
                // and 19 digits need 9 + 1 = 10. The nibble layout is left to IsoValue.ToBcd.
                pan = new byte[transaction.PAN.Length / 2 + (transaction.PAN.Length % 2)];
                IsoValue.ToBcd(transaction.PAN, pan);
                MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.PAN, pan);
            }
            else
            {
                throw new SOLRANEXSystemException("PAN Not Set");
            }
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.PROCESSING_CODE, transaction.ProcessingCode.PadLeft(6, '0'));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.AMOUNT_TRXN, transaction.AmountTrxn.PadLeft(12, '0'));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.STAN, transaction.SystemTraceNr.PadLeft(6, '0'));
            // With a 12-character yyMMddHHmmss value, characters 6–11 (HHmmss) go to
            // DATE_TIME_TRXN_LOCAL and characters 2–5 (MMdd) to TIME_TRXN_LOCAL.
            // ConvertFromExternalResponse reads the two fields back in the same pairing. A shorter
            // string makes Substring throw ArgumentOutOfRangeException.
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.DATE_TIME_TRXN_LOCAL,
                                                                    transaction.DateTimeLocalTrxn.Substring(6, 6));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.TIME_TRXN_LOCAL,
                                                                    transaction.DateTimeLocalTrxn.Substring(2, 4));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.DATE_EXPIRATION, transaction.DateExpiration);
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.POS_ENTRY_MODE,
                                                                    transaction.POSEntryMode.PadLeft(3, '0'));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.FUNCTION_CODE,
                                                                    transaction.FunctionCode.PadLeft(3, '0'));
            // Here the condition code is left-padded to two digits; SaleISo, VoidISo, RefundISo
            // and ReversalISo send MsgReasonCode as given.
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.POS_CONDITION_CODE,
                                                                    transaction.MsgReasonCode.PadLeft(2, '0'));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.RETRIEVAL_REFERENCE_NR,
                                                                    transaction.RetrievalRefNr);
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.AUTHORIZATION_ID_RESPONSE,
                                                                    transaction.ApprovalCode);
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.RESPONSE_CODE,
                                                                    transaction.ActionCode.PadLeft(2, '0'));
            // The terminal ID is zero-padded on the left to 8 characters. The merchant ID is
            // space-padded on the right to 15.
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.CARD_ACCEPTOR_TERMINAL_ID, TerminalAcquirerID.PadLeft(8, '0'));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.CARD_ACCEPTOR_ID_CODE, MerchantAcquirerID.PadRight(15, ' '));

            // B60 is right-padded to 22 characters. SendBatch has already padded it, so this step
            // changes only 0320 requests that arrive with a shorter B60.
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.RESERVED_PRIVATE, transaction.B60.PadRight(22, ' '));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.TRXN_DETAILS, transaction.B62);
            // ALVAVEX-205 : crisis if transaction without installment detail
            if (transaction.B63 != null)
            {
                // ADV_DATA is 10 bytes. Byte 0 stays 0, byte 1 holds 8 (the count of bytes that
                // follow), and bytes 2–9 are the ASCII of B63 padded to eight with spaces.
                // Example: "AB" becomes "AB" followed by six spaces. When B63 is longer than eight
                // characters, Array.Copy takes only the first eight bytes.
                byte[] b63 = System.Text.Encoding.ASCII.GetBytes(transaction.B63.PadRight(8, ' '));

                byte[] installment = new byte[10];
                installment[1] = Convert.ToByte(8);
                Array.Copy(b63, 0, installment, 2, 8);

                MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.ADV_DATA, installment);
            }
            return msg;
        }

        /// <summary>
        /// Builds a 0220 offline sale. The PAN is required, track2 is BCD-encoded when present, and
        /// the approval code is added only when non-null. The second digit of the POS entry mode
        /// decides between chip data and the expiry date.
        /// </summary>
        private IsoMessage SaleOffline(Common.Message.CubeMessages.ExecuteTransactionReq transaction,
                                       Common.Constants.MessageFormat format)
        {
            IsoMessage msg = MessageFactory.Instance.NewMessage(Common.Constants.MessageFormat.ALVAVEX,
                                                                Convert.ToInt32(transaction.MessageTypeID, 16), false);

            if (transaction.PAN != null && transaction.PAN != "")
            {
                byte[] pan = null;
                pan = new byte[transaction.PAN.Length / 2 + (transaction.PAN.Length % 2)];
                IsoValue.ToBcd(transaction.PAN, pan);
                MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.PAN, pan);
            }
            else
            {
                throw new SOLRANEXSystemException("PAN Not Set");
            }
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.PROCESSING_CODE, transaction.ProcessingCode.PadLeft(6, '0'));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.AMOUNT_TRXN, transaction.AmountTrxn.PadLeft(12, '0'));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.STAN, transaction.SystemTraceNr.PadLeft(6, '0'));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.DATE_TIME_TRXN_LOCAL,
                                                           transaction.DateTimeLocalTrxn.Substring(6, 6));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.TIME_TRXN_LOCAL,
                                                                    transaction.DateTimeLocalTrxn.Substring(2, 4));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.POS_ENTRY_MODE, transaction.POSEntryMode.PadLeft(3, '0'));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.FUNCTION_CODE, transaction.FunctionCode.PadLeft(3, '0'));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.POS_CONDITION_CODE, transaction.MsgReasonCode.PadLeft(2, '0'));

            if (transaction.Track2Data != null && transaction.Track2Data != "")
            {
                byte[] track2EncData = null;
                track2EncData = new byte[transaction.Track2Data.Length / 2 + (transaction.Track2Data.Length % 2)];
                IsoValue.ToBcd(transaction.Track2Data, track2EncData);
                MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.TRACK_2_DATA, track2EncData);
            }

            if (transaction.ApprovalCode != null)
            {
                MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.AUTHORIZATION_ID_RESPONSE, transaction.ApprovalCode);
            }

            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.CARD_ACCEPTOR_TERMINAL_ID, TerminalAcquirerID.PadLeft(8, '0')); ;
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.CARD_ACCEPTOR_ID_CODE, MerchantAcquirerID.PadRight(15, ' '));
            // Example: "51" pads to "051", and index 1 gives 5, which selects the chip path; "012"
            // gives 1, which adds the expiry date. Any other digit adds neither. A non-digit in
            // that position makes int.Parse throw FormatException.
            int formatFirstDigit = int.Parse(transaction.POSEntryMode.PadLeft(3, '0').Substring(1, 1));

            if (formatFirstDigit == 5)
            {
                EMVInfoWrapper swipeEMVData = new EMVInfoPlainWrapper();

                // Missing chip data is rejected here explicitly before it is loaded.
                if (transaction.ICCardSystemRelatedData == null) throw new SOLRANEXSystemException("ICCardSystemRelatedData Is empty");
                swipeEMVData.LoadData(transaction.ICCardSystemRelatedData);
                // The parsed card values are copied onto the request, so the caller's object
                // carries them after the message is built.
                transaction.CardHolderName = swipeEMVData.CardHolderName;
                transaction.ApplicationID = swipeEMVData.ApplicationID;
                transaction.ApplicationName = swipeEMVData.ApplicationName;
                transaction.ApplicationLabel = swipeEMVData.ApplicationLabel;
                transaction.SignatureRequired = swipeEMVData.SignatureRequired;

                // Each whitelisted TLV's ToString is uppercased and appended, and the concatenated
                // hex text is then decoded to bytes for ICC_DATA.
                String Field55Content = "";
                swipeEMVData.ExtractedTLVList.Where(e => ALlowedEMVTags.Contains(e.TagInt)).ToList()
                      .ForEach(v => Field55Content += v.ToString().ToUpper());
                MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.ICC_DATA, Utilities.HexConverter.StringToByteArray(Field55Content));
            }
            else if (formatFirstDigit == 1)
            {
                MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.DATE_EXPIRATION, transaction.DateExpiration);
            }


            return msg;
        }



        /// <summary>
        /// Builds a 0200 sale. It is also used for preauthorisation (0100 / 300000) and as the base
        /// for installments. The first two POS entry mode characters choose the card data. The PAN
        /// field itself is never set here; card identity travels in track2 or ICC_DATA.
        /// </summary>
        private IsoMessage SaleISo(Common.Message.CubeMessages.ExecuteTransactionReq transaction,
                                 Common.Constants.MessageFormat format)
        {
            IsoMessage msg = MessageFactory.Instance.NewMessage(Common.Constants.MessageFormat.ALVAVEX,
                                                                Convert.ToInt32(transaction.MessageTypeID, 16), false);

            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.PROCESSING_CODE, transaction.ProcessingCode.PadLeft(6, '0'));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.AMOUNT_TRXN, transaction.AmountTrxn.PadLeft(12, '0'));
            // Foreign currency and amount are added only when supplied. A ForeignAmount of zero or
            // less is omitted, and 1500 becomes "000000001500".
            if (!string.IsNullOrWhiteSpace(transaction.ForeignCurrencyCode))
                MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.CURRENCY_CODE_SETTLEMENT, transaction.ForeignCurrencyCode.PadLeft(3, '0'));
            if (transaction.ForeignAmount > 0)
                MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.AMOUNT_SETTLEMENT, transaction.ForeignAmount.ToString().PadLeft(12, '0'));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.STAN, transaction.SystemTraceNr.PadLeft(6, '0'));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.POS_ENTRY_MODE, transaction.POSEntryMode.PadLeft(3, '0'));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.FUNCTION_CODE, transaction.FunctionCode.PadLeft(3, '0'));
            // MsgReasonCode goes in as given here, with no padding.
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.POS_CONDITION_CODE, transaction.MsgReasonCode);
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.CARD_ACCEPTOR_TERMINAL_ID, TerminalAcquirerID.PadLeft(8, '0'));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.CARD_ACCEPTOR_ID_CODE, MerchantAcquirerID.PadRight(15, ' '));
            // INVOICE_ID_1 gets the STAN as given here; VoidISo and RefundISo pad it to six
            // digits.
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.INVOICE_ID_1, transaction.SystemTraceNr);
            // Example: "21" pads to "021" and gives "02", the track2 branch. "801" gives "80",
            // "51" gives "05" (chip), and "011" gives "01", which adds nothing further. Any other
            // prefix throws with the raw POS entry mode in the message.
            string formatFirstDigit = transaction.POSEntryMode.PadLeft(3, '0').Substring(0, 2);
            switch (formatFirstDigit)
            {
                case "01":
                    break;
                case "02":
                case "80":
                    {

                        // Track2 is encoded with ToBcd. After encoding, the PAN and expiry are
                        // derived from it only on the request object; neither is added as its own
                        // message field here.
                        if (transaction.Track2Data != null && transaction.Track2Data != "")
                        {
                            byte[] track2EncData = null;
                            track2EncData = new byte[transaction.Track2Data.Length / 2 + (transaction.Track2Data.Length % 2)];
                            IsoValue.ToBcd(transaction.Track2Data, track2EncData);
                            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.TRACK_2_DATA, track2EncData);

                            transaction.PAN = transaction.Track2Data.Split('=')[0];
                            transaction.DateExpiration = transaction.Track2Data.Split('=')[1].Substring(0, 4);
                        }
                        // The PIN block arrives as hex text and is decoded to bytes for PIN_DATA.
                        if (!string.IsNullOrEmpty(transaction.PINData))
                        {
                            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.PIN_DATA, Utilities.HexConverter.StringToByteArray(transaction.PINData));
                        }
                        break;
                    }
                case "05":
                    // There is no null guard on ICCardSystemRelatedData here, unlike in
                    // SaleOffline.
                    EMVInfoWrapper swipeEMVData = new EMVInfoPlainWrapper();
                    swipeEMVData.LoadData(transaction.ICCardSystemRelatedData);
                    transaction.CardHolderName = swipeEMVData.CardHolderName;
                    transaction.ApplicationID = swipeEMVData.ApplicationID;
                    transaction.ApplicationName = swipeEMVData.ApplicationName;
                    transaction.ApplicationLabel = swipeEMVData.ApplicationLabel;
                    transaction.SignatureRequired = swipeEMVData.SignatureRequired;

                    String Field55Content = "";
                    swipeEMVData.ExtractedTLVList.Where(e => ALlowedEMVTags.Contains(e.TagInt)).ToList()
                          .ForEach(v => Field55Content += v.ToString().ToUpper());
                    MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.ICC_DATA, Utilities.HexConverter.StringToByteArray(Field55Content));

                    // Track2 from the chip data replaces the request's own track2. It is then
                    // encoded with ToBcdCustom, not the ToBcd used in the 02/80 branch.
                    if (swipeEMVData.Track2Data != null)
                    {
                        transaction.Track2Data = swipeEMVData.Track2Data;
                    }
                    if (transaction.Track2Data != null && transaction.Track2Data != "")
                    {
                        byte[] track2EncData = null;
                        track2EncData = new byte[transaction.Track2Data.Length / 2 + (transaction.Track2Data.Length % 2)];
                        IsoValue.ToBcdCustom(transaction.Track2Data, track2EncData);
                        MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.TRACK_2_DATA, track2EncData);
                    }


                    // PIN_DATA is first set from PINData. When the chip data holds an online PIN
                    // block, the field is set again after that.
                    if (!string.IsNullOrEmpty(transaction.PINData))
                    {
                        MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.PIN_DATA, Utilities.HexConverter.StringToByteArray(transaction.PINData));
                    }
                    if (swipeEMVData.OnlinePinBlock != null && swipeEMVData.OnlinePinBlock != "")
                    {
                        // With a PINKey, PIN_DATA gets the re-encrypted block as an uppercase
                        // string. Without one, it gets the chip's block unchanged. Both are passed
                        // as strings, not decoded bytes.
                        if (transaction.PINKey != null && transaction.PINKey != "")
                        {
                            string encpin = EncryptPIN(transaction, swipeEMVData).ToUpper();
                            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.PIN_DATA, encpin);
                        }
                        else
                        {
                            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.PIN_DATA, swipeEMVData.OnlinePinBlock);
                        }
                    }
                    break;

                default:
                    throw new SOLRANEXSystemException("Unkown POS Entry Mode " + transaction.POSEntryMode);
            }
            return msg;
        }
        /// <summary>
        /// Builds a void of an earlier sale. The PAN is required, and the original RRN and approval
        /// code are sent back. The original amount is also copied, padded to 12, into
        /// RESERVED_PRIVATE.
        /// </summary>
        private IsoMessage VoidISo(Common.Message.CubeMessages.ExecuteTransactionReq transaction,
                                   Common.Constants.MessageFormat format)
        {
            IsoMessage msg = MessageFactory.Instance.NewMessage(Common.Constants.MessageFormat.ALVAVEX,
                                                                Convert.ToInt32(transaction.MessageTypeID, 16), false);

            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.PROCESSING_CODE, transaction.ProcessingCode.PadLeft(6, '0'));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.AMOUNT_TRXN, transaction.AmountTrxn.PadLeft(12, '0'));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.STAN, transaction.SystemTraceNr.PadLeft(6, '0'));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.POS_ENTRY_MODE, transaction.POSEntryMode.PadLeft(3, '0'));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.FUNCTION_CODE, transaction.FunctionCode.PadLeft(3, '0'));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.POS_CONDITION_CODE, transaction.MsgReasonCode);
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.CARD_ACCEPTOR_TERMINAL_ID, TerminalAcquirerID.PadLeft(8, '0'));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.CARD_ACCEPTOR_ID_CODE, MerchantAcquirerID.PadRight(15, ' '));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.INVOICE_ID_1, transaction.SystemTraceNr.PadLeft(6, '0'));
            if (transaction.PAN != null && transaction.PAN != "")
            {
                byte[] pan = null;
                pan = new byte[transaction.PAN.Length / 2 + (transaction.PAN.Length % 2)];
                IsoValue.ToBcd(transaction.PAN, pan);
                MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.PAN, pan);
                MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.DATE_TIME_TRXN_LOCAL, transaction.DateTimeLocalTrxn.Substring(6, 6));
            }
            else
            {
                throw new SOLRANEXSystemException("PAN not set");
            }

            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.DATE_TIME_TRXN_LOCAL, transaction.DateTimeLocalTrxn.Substring(6, 6));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.TIME_TRXN_LOCAL, transaction.DateTimeLocalTrxn.Substring(2, 4));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.DATE_EXPIRATION, transaction.DateExpiration);
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.RETRIEVAL_REFERENCE_NR, transaction.RetrievalRefNr);
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.AUTHORIZATION_ID_RESPONSE, transaction.ApprovalCode);
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.RESERVED_PRIVATE, transaction.AmountTrxn.PadLeft(12, '0'));
            return msg;
        }

        /// <summary>
        /// Builds a void of an offline sale. The transaction amount is sent as twelve zeros, while
        /// the original amount goes into RESERVED_PRIVATE and the padded STAN into TRXN_DETAILS.
        /// Chip data is added by the same second-digit rule as SaleOffline, without its null check.
        /// </summary>
        private IsoMessage OfflineVoidISo(Common.Message.CubeMessages.ExecuteTransactionReq transaction,
                                    Common.Constants.MessageFormat format)
        {
            IsoMessage msg = MessageFactory.Instance.NewMessage(Common.Constants.MessageFormat.ALVAVEX,
                                                                Convert.ToInt32(transaction.MessageTypeID, 16), false);

            if (transaction.PAN != null && transaction.PAN != "")
            {
                byte[] pan = null;
                pan = new byte[transaction.PAN.Length / 2 + (transaction.PAN.Length % 2)];
                IsoValue.ToBcd(transaction.PAN, pan);
                MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.PAN, pan);
            }
            else
            {
                throw new SOLRANEXSystemException("PAN not set");
            }
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.PROCESSING_CODE, transaction.ProcessingCode.PadLeft(6, '0'));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.AMOUNT_TRXN, "000000000000");
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.STAN, transaction.SystemTraceNr.PadLeft(6, '0'));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.DATE_TIME_TRXN_LOCAL, transaction.DateTimeLocalTrxn.Substring(6, 6));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.TIME_TRXN_LOCAL, transaction.DateTimeLocalTrxn.Substring(2, 4));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.DATE_EXPIRATION, transaction.DateExpiration);
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.POS_ENTRY_MODE, transaction.POSEntryMode.PadLeft(3, '0'));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.FUNCTION_CODE, transaction.FunctionCode.PadLeft(3, '0'));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.POS_CONDITION_CODE, transaction.MsgReasonCode);
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.RETRIEVAL_REFERENCE_NR, transaction.RetrievalRefNr);
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.AUTHORIZATION_ID_RESPONSE, transaction.ApprovalCode);
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.RESPONSE_CODE, transaction.ActionCode);
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.CARD_ACCEPTOR_TERMINAL_ID, TerminalAcquirerID.PadLeft(8, '0'));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.CARD_ACCEPTOR_ID_CODE, MerchantAcquirerID.PadRight(15, ' '));

            // Example: "051" gives digit 5 and adds ICC_DATA. Every other digit leaves chip data
            // out, and a non-digit throws FormatException.
            int formatFirstDigit = int.Parse(transaction.POSEntryMode.PadLeft(3, '0').Substring(1, 1));
            if (formatFirstDigit == 5)
            {
                EMVInfoWrapper swipeEMVData = new EMVInfoPlainWrapper();
                swipeEMVData.LoadData(transaction.ICCardSystemRelatedData);
                transaction.CardHolderName = swipeEMVData.CardHolderName;
                transaction.ApplicationID = swipeEMVData.ApplicationID;
                transaction.ApplicationName = swipeEMVData.ApplicationName;
                transaction.ApplicationLabel = swipeEMVData.ApplicationLabel;
                transaction.SignatureRequired = swipeEMVData.SignatureRequired;

                String Field55Content = "";
                swipeEMVData.ExtractedTLVList.Where(e => ALlowedEMVTags.Contains(e.TagInt)).ToList()
                      .ForEach(v => Field55Content += v.ToString().ToUpper());

                MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.ICC_DATA, Utilities.HexConverter.StringToByteArray(Field55Content));
            }

            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.RESERVED_PRIVATE, transaction.AmountTrxn.PadLeft(12, '0'));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.TRXN_DETAILS, transaction.SystemTraceNr.PadLeft(6, '0'));


            return msg;
        }

        /// <summary>
        /// Builds a refund. The RRN, track2 (via ToBcdCustom) and PIN are each added only when
        /// present. Chip data is added only for POS entry mode prefix "05" when both the mode and
        /// ICC data are non-blank. Other prefixes are ignored rather than rejected as in SaleISo.
        /// </summary>
        private IsoMessage RefundISo(Common.Message.CubeMessages.ExecuteTransactionReq transaction, Common.Constants.MessageFormat format)
        {
            IsoMessage msg = MessageFactory.Instance.NewMessage(Common.Constants.MessageFormat.ALVAVEX,
                                                                Convert.ToInt32(transaction.MessageTypeID, 16), false);

            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.PROCESSING_CODE, transaction.ProcessingCode.PadLeft(6, '0'));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.AMOUNT_TRXN, transaction.AmountTrxn.PadLeft(12, '0'));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.STAN, transaction.SystemTraceNr.PadLeft(6, '0'));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.POS_ENTRY_MODE, transaction.POSEntryMode.PadLeft(3, '0'));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.FUNCTION_CODE, transaction.FunctionCode.PadLeft(3, '0'));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.POS_CONDITION_CODE, transaction.MsgReasonCode);
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.CARD_ACCEPTOR_TERMINAL_ID, TerminalAcquirerID.PadLeft(8, '0'));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.CARD_ACCEPTOR_ID_CODE, MerchantAcquirerID.PadRight(15, ' '));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.INVOICE_ID_1, transaction.SystemTraceNr.PadLeft(6, '0'));

            if (!String.IsNullOrWhiteSpace(transaction.RetrievalRefNr))
            {
                MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.RETRIEVAL_REFERENCE_NR, transaction.RetrievalRefNr);
            }

            if (transaction.Track2Data != null && transaction.Track2Data != "")
            {
                byte[] track2EncData = null;
                track2EncData = new byte[transaction.Track2Data.Length / 2 + (transaction.Track2Data.Length % 2)];
                IsoValue.ToBcdCustom(transaction.Track2Data, track2EncData);
                MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.TRACK_2_DATA, track2EncData);
            }


            if (!string.IsNullOrEmpty(transaction.PINData))
            {
                MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.PIN_DATA, Utilities.HexConverter.StringToByteArray(transaction.PINData));
            }

            if (!String.IsNullOrWhiteSpace(transaction.POSEntryMode) && !String.IsNullOrWhiteSpace(transaction.ICCardSystemRelatedData))
            {
                // Example: "051" gives "05" and adds ICC_DATA; "021" falls to default and adds
                // nothing.
                string formatFirstDigit = transaction.POSEntryMode.PadLeft(3, '0').Substring(0, 2);

                switch (formatFirstDigit)
                {

                    case "05":
                        EMVInfoWrapper refundEMVData = new EMVInfoPlainWrapper();
                        refundEMVData.LoadData(transaction.ICCardSystemRelatedData);
                        transaction.CardHolderName = refundEMVData.CardHolderName;
                        transaction.ApplicationID = refundEMVData.ApplicationID;
                        transaction.ApplicationName = refundEMVData.ApplicationName;
                        transaction.ApplicationLabel = refundEMVData.ApplicationLabel;
                        transaction.SignatureRequired = refundEMVData.SignatureRequired;

                        String Field55Content = "";
                        refundEMVData.ExtractedTLVList.Where(e => ALlowedEMVTags.Contains(e.TagInt)).ToList()
                              .ForEach(v => Field55Content += v.ToString().ToUpper());

                        MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.ICC_DATA, Utilities.HexConverter.StringToByteArray(Field55Content));
                        break;

                    default:
                        break;

                }
            }

            return msg;
        }

        /// <summary>
        /// Builds a 0500 settlement. It carries no amount or card data; BatchID is sent as given,
        /// and B63 is right-padded with '0' to 90 characters. A null B63 throws
        /// NullReferenceException, and a longer one is kept whole.
        /// </summary>
        private IsoMessage SettlmentISo(Common.Message.CubeMessages.ExecuteTransactionReq transaction,
                                        Common.Constants.MessageFormat format)
        {
            IsoMessage msg = MessageFactory.Instance.NewMessage(Common.Constants.MessageFormat.ALVAVEX,
                                                                Convert.ToInt32(transaction.MessageTypeID, 16), false);

            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.PROCESSING_CODE, transaction.ProcessingCode.PadLeft(6, '0'));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.STAN, transaction.SystemTraceNr.PadLeft(6, '0'));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.FUNCTION_CODE, transaction.FunctionCode.PadLeft(3, '0'));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.CARD_ACCEPTOR_TERMINAL_ID, TerminalAcquirerID.PadLeft(8, '0'));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.CARD_ACCEPTOR_ID_CODE, MerchantAcquirerID.PadRight(15, ' '));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.RESERVED_PRIVATE, transaction.BatchID);
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.ADV_DATA, transaction.B63.PadRight(90, '0'));

            return msg;
        }

        /// <summary>
        /// Builds a reversal. The PAN is optional here, and the expiry date is added only together
        /// with it.
        /// </summary>
        private IsoMessage ReversalISo(Common.Message.CubeMessages.ExecuteTransactionReq transaction, Common.Constants.MessageFormat format)
        {
            IsoMessage msg = MessageFactory.Instance.NewMessage(Common.Constants.MessageFormat.ALVAVEX,
                                                                Convert.ToInt32(transaction.MessageTypeID, 16), false);
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.PROCESSING_CODE, transaction.ProcessingCode.PadLeft(6, '0'));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.AMOUNT_TRXN, transaction.AmountTrxn.PadLeft(12, '0'));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.STAN, transaction.SystemTraceNr.PadLeft(6, '0'));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.FUNCTION_CODE, transaction.FunctionCode.PadLeft(3, '0'));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.POS_CONDITION_CODE, transaction.MsgReasonCode);
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.CARD_ACCEPTOR_TERMINAL_ID, TerminalAcquirerID.PadLeft(8, '0'));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.CARD_ACCEPTOR_ID_CODE, MerchantAcquirerID.PadRight(15, ' '));
            if (transaction.PAN != null && transaction.PAN != "")
            {
                byte[] pan = null;
                pan = new byte[transaction.PAN.Length / 2 + (transaction.PAN.Length % 2)];
                IsoValue.ToBcd(transaction.PAN, pan);
                MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.PAN, pan);
                MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.DATE_EXPIRATION, transaction.DateExpiration);

            }

            return msg;
        }
                
        /// <summary>
        /// Builds a network message from the processing code, STAN, function code, terminal ID and
        /// merchant ID only.
        /// </summary>
        private IsoMessage NetworkISo(Common.Message.CubeMessages.ExecuteTransactionReq transaction, Common.Constants.MessageFormat format)
        {
            IsoMessage msg = MessageFactory.Instance.NewMessage(Common.Constants.MessageFormat.ALVAVEX,
                                                                Convert.ToInt32(transaction.MessageTypeID, 16), false);
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.PROCESSING_CODE, transaction.ProcessingCode.PadLeft(6, '0'));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.STAN, transaction.SystemTraceNr.PadLeft(6, '0'));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.FUNCTION_CODE, transaction.FunctionCode.PadLeft(3, '0'));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.CARD_ACCEPTOR_TERMINAL_ID, TerminalAcquirerID.PadLeft(8, '0'));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.CARD_ACCEPTOR_ID_CODE, MerchantAcquirerID.PadRight(15, ' '));
            return msg;
        }
        /// <summary>
        /// Uploads every record packed into B60 over one host connection. For each record it builds
        /// a per-record copy of the request, builds a BatchUpload message and sends it. It returns
        /// the first response whose field 39 is missing or not "00", and then sends no further
        /// records. Otherwise it returns the last response.
        /// </summary>
        public override IsoMessage SendBatch(Common.Message.CubeMessages.ExecuteTransactionReq transaction,
                                             Common.Constants.MessageFormat format)
        {


            IsoMessage res = new IsoMessage();
            // The connection is opened once for the whole batch. The finally block disconnects
            // whether the loop returns early, finishes or throws.
            var connection = Host;
            connection.Connect();


            // Records are separated by '|', with one trailing '|' trimmed first. Example: "A|B|"
            // gives ["A", "B"].
            string[] trxns = transaction.B60.TrimEnd('|').Split('|');

            try
            {
            for (int i = 0; i < trxns.Length; i++)
            {
                // A JSON round trip gives each record an independent copy, so edits below do not
                // leak into the batch request or into later records. Fields not overwritten below
                // come from the batch request itself.
                Common.Message.CubeMessages.ExecuteTransactionReq curTrxn = Newtonsoft.Json.JsonConvert.DeserializeObject<Common.Message.CubeMessages.ExecuteTransactionReq>(Newtonsoft.Json.JsonConvert.SerializeObject(transaction));
                // Each record needs at least 13 comma-separated fields (indexes 0–12), otherwise
                // the reads below throw IndexOutOfRangeException. A 14th field adds installment
                // data.
                string[] trxnData = trxns[i].TrimEnd(',').Split(',');
                curTrxn.PAN = trxnData[1];
                curTrxn.ProcessingCode = trxnData[2];
                curTrxn.AmountTrxn = trxnData[3].PadLeft(12, '0');
                curTrxn.DateTimeLocalTrxn = trxnData[5];
                curTrxn.DateExpiration = trxnData[6];
                curTrxn.POSEntryMode = trxnData[7].PadLeft(3, '0');
                curTrxn.MsgReasonCode = trxnData[8];
                curTrxn.RetrievalRefNr = trxnData[9];
                curTrxn.ApprovalCode = trxnData[10];
                curTrxn.ActionCode = trxnData[11];
                // Field 0 is joined with field 4 padded to six digits, and the result is
                // right-padded with spaces to 22. Example: "000123" and "45" give "000123000045"
                // plus ten spaces.
                curTrxn.B60 = trxnData[0] + trxnData[4].PadLeft(6, '0');
                curTrxn.B60 = curTrxn.B60.PadRight(22, ' ');
                curTrxn.B62 = trxnData[12].PadLeft(6, '0');

                // Only a record of exactly 14 fields sets B63. BatchUpload pads it to eight bytes
                // and keeps the first eight, so only a four-character field 13 fills it exactly.
                // Any other field count leaves B63 null, and ADV_DATA is omitted.
                if (trxnData.Length == 14)
                {
                    curTrxn.B63 = "1610" + trxnData[13];
                }
                else
                {
                    curTrxn.B63 = null;
                }
                IsoMessage uploadedReq = BatchUpload(curTrxn, format);
                Common.Message.IntegrationMessages.IsoMessageReq request = new Common.Message.IntegrationMessages.IsoMessageReq();
                request.ISO = uploadedReq.ToString();
                request.MessageBuffer = uploadedReq.GetBytes();
                IsoMessage uploadedRes = (IsoMessage)connection.SendMessageOnConnected(request);
                // Field 39 must be present and equal "00" for the loop to continue. A missing
                // field or any other code stops the batch and hands that response to the caller.
                if (uploadedRes.GetField(39) == null || uploadedRes.GetField(39).Value.ToString() != "00")
                {
                    return uploadedRes;
                }
                else
                {
                    res = uploadedRes;
                }
            }
            return res;
            }
            finally
            {
                connection.Disconnect();
            }
        }


        /// <summary>
        /// Re-encrypts the chip's online PIN block. PINKey is first decrypted with the key returned
        /// by GetEncryptionKeysFromHost, which yields TPK, and the block is then encrypted under
        /// TPK. Any failure is logged and propagated, so SaleISo does not finish building the
        /// message.
        /// </summary>
        private string EncryptPIN(Common.Message.CubeMessages.ExecuteTransactionReq transaction, EMVInfoWrapper swipeEmvData)
        {
            try
            {
                String TPK = "";
                TPK = DUKPTDecrypter.Dcrypt3DES(GetEncryptionKeysFromHost(transaction), transaction.PINKey);
                Framework.Manager.LogManager.LogMessage("set online PIN", Common.Constants.LogCategories.PINENCRYPTION);
                return DUKPTDecrypter.Encrypt3DES(swipeEmvData.OnlinePinBlock, TPK);
            }
            catch (Exception ex)
            {
                LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Builds a settlement message in the Superfive format from a settlement model. BatchTotals
        /// must be at least 105 characters; longer totals pass unchanged. The merchant ID is
        /// zero-padded on the left here.
        /// </summary>
        public override IsoMessage ConvertSettlementModelToISO(Common.Message.CubeMessages.SettlementModel settlement, Common.Constants.MessageFormat format)
        {

            if (settlement.BatchTotals == null || settlement.BatchTotals.Length < 105)
            {
                throw new SOLRANEXSystemException("Invalid Settlement Totals Length");
            }
            // The type ID is parsed as hexadecimal text, so "0500" becomes 0x500. Non-hex text
            // throws FormatException.
            IsoMessage msg = MessageFactory.Instance.NewMessage(Common.Constants.MessageFormat.Superfive,
                                                        Convert.ToInt32(settlement.MessageTypeID, 16), false);
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.PROCESSING_CODE, settlement.ProcessingCode.PadLeft(6,'0'));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.STAN, settlement.STAN.PadLeft(6, '0'));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.NETWORK_INTERNATIONAL_ID_CODE, settlement.Acquirer.PadLeft(3, '0'));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.CARD_ACCEPTOR_TERMINAL_ID, settlement.TerminalID.PadLeft(8, '0'));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.CARD_ACCEPTOR_ID_CODE, settlement.MerchantID.PadLeft(15, '0'));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.RESERVED_PRIVATE, settlement.BatchID.PadLeft(6, '0'));
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.ADV_DATA, settlement.BatchTotals);
            return msg;
        }

        /// <summary>
        /// Copies each present field of the host reply onto the internal response; absent fields
        /// leave the target unchanged. Date and time are recombined into one DateTime, and the
        /// action code is resolved to a description. A 0914 / 970000 reply has its byte fields read
        /// as text, while every other reply has them converted to hex strings.
        /// </summary>
        public override void ConvertFromExternalResponse(ExternalResponseBase externalResponse,
                                                        Common.Message.CubeMessages.ExecuteTransactionRes internalResponse)
        {
            // The cast throws InvalidCastException if the reply is not an IsoMessage.
            IsoMessage msg = (IsoMessage)externalResponse;

            internalResponse.MessageTypeID = msg.TypeStr;
            // The processing code is the only field read without a null check; a reply without it
            // throws NullReferenceException.
            internalResponse.ProcessingCode = msg.GetObjectValue(ISOFields.PROCESSING_CODE).ToString().PadLeft(6, '0');
            if (msg.GetObjectValue(ISOFields.AMOUNT_TRXN) != null)
            {
                internalResponse.AmountTrxn = msg.GetObjectValue(ISOFields.AMOUNT_TRXN).ToString();
            }
            if (msg.GetObjectValue(ISOFields.STAN) != null)
            {
                internalResponse.SystemTraceNr = msg.GetObjectValue(ISOFields.STAN).ToString();
            }
            if (msg.GetObjectValue(ISOFields.DATE_TIME_TRXN_LOCAL) != null)
            {
                internalResponse.DateTimeLocalTrxn = msg.GetObjectValue(ISOFields.DATE_TIME_TRXN_LOCAL).ToString();
            }
            if (msg.GetObjectValue(ISOFields.TIME_TRXN_LOCAL) != null)
            {
                // TIME_TRXN_LOCAL holds the MMdd part, which BatchUpload also writes into this
                // field, padded to four characters.
                internalResponse.DateEffective = msg.GetObjectValue(ISOFields.TIME_TRXN_LOCAL).ToString().PadLeft(4, '0');
            }
            try
            {
                if (internalResponse.DateEffective != null && internalResponse.DateTimeLocalTrxn != null)
                {
                    // The MMdd from DateEffective and the HHmmss from DATE_TIME_TRXN_LOCAL are
                    // parsed as "MMddHHmmss". The format has no year, so ParseExact takes the
                    // current year.
                    internalResponse.DateTime = DateTime.ParseExact(internalResponse.DateEffective + internalResponse.DateTimeLocalTrxn, "MMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);
                }
                if (internalResponse.DateTime != null)
                {
                    // DateTimeLocalTrxn is rewritten to the 12-character yyMMddHHmmss form that
                    // BatchUpload slices. If parsing failed, the exception is only logged and the
                    // raw time string stays.
                    internalResponse.DateTimeLocalTrxn = ((DateTime)internalResponse.DateTime).ToString("yyMMddHHmmss");
                }
            }
            catch (Exception ex)
            {
                LogException(ex);
            }
            if (msg.GetObjectValue(ISOFields.FUNCTION_CODE) != null)
            {
                internalResponse.FunctionCode = msg.GetObjectValue(ISOFields.FUNCTION_CODE).ToString();
            }
            if (msg.GetObjectValue(ISOFields.RETRIEVAL_REFERENCE_NR) != null)
            {
                internalResponse.RetrievalRefNr = msg.GetObjectValue(ISOFields.RETRIEVAL_REFERENCE_NR).ToString();
            }
            if (msg.GetObjectValue(ISOFields.AUTHORIZATION_ID_RESPONSE) != null)
            {
                internalResponse.ApprovalCode = msg.GetObjectValue(ISOFields.AUTHORIZATION_ID_RESPONSE).ToString();
            }

            if (msg.GetObjectValue(ISOFields.RESPONSE_CODE) != null)
            {
                internalResponse.ActionCode = msg.GetObjectValue(ISOFields.RESPONSE_CODE).ToString();
                try
                {
                    // Example: action code "05" parses to 5 and matches the cached entry with Code
                    // 5. No match sets Message to "". A non-numeric code throws FormatException
                    // inside the lambda, which is logged and leaves Message unchanged.
                    Common.DbPropertyLayer.TransactionResponseCode rspCode = Framework.Manager.CacheManager.Instance.TransactionResponseList.FirstOrDefault(t => t.Code == int.Parse(internalResponse.ActionCode));
                    internalResponse.Message = rspCode == null ? "" : rspCode.Description;
                }
                catch (Exception ex)
                {
                    LogException(ex);
                }
            }
            if (msg.GetObjectValue(ISOFields.CARD_ACCEPTOR_TERMINAL_ID) != null)
            {
                internalResponse.CardAcceptorTerminalID = msg.GetObjectValue(ISOFields.CARD_ACCEPTOR_TERMINAL_ID).ToString();
            }
            // This branch maps replies to the 0904 / 970000 request. ICC_DATA and BATCH_NUMBER are
            // read as ASCII text for the exchange rate and margin. The settlement amount, when
            // present, replaces AmountTrxn set above.
            if (internalResponse.MessageTypeID == Common.Constants.MessageTypeConstants.MT0914 &&
                internalResponse.ProcessingCode == Common.Constants.ProcessingCodeConstants.PC970000)
            {
                if (msg.GetObjectValue(ISOFields.ICC_DATA) != null)
                {
                    internalResponse.ExchangeRate = System.Text.Encoding.ASCII.GetString((Byte[])msg.GetObjectValue(ISOFields.ICC_DATA));
                }
                if (msg.GetObjectValue(ISOFields.BATCH_NUMBER) != null)
                {
                    internalResponse.MarginRatePercentage = System.Text.Encoding.ASCII.GetString((Byte[])msg.GetObjectValue(ISOFields.BATCH_NUMBER));
                }
                if (msg.GetObjectValue(ISOFields.CURRENCY_CODE_SETTLEMENT) != null)
                {
                    internalResponse.ForeignCurrencyCode = msg.GetObjectValue(ISOFields.CURRENCY_CODE_SETTLEMENT).ToString();
                }
                if (msg.GetObjectValue(ISOFields.AMOUNT_SETTLEMENT) != null)
                {
                    internalResponse.AmountTrxn = msg.GetObjectValue(ISOFields.AMOUNT_SETTLEMENT).ToString();
                }
            }
            else
            {
                if (msg.GetObjectValue(ISOFields.ICC_DATA) != null)
                {
                    // Byte fields are stored as hex strings. The casts assume the message holds
                    // these values as byte arrays.
                    internalResponse.ICCardSystemRelatedData = Utilities.HexConverter.ByteArrayToString((Byte[])msg.GetObjectValue(ISOFields.ICC_DATA));
                }
                if (msg.GetObjectValue(ISOFields.ADV_DATA) != null)
                {
                    internalResponse.field63 = Utilities.HexConverter.ByteArrayToString((Byte[])msg.GetObjectValue(ISOFields.ADV_DATA));
                }
                if (msg.GetObjectValue(ISOFields.TRXN_DETAILS) != null)
                {
                    internalResponse.B62 = Utilities.HexConverter.ByteArrayToString((Byte[])msg.GetObjectValue(ISOFields.TRXN_DETAILS));
                }
            }
        }

        public override Common.Message.CubeMessages.BatchResponseModel SendBatchData(Common.Message.CubeMessages.BatchUploadModel batchModel)
        {
            // Batch upload through this model is not offered; use SendBatch instead.
            throw new NotSupportedException();
        }

        public override bool CheckTerminalWithMerchant(Common.Message.CubeMessages.ExecuteTransactionReq request)
        {
            // Always reports a match, so no terminal-merchant check happens for this adapter.
            return true;
        }
        public override Common.Message.CubeMessages.SMSModel GenerateSMSTemplate(Common.Message.CubeMessages.ExecuteTransactionReq inRequest,
                                                        Common.Message.CubeMessages.ExecuteTransactionRes inResponse,
                                                        ExternalRequestBase exRequest,
                                                        ExternalResponseBase exResponse, long? bankId)
        {
            // SMS sending is always off for this adapter, whatever the request or reply.
            return new Common.Message.CubeMessages.SMSModel() { IsSendSMS = false };
        }

        public override void ConvertFromExternalResponse(Common.Message.CubeMessages.ExecuteCYDARELTransactionRes externalResponse, Common.Message.IntegrationMessages.CYDAREL.CYDARELRes internalResponse)
        {
            // This reply type is not handled by this adapter; any caller gets
            // NotSupportedException.
            throw new NotSupportedException();
        }
    }

}
