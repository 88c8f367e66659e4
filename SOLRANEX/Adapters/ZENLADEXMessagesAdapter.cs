/*
 * Translates internal transaction requests into ISO messages for one host, and maps that host's
 * ISO responses back onto internal response objects. ConvertToExternalRequest first normalises the
 * request: it splits track 2 and rewrites one balance-inquiry code. It then dispatches on message
 * type and processing code to a private builder, which fills fields through
 * MessageFactory.Instance. The result is returned as both text and bytes. Card-present builders
 * parse chip data with EMVInfoPlainWrapper, copy card details back onto the request and pack only
 * whitelisted EMV tags into the chip field. SendBatch runs the batch-upload builder once per
 * record over one host connection, and ConvertFromExternalResponse copies response fields back,
 * looking up action-code text in a cached table.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.CubeMessages;
using Common.Message.IntegrationMessages;
using Framework.Manager;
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
    /// Adapter for one host. Outgoing requests are built field by field on IsoMessage instances,
    /// and incoming IsoMessage responses are copied onto ExecuteTransactionRes. The two fields
    /// below are never reassigned in this class, and the builders also read the inherited
    /// TerminalAcquirerID and MerchantAcquirerID.
    /// </summary>
    public class ZENLADEXMessagesAdapter : ISOMessagesAdapter
    {
        /// <summary>
        /// Written into NetworkInternationalID by the batch upload, offline sale, sale, void,
        /// offline void, refund, settlement, reversal and network builders. The currency conversion
        /// request does not set it, and ConvertSettlementModelToISO uses the settlement's Acquirer
        /// instead.
        /// </summary>
        private string functionCode = "025";
        /// <summary>
        /// Whitelist of EMV tag numbers, with one- and two-byte tags held as integers, that may go
        /// into the chip-data field. A parsed TLV is kept only if its TagInt appears here, and
        /// unlisted tags are dropped. The output order follows the card data, not this array, and a
        /// tag repeated in the card data is included each time.
        /// </summary>
        int[] ALlowedEMVTags = new int[] {

                0x82,
                0x84,
                0x95,
                0x9a,
                0x9c,
                0x5f2a,
                0x9f02,
                0x9f03,
                0x9f10,
                0x9f1a,
                0x9f26,
                0x9f27,
                0x9f36,
                0x9f37,
                0x5f34,
                0x9f09,
                0x9f1e,
                0x9f33,
                0x9f35,
                0x9f41,
                0x9f53,
                0x9f34,
                0x9f6e

        };

        //overrides
        public override ExternalRequestBase ConvertToExternalRequest(ExecuteTransactionReq transaction, MessageFormat format)
        {
            // Built from the type id before padding, read as hex, so "200" gives 0x200. Every
            // dispatch branch below either replaces this message with a builder's result or
            // throws, so this instance itself is never returned.
            IsoMessage sISO = MessageFactory.Instance.NewMessage(MessageFormat.MessageSpec, Convert.ToInt32(transaction.MessageTypeID, 16), false);
            // Padding to four characters lets a caller's "200" compare equal to a four-character
            // type id such as "0200" in the checks below.
            transaction.MessageTypeID = transaction.MessageTypeID.PadLeft(4, '0');

            // For every type except settlement, swiped track 2 overrides PAN and expiry. Trailing
            // '?' characters are removed first. The PAN is the text before '=' and the expiry is
            // the first four characters after it, so "PPPP=EEEEXXX?" gives PAN "PPPP" and expiry
            // "EEEE". A track without '=' makes Split return one element, and the [1] index then
            // throws IndexOutOfRangeException.
            if (!string.IsNullOrEmpty(transaction.Track2Data) && transaction.MessageTypeID != Common.Constants.MessageTypeConstants.MT0500)
            {
                transaction.Track2Data = transaction.Track2Data.TrimEnd('?');
                transaction.PAN = transaction.Track2Data.Split('=')[0];
                transaction.DateExpiration = transaction.Track2Data.Split('=')[1].Substring(0, 4);
            }

            // A 0200 with PC200100 is rewritten to a 0100 with PC300000 before dispatch. It
            // therefore falls into the 0100 branch below and is built by PreauthorizationISo.
            if (transaction.MessageTypeID == Common.Constants.MessageTypeConstants.MT0200 && transaction.ProcessingCode == ProcessingCodeConstants.PC200100)
            {
                transaction.MessageTypeID = Common.Constants.MessageTypeConstants.MT0100; //Authorization/financial request
                transaction.ProcessingCode = ProcessingCodeConstants.PC300000; //Balance inquiry
            }

            // A 0200 needs an amount. The processing code then selects refund, void (two accepted
            // codes), purchase or instalment, and any other code throws.
            if (transaction.MessageTypeID == MessageTypeConstants.MT0200)
            {
                if (string.IsNullOrEmpty(transaction.AmountTrxn))
                    throw new SOLRANEXSystemException("Transaction Data Not Set");
                else if (transaction.ProcessingCode == ProcessingCodeConstants.PC200000) //Refund
                    sISO = RefundISo(transaction, format);
                else if (transaction.ProcessingCode == ProcessingCodeConstants.PC020000 || transaction.ProcessingCode == ProcessingCodeConstants.PC220000) //Void
                    sISO = VoidISo(transaction, format);
                else if (transaction.ProcessingCode == ProcessingCodeConstants.PC000000) //PURCHASE
                    sISO = SaleISo(transaction, format);
                else if (transaction.ProcessingCode == ProcessingCodeConstants.PC002000) //PURCHASE INSTALLMENT
                    sISO = Installment(transaction, format);
                else
                    throw new SOLRANEXSystemException("ProcessingCode Not valid");
            }
            else if (transaction.MessageTypeID == MessageTypeConstants.MT0400) //REVERSAL
                sISO = ReversalISo(transaction, format);
            else if (transaction.MessageTypeID == MessageTypeConstants.MT0500) //settlement
                sISO = SettlmentISo(transaction, format);
            else if (transaction.MessageTypeID == MessageTypeConstants.MT0320) //BatchUpload
                sISO = BatchUpload(transaction, format);
            else if (transaction.MessageTypeID == MessageTypeConstants.MT0800) //NetworkRequest
                sISO = NetworkISo(transaction, format);

            //offline/offsite
            else if (transaction.MessageTypeID == MessageTypeConstants.MT0220)
            {
                // For an offline 0220, only PC020000 selects the offline void. Every other
                // processing code is built as an offline sale without further validation.
                if (transaction.ProcessingCode == ProcessingCodeConstants.PC020000) //Void
                    sISO = OfflineVoidISo(transaction, format);
                else
                    sISO = SaleOffline(transaction, format);
            }

            //dynamic currancy
            else if (transaction.MessageTypeID == MessageTypeConstants.MT0904)
            {


                // Currency conversion lookups are accepted only with PC970000.
                if (transaction.ProcessingCode == ProcessingCodeConstants.PC970000)
                {

                    sISO = DynamicCurrencyConversion(transaction, format);
                }

                else
                    throw new SOLRANEXSystemException("ProcessingCode Not valid");
            }
            //preauthorization
            else if (transaction.MessageTypeID == MessageTypeConstants.MT0100)
            {
                // A 0100 needs an amount, and only PC300000 is accepted. Balance inquiries
                // rewritten by the 0200 check above also arrive here.
                if (string.IsNullOrEmpty(transaction.AmountTrxn))
                    throw new SOLRANEXSystemException("Transaction Data Not Set");
                else if (transaction.ProcessingCode == ProcessingCodeConstants.PC300000) //Preauthorization
                    sISO = PreauthorizationISo(transaction, format);
                else
                    throw new SOLRANEXSystemException("ProcessingCode Not valid");
            }
            else
                throw new SOLRANEXSystemException("Message Type ID Not valid");

            // Runs on the chosen builder's message before serialising. Both the text and the byte
            // buffer are taken after this call, so both describe the same cleaned message.
            sISO.CleanUpFields();

            // ISO holds the text form of the message and MessageBuffer the bytes from GetBytes.
            return new IsoMessageReq()
            {
                ISO = sISO.ToString(),
                MessageBuffer = sISO.GetBytes()
            };
        }

        /// <summary>
        /// Pre-authorisation reuses SaleISo unchanged, so it follows the same POS entry mode rules,
        /// including the exception for unknown modes. SaleISo takes the message type from the
        /// request, so the message keeps its 0100 type.
        /// </summary>
        private IsoMessage PreauthorizationISo(ExecuteTransactionReq transaction, MessageFormat format)
        {
            //preauth transaction will functionally be the same as the sale transaction so re use the same iso
            return SaleISo(transaction, format);
        }

        /// <summary>
        /// Builds a currency conversion lookup with only these fields: processing code, amount,
        /// card prefix, a reference made of terminal id plus trace number, merchant id, a fixed
        /// header and fixed additional data. No STAN or NetworkInternationalID is set.
        /// </summary>
        private IsoMessage DynamicCurrencyConversion(ExecuteTransactionReq transaction, MessageFormat format)
        {

            IsoMessage msg = MessageFactory.Instance.NewMessage(MessageFormat.MessageSpec, Convert.ToInt32(transaction.MessageTypeID, 16), false);


            // A fixed header string is set for this message only; the other builders leave
            // IsoHeader untouched.
            msg.IsoHeader = "6000050000";
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.ProcessingCode, transaction.ProcessingCode.PadLeft(6, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.AmountTrxn, transaction.AmountTrxn.PadLeft(12, '0'), false);

            // Here the track is split without trimming '?' or checking for '='. For this message
            // type, ConvertToExternalRequest has already done both before dispatch.
            if (!string.IsNullOrWhiteSpace(transaction.Track2Data))
                transaction.PAN = transaction.Track2Data.Split('=')[0];



            // Only the first six PAN characters are sent. A PAN shorter than six characters makes
            // Substring throw, and a null PAN throws NullReferenceException.
            string pan = transaction.PAN.Substring(0, 6);
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.PAN, pan, false);

            string stan = this.TerminalAcquirerID;

            // The reference is the terminal id followed by the trace number, zero-padded so the
            // total is twelve characters. For example, terminal "12345678" and trace "42" give
            // "12345678" + "0042" = "123456780042". A terminal id longer than twelve characters
            // makes the PadLeft width negative, which throws ArgumentOutOfRangeException. A trace
            // number longer than the remaining width is kept whole, so the result exceeds twelve
            // characters.
            stan += transaction.SystemTraceNr.PadLeft(12 - stan.Length, '0');


            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.RetrievalRefNr, stan.PadLeft(12, '0'), false);

            // The merchant id is zero-padded on the left here, while the online and offline
            // builders pad it with spaces on the right.
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.CardAcceptorID, this.MerchantAcquirerID.PadLeft(15, '0'), false);

            // The literal is sent as raw ASCII bytes rather than as a string field value.
            MessageFactory.Instance.SetMessageFieldValue(msg, ISOFields.AdditionalHostData, Encoding.ASCII.GetBytes("ALVAVEX"), false);



            return msg;
        }

        private IsoMessage Installment(ExecuteTransactionReq transaction, MessageFormat format)
        {
            // The complete sale message is built first, and the instalment block is then added on
            // top of it in NationalReservedField7.
            IsoMessage isoMessage = SaleISo(transaction, format);

            string Field63Content = "";

            // The block is built as follows: today's local date as yyMMdd, then "1", the campaign
            // id right-padded with spaces to six, then "0", giving 14 characters. For example,
            // campaign "AB12" gives date + "1" + "AB12  " + "0". A campaign id longer than six
            // characters is not cut and lengthens the block, and a null campaign id throws
            // NullReferenceException.
            string date = DateTime.Now.ToString("yyMMdd");

            Field63Content += date;
            Field63Content += 1.ToString().PadLeft(1);
            Field63Content += (transaction.CampaignId).PadRight(6, ' ');
            Field63Content += 0.ToString().PadLeft(1);

            MessageFactory.Instance.SetMessageFieldValue(isoMessage, ISOFields.NationalReservedField7, Field63Content, false);

            return isoMessage;
        }

        /// <summary>
        /// Builds one batch-upload record from values that SendBatch has already unpacked onto the
        /// request. PAN is mandatory. Every other value is copied with fixed padding, so a null
        /// ProcessingCode, AmountTrxn, POSEntryMode, MsgReasonCode, ActionCode or B60 throws
        /// NullReferenceException.
        /// </summary>
        private IsoMessage BatchUpload(ExecuteTransactionReq transaction, MessageFormat format)
        {
            IsoMessage sISO = MessageFactory.Instance.NewMessage(MessageFormat.MessageSpec, Convert.ToInt32(transaction.MessageTypeID, 16), false);
            if (transaction.PAN != null && transaction.PAN != "")
            {
                byte[] PAN = null;
                // The PAN is packed as BCD, two digits per byte, rounding up. So 16 digits take 8
                // bytes and 19 digits take 10.
                PAN = new byte[transaction.PAN.Length / 2 + transaction.PAN.Length % 2];
                IsoValue.ToBcd(transaction.PAN, PAN);
                MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.PAN, PAN, false);
            }
            else
                throw new SOLRANEXSystemException("PAN Not Set");

            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.ProcessingCode, transaction.ProcessingCode.PadLeft(6, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.AmountTrxn, transaction.AmountTrxn.PadLeft(12, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.STAN, transaction.SystemTraceNr.PadLeft(6, '0'), false);
            // DateTimeLocalTrxn is cut as a 12-character yyMMddHHmmss value, the layout that
            // ConvertFromExternalResponse writes back. Characters 6 to 11 give the time and
            // characters 2 to 5 give month and day. A shorter string makes Substring throw
            // ArgumentOutOfRangeException.
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.DateTimeLocalTrxn, transaction.DateTimeLocalTrxn.Substring(6, 6), false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.DateLocalTransaction, transaction.DateTimeLocalTrxn.Substring(2, 4), false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.DateExpiration, transaction.DateExpiration, false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.POSEntryMode, transaction.POSEntryMode.PadLeft(3, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.NetworkInternationalID, functionCode, false);
            // Reason and action codes are padded to two digits here, while the online builders
            // pass MsgReasonCode through as given.
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.MessageReasonCode, transaction.MsgReasonCode.PadLeft(2, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.RetrievalRefNr, transaction.RetrievalRefNr, false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.ApprovalCode, transaction.ApprovalCode, false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.ActionCode, transaction.ActionCode.PadLeft(2, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.CardAcceptorTerminalID, this.TerminalAcquirerID.PadLeft(8, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.CardAcceptorID, this.MerchantAcquirerID.PadRight(15, ' '), false);
            // B60 is right-padded with spaces to 22 characters, the same width SendBatch already
            // builds.
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.NationalReservedField3, transaction.B60.PadRight(22, ' '), false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.NationalReservedField5, transaction.B62, false);
            // When present, B63 goes out as a 10-byte block. Byte 0 is zero and byte 1 holds the
            // length 8, followed by eight ASCII bytes of the value padded with spaces. Only the
            // first eight characters are copied, so after SendBatch's four-character prefix only
            // four characters of the record's last field remain.
            if (transaction.B63 != null)
            {
                byte[] DB63 = Encoding.ASCII.GetBytes(transaction.B63.PadRight(8, ' '));
                byte[] bb63 = new byte[10];
                bb63[1] = Convert.ToByte(8);
                Array.Copy(DB63, 0, bb63, 2, 8);
                MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.NationalReservedField7, bb63, false);
            }
            return sISO;
        }

        /// <summary>
        /// Offline sale. PAN is mandatory and track 2 is added when present. The middle digit of
        /// the POS entry mode then decides whether chip data (5) or the expiry date (1) is sent,
        /// and any other digit adds neither.
        /// </summary>
        private IsoMessage SaleOffline(ExecuteTransactionReq transaction, MessageFormat format)
        {
            IsoMessage sISO = MessageFactory.Instance.NewMessage(MessageFormat.MessageSpec, Convert.ToInt32(transaction.MessageTypeID, 16), false);
            if (transaction.PAN != null && transaction.PAN != "")
            {
                byte[] PAN = null;
                PAN = new byte[transaction.PAN.Length / 2 + transaction.PAN.Length % 2];
                IsoValue.ToBcd(transaction.PAN, PAN);
                MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.PAN, PAN, false);
            }
            else
                throw new SOLRANEXSystemException("PAN Not Set");

            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.ProcessingCode, transaction.ProcessingCode.PadLeft(6, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.AmountTrxn, transaction.AmountTrxn.PadLeft(12, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.STAN, transaction.SystemTraceNr.PadLeft(6, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.DateTimeLocalTrxn, transaction.DateTimeLocalTrxn.Substring(6, 6), false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.DateLocalTransaction, transaction.DateTimeLocalTrxn.Substring(2, 4), false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.POSEntryMode, transaction.POSEntryMode.PadLeft(3, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.NetworkInternationalID, functionCode, false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.MessageReasonCode, transaction.MsgReasonCode.PadLeft(2, '0'), false);
            // Track 2 is packed here with ToBcd, two characters per byte rounded up. The chip
            // paths in SaleISo and RefundISo use ToBcdCustom instead.
            if (transaction.Track2Data != null && transaction.Track2Data != "")
            {
                byte[] Track2Data = null;
                Track2Data = new byte[transaction.Track2Data.Length / 2 + transaction.Track2Data.Length % 2];
                IsoValue.ToBcd(transaction.Track2Data, Track2Data);
                MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.Track2Data, Track2Data, false);
            }
            // The approval code is optional here. BatchUpload, VoidISo and OfflineVoidISo set it
            // unconditionally.
            if (transaction.ApprovalCode != null)
            { MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.ApprovalCode, transaction.ApprovalCode, false); }
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.CardAcceptorTerminalID, this.TerminalAcquirerID.PadLeft(8, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.CardAcceptorID, this.MerchantAcquirerID.PadRight(15, ' '), false);
            // Takes the middle digit of the three-digit entry mode: "51" pads to "051" and yields
            // 5, and "012" yields 1. A non-digit in that position makes int.Parse throw
            // FormatException.
            int POsEntryMode = int.Parse(transaction.POSEntryMode.PadLeft(3, '0').Substring(1, 1));
            if (POsEntryMode == 5)
            {

                EMVInfoWrapper parsedData = new EMVInfoPlainWrapper();
                // Chip data is mandatory on this path, so the builder fails early with its own
                // exception instead of passing null to LoadData.
                if (transaction.ICCardSystemRelatedData == null)
                    throw new SOLRANEXSystemException("ICCardSystemRelatedData Is empty");
                // The card details parsed from the chip data are copied onto the request, so they
                // remain available on it after the message is built.
                parsedData.LoadData(transaction.ICCardSystemRelatedData);
                transaction.CardHolderName = parsedData.CardHolderName;
                transaction.ApplicationID = parsedData.ApplicationID;
                transaction.ApplicationName = parsedData.ApplicationName;
                transaction.ApplicationLabel = parsedData.ApplicationLabel;
                transaction.SignatureRequired = parsedData.SignatureRequired;


                string Field55Content = "";

                // Keeps only whitelisted tags and concatenates each TLV's text form in uppercase,
                // in card order. That hex string is then converted to bytes for the chip field.
                // When no tag matches, an empty string is converted.
                parsedData.ExtractedTLVList.Where(e => ALlowedEMVTags.Contains(e.TagInt)).ToList().ForEach(v =>
                {
                    Field55Content += v.ToString().ToUpper();
                });

                MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.NationalReservedField6, HexConverter.StringToByteArray(Field55Content), false);


            }
            else if (POsEntryMode == 1)
            {
                MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.DateExpiration, transaction.DateExpiration, false);
            }
            return sISO;
        }

        /// <summary>
        /// Online purchase builder, also used by pre-authorisation and instalment. The common
        /// fields are set first. The first two digits of the padded POS entry mode then choose chip
        /// handling, no card data ("01"), or the PEM02/PEM80 track 2 path, and any other mode
        /// throws.
        /// </summary>
        private IsoMessage SaleISo(ExecuteTransactionReq transaction, MessageFormat format)
        {
            IsoMessage sISO = MessageFactory.Instance.NewMessage(MessageFormat.MessageSpec, Convert.ToInt32(transaction.MessageTypeID, 16), false);
            //dentical in all flows
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.ProcessingCode, transaction.ProcessingCode.PadLeft(6, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.AmountTrxn, transaction.AmountTrxn.PadLeft(12, '0'), false);

            // Currency conversion results are sent when the request carries them. The currency
            // code goes into ReservedISO padded to three, and the foreign amount into
            // AmountSettlement padded to twelve. A zero or negative ForeignAmount is not sent.
            if (!string.IsNullOrWhiteSpace(transaction.ForeignCurrencyCode))
                MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.ReservedISO, transaction.ForeignCurrencyCode.PadLeft(3, '0'), false);
            if (transaction.ForeignAmount > 0)
                MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.AmountSettlement, transaction.ForeignAmount.ToString().PadLeft(12, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.STAN, transaction.SystemTraceNr.PadLeft(6, '0'), false);

            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.POSEntryMode, transaction.POSEntryMode.PadLeft(3, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.NetworkInternationalID, functionCode, false);

            // MsgReasonCode is passed through unpadded here, unlike in BatchUpload and
            // SaleOffline.
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.MessageReasonCode, transaction.MsgReasonCode, false);

            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.CardAcceptorTerminalID, this.TerminalAcquirerID.PadLeft(8, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.CardAcceptorID, this.MerchantAcquirerID.PadRight(15, ' '), false);

            // NationalReservedField5 carries the trace number unpadded in this builder, whereas
            // void, offline void and refund pad it to six.
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.NationalReservedField5, transaction.SystemTraceNr, false);

            // Uses the first two of three digits: "051" gives "05", and "21" becomes "021" and
            // gives "02". A null POSEntryMode throws NullReferenceException.
            string POSEntryMode = transaction.POSEntryMode.PadLeft(3, '0').Substring(0, 2);
            switch (POSEntryMode)
            {
                case PosEntryModeConstants.PEM05://card present
                    EMVInfoWrapper parsedData = new EMVInfoPlainWrapper();
                    // Unlike SaleOffline, this path does not check the chip data for null before
                    // LoadData.
                    parsedData.LoadData(transaction.ICCardSystemRelatedData);
                    transaction.CardHolderName = parsedData.CardHolderName;
                    transaction.ApplicationID = parsedData.ApplicationID;
                    transaction.ApplicationName = parsedData.ApplicationName;
                    transaction.ApplicationLabel = parsedData.ApplicationLabel;
                    transaction.SignatureRequired = parsedData.SignatureRequired;


                    string Field55Content = "";

                    parsedData.ExtractedTLVList.Where(e => ALlowedEMVTags.Contains(e.TagInt)).ToList().ForEach(v =>
                    {
                        Field55Content += v.ToString().ToUpper();
                    });

                    MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.NationalReservedField6, HexConverter.StringToByteArray(Field55Content), false);

                    //This is already hex string so convert to binary
                    if (parsedData.Track2Data != null)
                    {
                        // Track 2 read from the chip, when present, replaces whatever track the
                        // request carried.
                        transaction.Track2Data = parsedData.Track2Data;
                    }
                    if (transaction.Track2Data != null && transaction.Track2Data != "")
                    {
                        byte[] Track2Data = null;
                        Track2Data = new byte[transaction.Track2Data.Length / 2 + transaction.Track2Data.Length % 2];
                        // On this path track 2 is packed with ToBcdCustom, into half as many bytes
                        // as characters, rounded up.
                        IsoValue.ToBcdCustom(transaction.Track2Data, Track2Data);
                        MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.Track2Data, Track2Data, false);
                    }

                    // Order matters here. The PINData hex value is written first, and an online
                    // PIN block found in the chip data is then written to the same field. When
                    // both exist, the chip-derived value is set last.
                    if (!string.IsNullOrEmpty(transaction.PINData))
                        MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.NationalReservedField10, HexConverter.StringToByteArray(transaction.PINData), false);


                    if (!string.IsNullOrEmpty(parsedData.OnlinePinBlock))
                    {
                        // With a PIN key, the chip's PIN block is re-encrypted by EncryptPIN and
                        // sent as uppercase hex text. Without a key, the block is sent as parsed.
                        // Both are strings, whereas PINData above is set as bytes.
                        if (transaction.PINKey != null && transaction.PINKey != "")
                        {
                           
                            string encryptedPinData = this.EncryptPIN(transaction, parsedData).ToUpper();
                            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.NationalReservedField10, encryptedPinData, false);

                        }
                        else
                            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.NationalReservedField10, parsedData.OnlinePinBlock, false);
                    }

                    break;
                // Mode "01" adds no card data at all to this message.
                case "01":
                    break;
                case PosEntryModeConstants.PEM02:
                case PosEntryModeConstants.PEM80:

                    if (transaction.Track2Data != null && transaction.Track2Data != "")
                    {
                        byte[] Track2Data = null;
                        Track2Data = new byte[transaction.Track2Data.Length / 2 + transaction.Track2Data.Length % 2];
                        IsoValue.ToBcd(transaction.Track2Data, Track2Data);
                        MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.Track2Data, Track2Data, false);
                        // After the track is packed, PAN and expiry are re-derived from it onto
                        // the request. A track without '=' throws IndexOutOfRangeException at [1].
                        // This path uses ToBcd rather than ToBcdCustom.
                        transaction.PAN = transaction.Track2Data.Split('=')[0];
                        transaction.DateExpiration = transaction.Track2Data.Split('=')[1].Substring(0, 4);
                    }



                    if (!String.IsNullOrEmpty(transaction.PINData))
                        MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.NationalReservedField10, HexConverter.StringToByteArray(transaction.PINData), false);

                    break;
                default:
                    // Any other two-digit mode aborts the build, and the message reports the
                    // request's raw entry mode.
                    throw new SOLRANEXSystemException("Unkown POS Entry Mode " + transaction.POSEntryMode);
            }

            return sISO;
        }

        /// <summary>
        /// Online void. PAN is mandatory, and the amount is repeated in NationalReservedField3 as
        /// twelve digits next to AmountTrxn. The RRN, approval code and expiry are copied
        /// unconditionally, even when null.
        /// </summary>
        private IsoMessage VoidISo(ExecuteTransactionReq transaction, MessageFormat format)
        {
            IsoMessage sISO = MessageFactory.Instance.NewMessage(MessageFormat.MessageSpec, Convert.ToInt32(transaction.MessageTypeID, 16), false);
            //dentical in all flows
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.ProcessingCode, transaction.ProcessingCode.PadLeft(6, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.AmountTrxn, transaction.AmountTrxn.PadLeft(12, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.STAN, transaction.SystemTraceNr.PadLeft(6, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.POSEntryMode, transaction.POSEntryMode.PadLeft(3, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.NetworkInternationalID, functionCode, false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.MessageReasonCode, transaction.MsgReasonCode, false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.CardAcceptorTerminalID, this.TerminalAcquirerID.PadLeft(8, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.CardAcceptorID, this.MerchantAcquirerID.PadRight(15, ' '), false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.NationalReservedField5, transaction.SystemTraceNr.PadLeft(6, '0'), false);


            if (transaction.PAN != null && transaction.PAN != "")
            {
                byte[] PAN = null;
                PAN = new byte[transaction.PAN.Length / 2 + transaction.PAN.Length % 2];
                IsoValue.ToBcd(transaction.PAN, PAN);
                MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.PAN, PAN, false);


                MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.DateTimeLocalTrxn, transaction.DateTimeLocalTrxn.Substring(6, 6), false);
            }
            else
                throw new SOLRANEXSystemException("PAN not set");
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.DateTimeLocalTrxn, transaction.DateTimeLocalTrxn.Substring(6, 6), false);
            // Date and time are cut from a 12-character yyMMddHHmmss value, as in BatchUpload.
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.DateLocalTransaction, transaction.DateTimeLocalTrxn.Substring(2, 4), false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.DateExpiration, transaction.DateExpiration, false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.RetrievalRefNr, transaction.RetrievalRefNr, false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.ApprovalCode, transaction.ApprovalCode, false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.NationalReservedField3, transaction.AmountTrxn.PadLeft(12, '0'), false);

            return sISO;
        }

        /// <summary>
        /// Offline void. The amount field is sent as twelve zeros, while the amount itself goes
        /// into NationalReservedField3. Chip data is added only when the entry mode's middle digit
        /// is 5, and that path has no null check on the data.
        /// </summary>
        private IsoMessage OfflineVoidISo(ExecuteTransactionReq transaction, MessageFormat format)
        {
            IsoMessage sISO = MessageFactory.Instance.NewMessage(MessageFormat.MessageSpec, Convert.ToInt32(transaction.MessageTypeID, 16), false);
            //dentical in all flows

            if (transaction.PAN != null && transaction.PAN != "")
            {
                byte[] PAN = null;
                PAN = new byte[transaction.PAN.Length / 2 + transaction.PAN.Length % 2];
                IsoValue.ToBcd(transaction.PAN, PAN);
                MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.PAN, PAN, false);
            }
            else
                throw new SOLRANEXSystemException("PAN not set");

            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.ProcessingCode, transaction.ProcessingCode.PadLeft(6, '0'), false);
            // Literal zero amount. The request's amount is carried in NationalReservedField3
            // further down.
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.AmountTrxn, "000000000000", false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.STAN, transaction.SystemTraceNr.PadLeft(6, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.DateTimeLocalTrxn, transaction.DateTimeLocalTrxn.Substring(6, 6), false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.DateLocalTransaction, transaction.DateTimeLocalTrxn.Substring(2, 4), false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.DateExpiration, transaction.DateExpiration, false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.POSEntryMode, transaction.POSEntryMode.PadLeft(3, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.NetworkInternationalID, functionCode, false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.MessageReasonCode, transaction.MsgReasonCode, false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.RetrievalRefNr, transaction.RetrievalRefNr, false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.ApprovalCode, transaction.ApprovalCode, false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.ActionCode, transaction.ActionCode, false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.CardAcceptorTerminalID, this.TerminalAcquirerID.PadLeft(8, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.CardAcceptorID, this.MerchantAcquirerID.PadRight(15, ' '), false);
            // Same middle-digit rule as SaleOffline, but without the expiry-only branch, because
            // expiry is already set unconditionally above.
            int POsEntryMode = int.Parse(transaction.POSEntryMode.PadLeft(3, '0').Substring(1, 1));
            if (POsEntryMode == 5)
            {

                EMVInfoWrapper parsedData = new EMVInfoPlainWrapper();
                parsedData.LoadData(transaction.ICCardSystemRelatedData);
                transaction.CardHolderName = parsedData.CardHolderName;
                transaction.ApplicationID = parsedData.ApplicationID;
                transaction.ApplicationName = parsedData.ApplicationName;
                transaction.ApplicationLabel = parsedData.ApplicationLabel;
                transaction.SignatureRequired = parsedData.SignatureRequired;


                string Field55Content = "";

                parsedData.ExtractedTLVList.Where(e => ALlowedEMVTags.Contains(e.TagInt)).ToList().ForEach(v =>
                {
                    Field55Content += v.ToString().ToUpper();
                });

                MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.NationalReservedField6, HexConverter.StringToByteArray(Field55Content), false);
            }
            // The amount and the trace number go into the reserved fields, padded to twelve and
            // six.
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.NationalReservedField3, transaction.AmountTrxn.PadLeft(12, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.NationalReservedField5, transaction.SystemTraceNr.PadLeft(6, '0'), false);

            return sISO;
        }

        /// <summary>
        /// Refund builder. Unlike the other builders, it calls the factory methods without their
        /// trailing false argument.
        /// </summary>
        private IsoMessage RefundISo(ExecuteTransactionReq transaction, MessageFormat format)
        {
            IsoMessage sISO = MessageFactory.Instance.NewMessage(MessageFormat.MessageSpec, Convert.ToInt32(transaction.MessageTypeID, 16));

            //Identical in all flows
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.ProcessingCode, transaction.ProcessingCode.PadLeft(6, '0'));
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.AmountTrxn, transaction.AmountTrxn.PadLeft(12, '0'));
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.STAN, transaction.SystemTraceNr.PadLeft(6, '0'));
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.POSEntryMode, transaction.POSEntryMode.PadLeft(3, '0'));
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.NetworkInternationalID, functionCode);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.MessageReasonCode, transaction.MsgReasonCode);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.CardAcceptorTerminalID, this.TerminalAcquirerID.PadLeft(8, '0'));
            // PadRight(15) with no character pads with spaces, the same as the explicit ' ' in the
            // other builders.
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.CardAcceptorID, this.MerchantAcquirerID.PadRight(15));
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.NationalReservedField5, transaction.SystemTraceNr.PadLeft(6, '0'));

            // The RRN is optional for refunds and is sent only when it is non-blank.
            if (!string.IsNullOrWhiteSpace(transaction.RetrievalRefNr))
                MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.RetrievalRefNr, transaction.RetrievalRefNr);
            // Track 2 is packed whenever present, whatever the entry mode, using ToBcdCustom.
            if (transaction.Track2Data != null && transaction.Track2Data != "")
                {
                    byte[] Track2Data = null;
                    Track2Data = new byte[transaction.Track2Data.Length / 2 + transaction.Track2Data.Length % 2];
                    IsoValue.ToBcdCustom(transaction.Track2Data, Track2Data);
                    MessageFactory.Instance.SetMessageFieldValue ( sISO, ISOFields.Track2Data, Track2Data, false );

                }

            if (!string.IsNullOrEmpty(transaction.PINData))
                MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.NationalReservedField10, HexConverter.StringToByteArray(transaction.PINData));

            // Only mode "05" can add chip data. Every other mode, handled by the default case,
            // adds nothing further.
            switch(transaction.POSEntryMode.PadLeft(3,'0').Substring(0, 2))
            {
                case PosEntryModeConstants.PEM05://card present

              

                    // For refunds, chip data is optional: blank ICC data skips the chip field
                    // rather than throwing.
                    if (!string.IsNullOrWhiteSpace(transaction.POSEntryMode) &&  !string.IsNullOrWhiteSpace(transaction.ICCardSystemRelatedData))
                    {
                        EMVInfoWrapper parsedData = new EMVInfoPlainWrapper();
                        parsedData.LoadData(transaction.ICCardSystemRelatedData);
                        transaction.CardHolderName = parsedData.CardHolderName;
                        transaction.ApplicationID = parsedData.ApplicationID;
                        transaction.ApplicationName = parsedData.ApplicationName;
                        transaction.ApplicationLabel = parsedData.ApplicationLabel;
                        transaction.SignatureRequired = parsedData.SignatureRequired;


                        string Field55Content = "";

                        parsedData.ExtractedTLVList.Where(e => ALlowedEMVTags.Contains(e.TagInt)).ToList().ForEach(v =>
                        {
                            Field55Content += v.ToString().ToUpper();
                        });

                        MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.NationalReservedField6, HexConverter.StringToByteArray(Field55Content));
                    }
                    
                    

                    break;

                default:
                    break;
            }

     
                return sISO;
        }

        /// <summary>
        /// Settlement. No PAN, amount or track data is sent. The batch id goes into
        /// NationalReservedField3 as given.
        /// </summary>
        private IsoMessage SettlmentISo(ExecuteTransactionReq transaction, MessageFormat format)
        {
            IsoMessage sISO = MessageFactory.Instance.NewMessage(MessageFormat.MessageSpec, Convert.ToInt32(transaction.MessageTypeID, 16), false);

            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.ProcessingCode, transaction.ProcessingCode.PadLeft(6, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.STAN, transaction.SystemTraceNr.PadLeft(6, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.NetworkInternationalID, functionCode, false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.CardAcceptorTerminalID, this.TerminalAcquirerID.PadLeft(8, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.CardAcceptorID, this.MerchantAcquirerID.PadRight(15, ' '), false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.NationalReservedField3, transaction.BatchID, false);

            // B63 is right-padded with '0' to 90 characters, and longer values are not cut. A null
            // B63 throws NullReferenceException.
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.NationalReservedField7, transaction.B63.PadRight(90, '0'), false);

            return sISO;
        }

        /// <summary>
        /// Reversal. Only the common identifiers and the amount are set unconditionally; no time,
        /// RRN or chip fields are set.
        /// </summary>
        private IsoMessage ReversalISo(ExecuteTransactionReq transaction, MessageFormat format)
        {
            IsoMessage sISO = MessageFactory.Instance.NewMessage(MessageFormat.MessageSpec, Convert.ToInt32(transaction.MessageTypeID, 16), false);

            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.ProcessingCode, transaction.ProcessingCode.PadLeft(6, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.AmountTrxn, transaction.AmountTrxn.PadLeft(12, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.STAN, transaction.SystemTraceNr.PadLeft(6, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.NetworkInternationalID, functionCode, false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.MessageReasonCode, transaction.MsgReasonCode, false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.CardAcceptorTerminalID, this.TerminalAcquirerID.PadLeft(8, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.CardAcceptorID, this.MerchantAcquirerID.PadRight(15, ' '), false);
            // PAN is optional here, and the expiry date is sent only together with a PAN.
            if (transaction.PAN != null && transaction.PAN != "")
            {
                byte[] PAN = null;
                PAN = new byte[transaction.PAN.Length / 2 + transaction.PAN.Length % 2];
                IsoValue.ToBcd(transaction.PAN, PAN);
                MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.PAN, PAN, false);
                MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.DateExpiration, transaction.DateExpiration, false);
            }
            return sISO;
        }

        /// <summary>
        /// Network management message carrying only the processing code, trace number, function
        /// code, and terminal and merchant ids.
        /// </summary>
        private IsoMessage NetworkISo(ExecuteTransactionReq transaction, MessageFormat format)
        {
            IsoMessage sISO = MessageFactory.Instance.NewMessage(MessageFormat.MessageSpec, Convert.ToInt32(transaction.MessageTypeID, 16), false);

            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.ProcessingCode, transaction.ProcessingCode.PadLeft(6, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.STAN, transaction.SystemTraceNr.PadLeft(6, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.NetworkInternationalID, functionCode, false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.CardAcceptorTerminalID, this.TerminalAcquirerID.PadLeft(8, '0'), false);
            MessageFactory.Instance.SetMessageFieldValue(sISO, ISOFields.CardAcceptorID, this.MerchantAcquirerID.PadRight(15, ' '), false);

            return sISO;
        }

        /// <summary>
        /// Uploads a batch over one host connection. B60 holds records separated by '|', each with
        /// comma-separated fields. Each record is unpacked onto the request, built by BatchUpload
        /// and sent. The first response with field 39 present and not "00" is returned at once;
        /// otherwise the last response is returned.
        /// </summary>
        public override IsoMessage SendBatch(ExecuteTransactionReq transaction, MessageFormat format)
        {
            IsoMessage isoResponse = new IsoMessage();

            // The connection is opened once before the loop and closed in finally, so it closes on
            // early return and on any exception.
            var hostController = Host;
            hostController.Connect();
            try
            {

            // Trimming the trailing '|' stops a final separator from producing an empty record. An
            // empty B60 still yields one empty record, and reading content[1] then throws
            // IndexOutOfRangeException.
            string[] PANs = transaction.B60.TrimEnd('|').Split('|');
            foreach (var pan in PANs)
            {
                var req = transaction;
                // Field positions in a record: 0 and 4 form B60, 1 is the PAN, 2 the processing
                // code, 3 the amount, 5 the date-time, 6 the expiry, 7 the entry mode, 8 the
                // reason code, 9 the RRN, 10 the approval code, 11 the action code and 12 B62. An
                // optional 13 feeds B63. A record with fewer than 13 fields throws
                // IndexOutOfRangeException.
                var content = pan.TrimEnd(',').Split(',');
                req.PAN = content[1];
                req.ProcessingCode = content[2];
                req.AmountTrxn = content[3].PadLeft(12, '0');
                req.DateTimeLocalTrxn = content[5];
                req.DateExpiration = content[6];
                req.POSEntryMode = content[7].PadLeft(3, '0');
                req.MsgReasonCode = content[8];
                req.RetrievalRefNr = content[9];
                req.ApprovalCode = content[10];
                req.ActionCode = content[11];
                // For example, record fields 0 = "AB" and 4 = "123" give "AB000123", which is then
                // padded with spaces to 22 characters.
                req.B60 = content[0] + content[4].PadLeft(6, '0');
                req.B60 = req.B60.PadRight(22, ' ');
                req.B62 = content[12].PadLeft(6, '0');
                // B63 is set only for 14-field records. Otherwise it is reset to null, so
                // BatchUpload omits its field for this record.
                if (content.Length == 14)
                    req.B63 = "1610" + content[13];
                else
                    req.B63 = null;

                // Each record is built with the request's MessageTypeID as given by the caller.
                IsoMessage isoMessage = BatchUpload(req, format);

                IsoMessageReq externalrequest = new IsoMessageReq();
                externalrequest.ISO = isoMessage.ToString();
                externalrequest.MessageBuffer = isoMessage.GetBytes();

                IsoMessage isoSentResponse = (IsoMessage)hostController.SendMessageOnConnected(externalrequest);
                // Field 39 is read by number. A response that lacks it counts as success, and the
                // loop continues.
                if (isoSentResponse.GetField(39) != null && isoSentResponse.GetField(39).Value.ToString() != "00")
                    return isoSentResponse;
                else
                    isoResponse = isoSentResponse;
            }

            }
            finally
            {
                // Runs on normal completion, on the early return and on exceptions thrown by
                // building or sending.
                hostController.Disconnect();
            }
            return isoResponse;
        }

        /// <summary>
        /// Decrypts the request's PINKey under keys obtained from the host to get a working key,
        /// then 3DES-encrypts the chip's online PIN block with it. Failures are logged and rethrown
        /// to SaleISo, which aborts the build.
        /// </summary>
        private string EncryptPIN(ExecuteTransactionReq transaction, EMVInfoWrapper swipeEmvData)
        {
            try
            {
                var workingKey = DUKPTDecrypter.Dcrypt3DES(GetEncryptionKeysFromHost(transaction), transaction.PINKey);
                LogManager.LogMessage("set online PIN", Common.Constants.TransactionConstants.INFO);
                return DUKPTDecrypter.Encrypt3DES(swipeEmvData.OnlinePinBlock, workingKey);
            }
            catch (Exception ex)
            {
                LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Builds a settlement message from a SettlementModel using MessageFormat.Base1 rather than
        /// the MessageSpec format used by the builders above.
        /// </summary>
        public override IsoMessage ConvertSettlementModelToISO(SettlementModel settlement, MessageFormat format)
        {
            // BatchTotals must be at least 105 characters. Null or shorter totals throw before any
            // message is created.
            if (settlement.BatchTotals == null || settlement.BatchTotals.Length < 105)
                throw new SOLRANEXSystemException("Invalid Settlement Totals Length");

            IsoMessage iso = MessageFactory.Instance.NewMessage(MessageFormat.Base1, Convert.ToInt32(settlement.MessageTypeID, 16));
            MessageFactory.Instance.SetMessageFieldValue(iso, ISOFields.ProcessingCode, settlement.ProcessingCode.PadLeft(6, '0'));
            MessageFactory.Instance.SetMessageFieldValue(iso, ISOFields.STAN, settlement.STAN.PadLeft(6, '0'));
            // Unlike SettlmentISo, NetworkInternationalID comes from the model's Acquirer, and
            // both ids and the batch id are zero-padded on the left.
            MessageFactory.Instance.SetMessageFieldValue(iso, ISOFields.NetworkInternationalID, settlement.Acquirer.PadLeft(3, '0'));
            MessageFactory.Instance.SetMessageFieldValue(iso, ISOFields.CardAcceptorTerminalID, settlement.TerminalID.PadLeft(8, '0'));
            MessageFactory.Instance.SetMessageFieldValue(iso, ISOFields.CardAcceptorID, settlement.MerchantID.PadLeft(15, '0'));
            MessageFactory.Instance.SetMessageFieldValue(iso, ISOFields.NationalReservedField3, settlement.BatchID.PadLeft(6, '0'));
            MessageFactory.Instance.SetMessageFieldValue(iso, ISOFields.NationalReservedField7, settlement.BatchTotals);

            return iso;
        }

        /// <summary>
        /// Copies a host response onto the internal response. Most fields are copied only when
        /// present, but the processing code is read unconditionally. A 0914 conversion reply with
        /// PC970000 returns early after its rate fields.
        /// </summary>
        public override void ConvertFromExternalResponse(ExternalResponseBase externalResponse, ExecuteTransactionRes internalResponse)
        {
            IsoMessage isoResponse = (IsoMessage)externalResponse;
            internalResponse.MessageTypeID = isoResponse.TypeStr;
            internalResponse.ProcessingCode = isoResponse.GetObjectValue(ISOFields.ProcessingCode).ToString().PadLeft(6, '0');
            if (isoResponse.GetObjectValue(ISOFields.AmountTrxn) != null)
                internalResponse.AmountTrxn = isoResponse.GetObjectValue(ISOFields.AmountTrxn).ToString();

            if (isoResponse.GetObjectValue(ISOFields.STAN) != null)
                internalResponse.SystemTraceNr = isoResponse.GetObjectValue(ISOFields.STAN).ToString();

            if (isoResponse.GetObjectValue(ISOFields.DateTimeLocalTrxn) != null)
                internalResponse.DateTimeLocalTrxn = isoResponse.GetObjectValue(ISOFields.DateTimeLocalTrxn).ToString();

            if (isoResponse.GetObjectValue(ISOFields.DateLocalTransaction) != null)
                internalResponse.DateEffective = isoResponse.GetObjectValue(ISOFields.DateLocalTransaction).ToString().PadLeft(4, '0');

            // Rebuilds a timestamp from the four-digit MMdd date and the six-digit HHmmss time,
            // with no year in the input. On success, DateTimeLocalTrxn is rewritten as
            // yyMMddHHmmss, the layout the request builders cut with Substring. Any exception here
            // is only logged.
            try
            {
                DateTime date;
                if (internalResponse.DateEffective != null && internalResponse.DateTimeLocalTrxn != null && DateTime.TryParseExact(internalResponse.DateEffective + internalResponse.DateTimeLocalTrxn, "MMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                    internalResponse.DateTime = date;

                // If parsing fails but DateTime already held a value, that earlier value is still
                // used to rewrite DateTimeLocalTrxn.
                if (internalResponse.DateTime != null)
                    internalResponse.DateTimeLocalTrxn = internalResponse.DateTime.Value.ToString("yyMMddHHmmss");
            }
            catch (Exception ex)
            {
                LogException(ex);
            }

            if (isoResponse.GetObjectValue(ISOFields.NetworkInternationalID) != null)
                internalResponse.FunctionCode = isoResponse.GetObjectValue(ISOFields.NetworkInternationalID).ToString();

            if (isoResponse.GetObjectValue(ISOFields.RetrievalRefNr) != null)
                internalResponse.RetrievalRefNr = isoResponse.GetObjectValue(ISOFields.RetrievalRefNr).ToString();

            if (isoResponse.GetObjectValue(ISOFields.ApprovalCode) != null)
                internalResponse.ApprovalCode = isoResponse.GetObjectValue(ISOFields.ApprovalCode).ToString();

            // The action-code text is looked up in the cached TransactionResponseList by numeric
            // value, so "05" matches code 5. No match sets an empty message. A non-numeric code
            // leaves Message untouched, and lookup errors are only logged.
            if (isoResponse.GetObjectValue(ISOFields.ActionCode) != null)
            {
                internalResponse.ActionCode = isoResponse.GetObjectValue(ISOFields.ActionCode).ToString();
                try
                {
                    int code;
                    if (int.TryParse(internalResponse.ActionCode, out code))
                    {
                        TransactionResponseCode response = CacheManager.Instance.TransactionResponseList.FirstOrDefault(t => t.Code == code);
                        internalResponse.Message = response == null ? "" : response.Description;
                    }
                }
                catch (Exception ex)
                {
                    LogException(ex);
                }
            }
            if (isoResponse.GetObjectValue(ISOFields.CardAcceptorTerminalID) != null)
                internalResponse.CardAcceptorTerminalID = isoResponse.GetObjectValue(ISOFields.CardAcceptorTerminalID).ToString();

            // For the conversion reply, the exchange and margin rates are decoded as ASCII from
            // byte fields. AmountSettlement overwrites AmountTrxn with the converted amount, and
            // the chip and reserved fields further down are skipped.
            if (internalResponse.MessageTypeID == MessageTypeConstants.MT0914 && internalResponse.ProcessingCode == ProcessingCodeConstants.PC970000)
            {
                if (isoResponse.GetObjectValue(ISOFields.NationalReservedField6) != null)
                    internalResponse.ExchangeRate = Encoding.ASCII.GetString((byte[])isoResponse.GetObjectValue(ISOFields.NationalReservedField6));
                if (isoResponse.GetObjectValue(ISOFields.NationalReservedField21) != null)
                    internalResponse.MarginRatePercentage = Encoding.ASCII.GetString((byte[])isoResponse.GetObjectValue(ISOFields.NationalReservedField21));
                if (isoResponse.GetObjectValue(ISOFields.ReservedISO) != null)
                    internalResponse.ForeignCurrencyCode = isoResponse.GetObjectValue(ISOFields.ReservedISO).ToString();
                if (isoResponse.GetObjectValue(ISOFields.AmountSettlement) != null)
                    internalResponse.AmountTrxn = isoResponse.GetObjectValue(ISOFields.AmountSettlement).ToString();

                return;
            }

            // For other responses, the chip data, NationalReservedField7 and
            // NationalReservedField5 are returned as hex strings of their bytes. The casts require
            // these fields to arrive as byte arrays.
            if (isoResponse.GetObjectValue(ISOFields.NationalReservedField6) != null)
                internalResponse.ICCardSystemRelatedData = HexConverter.ByteArrayToString((byte[])isoResponse.GetObjectValue(ISOFields.NationalReservedField6));

            if (isoResponse.GetObjectValue(ISOFields.NationalReservedField7) != null)
                internalResponse.field63 = HexConverter.ByteArrayToString((byte[])isoResponse.GetObjectValue(ISOFields.NationalReservedField7));

            if (isoResponse.GetObjectValue(ISOFields.NationalReservedField5) != null)
                internalResponse.B62 = HexConverter.ByteArrayToString((byte[])isoResponse.GetObjectValue(ISOFields.NationalReservedField5));
        }

        /// <summary>
        /// Accepts every request; no terminal-to-merchant check is made for this host.
        /// </summary>
        public override bool CheckTerminalWithMerchant(ExecuteTransactionReq request)
        {

            return true;

        }

        /// <summary>
        /// SMS sending is turned off for this host: the returned template sets only IsSendSMS to
        /// false.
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
