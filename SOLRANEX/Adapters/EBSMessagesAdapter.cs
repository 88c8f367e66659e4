/*
 * Converts between the internal transaction request and response objects and ISO 8583 messages
 * held as hex strings. Outbound, ConvertToExternalRequest picks a builder by message type and
 * processing code. The builders are layered, and each one adds fields on top of a simpler one.
 * RectifyRequest then rewrites the length prefixes of selected variable fields in the packed hex,
 * drops its first three characters, and adds a four-digit byte count in front. Inbound,
 * ConvertFromExternalResponse copies fields back, decoding hex text and splitting the tagged
 * subfields of fields 57, 62 and 63.
 */
using Common.Constants;
using Common.Message.CubeMessages;
using Common.Message.IntegrationMessages;
using SOLRANEX.ISOEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SOLRANEX.Utilities;
using static Common.Constants.EbsConstants;

namespace SOLRANEX.Adapters
{
    /// <summary>
    /// Adapter for the EBS message format, overriding the base adapter's conversion, terminal-check
    /// and SMS hooks.
    /// </summary>
    public class EBSMessagesAdapter : ISOMessagesAdapter
    {
        #region ConvertFromExternalResponse

        /// <summary>
        /// Subfield tags that ConvertFromExternalResponse matches after ParseField57 and
        /// ParseField63 split fields 57 and 63; tags not listed here are read and then ignored.
        /// </summary>
        private enum Ids
        {
            Id21 = 21,
            Id22 = 22,
            Id29 = 29,
            Id30 = 30,
            Id31 = 31,
            Id32 = 32,
            Id34 = 34,
            Id37 = 37,
            Id93 = 93
        }

        /// <summary>
        /// Copies each present field of the ISO response into the internal response, skipping
        /// absent fields (null values). Fields sent as hex-encoded text (37, 38, 39, 41, 42, 49,
        /// 57) are decoded with HexConverter.HexToByteString before they are stored.
        /// </summary>
        public override void ConvertFromExternalResponse(ExternalResponseBase externalResponse, ExecuteTransactionRes internalResponse)
        {
            // The cast throws InvalidCastException if the caller passes any other
            // ExternalResponseBase subtype.
            IsoMessage response = (IsoMessage)externalResponse;

            internalResponse.MessageTypeID = response.TypeStr;

            object objectValue = response.GetObjectValue(ISOFields.Id2);
            // Lowercasing and trimming trailing 'f' undo FormatCardData's odd-length padding, so
            // "12345F" comes back as "12345".
            if (objectValue != null)
                internalResponse.PAN = objectValue.ToString().ToLower().TrimEnd('f');

            objectValue = response.GetObjectValue(ISOFields.Id3);
            // Restores leading zeros that a numeric parse may have dropped, e.g. 3000 becomes
            // "003000".
            if (objectValue != null)
                internalResponse.ProcessingCode = objectValue.ToString().PadLeft(6, '0');

            objectValue = response.GetObjectValue(ISOFields.Id4);
            if (objectValue != null)
                internalResponse.AmountTrxn = objectValue.ToString();

            objectValue = response.GetObjectValue(ISOFields.Id11);
            // Keeps only the first six characters; a value shorter than six throws
            // ArgumentOutOfRangeException.
            if (objectValue != null)
                internalResponse.SystemTraceNr = objectValue.ToString().Substring(0, 6);
            objectValue = response.GetObjectValue(ISOFields.Id12);
            if (objectValue != null)
                internalResponse.DateTimeLocalTrxn = objectValue.ToString();

            objectValue = response.GetObjectValue(ISOFields.Id13);
            if (objectValue != null)
                internalResponse.DateEffective = Convert.ToString(objectValue);

            objectValue = response.GetObjectValue(ISOFields.Id14);
            if (objectValue != null)
                internalResponse.ExpirationDate = objectValue.ToString();

            objectValue = response.GetObjectValue(ISOFields.Id22);
            if (objectValue != null)
                internalResponse.POSEntryMode = Convert.ToString(objectValue);

            objectValue = response.GetObjectValue(ISOFields.Id25);
            if (objectValue != null)
                internalResponse.POSCondCode = objectValue.ToString();

            objectValue = response.GetObjectValue(ISOFields.Id37);
            if (objectValue != null)
            {
                // The same decoded value feeds both RetrievalRefNr and TransactionNo; NUL
                // characters are removed, so any zero-byte padding in the hex disappears.
                string parsed37 = HexConverter.HexToByteString(objectValue.ToString()).Replace("\0", string.Empty);
                internalResponse.RetrievalRefNr = parsed37;
                internalResponse.TransactionNo = parsed37;
            }

            objectValue = response.GetObjectValue(ISOFields.Id38);
            if (objectValue != null)
            {
                string parsed38 = HexConverter.HexToByteString(objectValue.ToString());
                internalResponse.ApprovalCode = parsed38;
            }

            objectValue = response.GetObjectValue(ISOFields.Id39);
            if (objectValue != null)
            {
                string parsed39 = HexConverter.HexToByteString(objectValue.ToString());
                internalResponse.ActionCode = parsed39;
            }

            objectValue = response.GetObjectValue(ISOFields.Id41);
            if (objectValue != null)
            {
                string parsed41 = HexConverter.HexToByteString(objectValue.ToString());
                internalResponse.CardAcceptorTerminalID = parsed41;
            }

            objectValue = response.GetObjectValue(ISOFields.Id42);
            if (objectValue != null)
            {
                string parsed42 = HexConverter.HexToByteString(objectValue.ToString());
                internalResponse.CardAcceptorIDcode = parsed42;
            }

            objectValue = response.GetObjectValue(ISOFields.Id49);
            if (objectValue != null)
            {
                string parsed49 = HexConverter.HexToByteString(objectValue.ToString());
                internalResponse.CurrencyCode = parsed49;
            }

            objectValue = response.GetObjectValue(ISOFields.Id57);
            if (objectValue != null)
            {
                // Field 57 is hex-decoded first, because ParseField57 works on the decimal length
                // and tag text inside it.
                string parsed57 = HexConverter.HexToByteString(objectValue.ToString());

                var f57 = ParseField57(parsed57);
                foreach (KeyValuePair<int, string> pair in f57)
                {
                    // A tag that repeats overwrites the earlier value, because each match simply
                    // assigns the property.
                    if (pair.Key == (int)Ids.Id21)
                    {
                        internalResponse.Field57Sub21 = pair.Value;
                    }
                    else if (pair.Key == (int)Ids.Id30)
                    {
                        internalResponse.Field57Sub30 = pair.Value;
                    }
                    else if (pair.Key == (int)Ids.Id31)
                    {
                        internalResponse.Field57Sub31 = pair.Value;
                    }
                    else if (pair.Key == (int)Ids.Id32)
                    {
                        internalResponse.Field57Sub32 = pair.Value;
                    }
                    else if (pair.Key == (int)Ids.Id34)
                    {
                        internalResponse.Field57Sub34 = pair.Value;
                    }
                    else if (pair.Key == (int)Ids.Id37)
                    {
                        internalResponse.Field57Sub37 = pair.Value;
                    }
                    else if (pair.Key == (int)Ids.Id93)
                    {
                        internalResponse.PaResStatus = pair.Value;
                    }
                }
            }

            objectValue = response.GetObjectValue(ISOFields.Id62);
            if (objectValue != null)
            {
                // Layout is a four-digit decimal length N, then N characters of PIN key, then the
                // MAC key to the end. For example "0032" followed by 48 characters gives a
                // 32-character PIN key and a 16-character MAC key.
                string hexFull = objectValue.ToString();
                var first = Convert.ToInt32(hexFull.Substring(0, 4));
                internalResponse.WorkingPinKey = hexFull.Substring(4, first);
                internalResponse.WorkingMacKey = hexFull.Substring(4 + first);
            }

            objectValue = response.GetObjectValue(ISOFields.Id63);
            if (objectValue != null)
            {
                // Field 63 is passed still hex-encoded, because ParseField63 decides per segment
                // what to decode.
                string field63 = objectValue.ToString();
                var parsed63 = ParseField63(field63);
                foreach (var pair in parsed63)
                {
                    // A null key marks the case where ParseField63 returned the whole field as one
                    // decoded string rather than tagged segments.
                    if (pair.Key == null)
                    {
                        internalResponse.AvailableBalance = pair.Value;
                    }
                    else if (pair.Key == (int)Ids.Id22)
                    {
                        internalResponse.Field63Sub22 = pair.Value;
                    }
                    else if (pair.Key == (int)Ids.Id29)
                    {
                        internalResponse.Field63Sub29 = pair.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Lazily splits decoded field 57 into (tag, value) pairs. Each entry is a three-digit
        /// length covering tag plus value, a two-digit tag, then the value. For example "00521ABC"
        /// gives len 5, tag 21, value "ABC", and pos moves 5+3=8. This mirrors what
        /// FormatAdditionalData57 writes when the tag has two digits.
        /// </summary>
        private IEnumerable<KeyValuePair<int, string>> ParseField57(string field57)
        {
            var pos = 0;
            while (pos < field57.Length)
            {
                // Lengths are decimal text, not binary; a non-digit here makes Convert.ToInt32
                // throw FormatException during enumeration.
                var len = Convert.ToInt32(field57.Substring(pos, 3));
                var id = Convert.ToInt32(field57.Substring(pos + 3, 2));
                var value = field57.Substring(pos + 5, len - 2);
                yield return new KeyValuePair<int, string>(id, value);
                // Advances past the three length digits plus the len characters they count; an
                // inconsistent length can make the next Substring throw.
                pos += len + 3;
            }
        }

        /// <summary>
        /// Splits hex-encoded field 63 either into one whole decoded string keyed null or into
        /// tagged segments keyed by number. This mirrors FormatPrivateUse63.
        /// </summary>
        private IEnumerable<KeyValuePair<int?, string>> ParseField63(string field63)
        {
            // The first two hex digits are read as a byte; above 64 the whole field is treated as
            // plain text and decoded in one piece.
            if (Convert.ToInt32(field63.Substring(0, 2), 16) > 64)
            {
                var message = HexConverter.HexToByteString(field63);
                yield return new KeyValuePair<int?, string>(null, message);
            }
            else
            {
                var pos = 0;
                while (pos < field63.Length)

                {
                    // The four decimal digits count bytes, so doubling gives hex characters.
                    // "0004" gives len 8, covering a 4-character tag and a 4-character value.
                    var len = Convert.ToInt32(field63.Substring(pos, 4)) * 2;
                    // The tag is two hex-encoded bytes, decoded to text and then parsed as a
                    // decimal number.
                    var id = Convert.ToInt32(HexConverter.HexToByteString(field63.Substring(pos + 4, 4)));
                    // Splitting on "1c" before decoding keeps that separator byte out of the
                    // decoded pieces. Lowercasing lets "1C" match as well. A "1c" that falls
                    // across byte boundaries would also split.
                    var value = field63.Substring(pos + 8, len - 4).ToLower().Split(new string[] { "1c" }, StringSplitOptions.None).ToList();
                    value = value.ConvertAll(new Converter<string, string>(HexConverter.HexToByteString));
                    // The decoded pieces are rejoined with the literal text "1c", so separators
                    // stay visible in the stored value.
                    yield return new KeyValuePair<int?, string>(id, string.Join("1c", value.ToArray()));
                    // Moves past the four length digits and the len hex characters of tag plus
                    // value.
                    pos += (4 + len);
                }
            }
        }

        #endregion ConvertFromExternalResponse

        #region ConvertToExternalRequest

        /// <summary>
        /// Builds an outbound request by dispatching on MTI and processing code, then finishes the
        /// packed hex in three ordered steps: clean up, rectify lengths, add length prefix. A
        /// combination that matches no branch packs the empty IsoMessage created first.
        /// </summary>
        public override ExternalRequestBase ConvertToExternalRequest(ExecuteTransactionReq internalRequest, MessageFormat format)
        {
            IsoMessage message = new IsoMessage();
            // MTIs are compared numerically, so "0800" and "800" match the same branch.
            if (int.Parse(internalRequest.MessageTypeID) == int.Parse(MessageTypeConstants.MT0800))
            {
                // Only echo and working-key codes build a network message; any other 0800 code
                // falls through with the empty message.
                if (internalRequest.ProcessingCode == ProcessingCodeConstants.Echo || internalRequest.ProcessingCode == ProcessingCodeConstants.WorkingKey)
                {
                    message = this.NetworkMessage(internalRequest, format);
                }
            }
            else if (int.Parse(internalRequest.MessageTypeID) == MessageTypeConstants.MT200)
            {
                if (internalRequest.ProcessingCode == ProcessingCodeConstants.Purchase || internalRequest.ProcessingCode == ProcessingCodeConstants.Refund)
                {
                    message = this.PurchaseOrRefund(internalRequest, format);
                }
                else if (internalRequest.ProcessingCode == ProcessingCodeConstants.PurchaseWithCashBack)
                {
                    message = this.PurchaseWithCashBack(internalRequest, format);
                }
                else if (internalRequest.ProcessingCode == ProcessingCodeConstants.MoneyDeposit)
                {
                    message = this.MoneyDeposit(internalRequest, format);
                }
                else if (internalRequest.ProcessingCode == ProcessingCodeConstants.AccountTransfer)
                {
                    message = this.AccountTransfer(internalRequest, format);
                }
                else if (internalRequest.ProcessingCode == ProcessingCodeConstants.CardTransfer)
                {
                    message = this.CardTransfer(internalRequest, format);
                }
                else if (internalRequest.ProcessingCode == ProcessingCodeConstants.CardLessTransfer)
                {
                    message = this.CardLessTransfer(internalRequest, format);
                }
                else if (internalRequest.ProcessingCode == ProcessingCodeConstants.CashOut || internalRequest.ProcessingCode == ProcessingCodeConstants.CardLessReceive)
                {
                    message = this.MoneyRecieve(internalRequest, format);
                }
                else if (internalRequest.ProcessingCode == ProcessingCodeConstants.BillInquiry)
                {
                    message = this.BillInquiry(internalRequest, format);
                }
                else if (internalRequest.ProcessingCode == ProcessingCodeConstants.BillPayment)
                {
                    message = this.BillPayment(internalRequest, format);
                }
                else if (internalRequest.ProcessingCode == ProcessingCodeConstants.MiniStatement)
                {
                    message = this.MiniStatement(internalRequest, format);
                }
                else if (internalRequest.ProcessingCode == ProcessingCodeConstants.Void)
                {
                    message = this.Void(internalRequest, format);
                }
                else if (internalRequest.ProcessingCode == ProcessingCodeConstants.PinChange)
                {
                    message = this.PinChange(internalRequest, format);
                }
            }
            else if (int.Parse(internalRequest.MessageTypeID) == MessageTypeConstants.MT100)
            {
                // Balance inquiry is chosen by MTI alone; the processing code is not checked.
                message = this.BalanceInquiry(internalRequest, format);
            }
            else if (int.Parse(internalRequest.MessageTypeID) == int.Parse(MessageTypeConstants.MT0400))
            {
                message = this.Reversal(internalRequest, format);
            }
            else if (int.Parse(internalRequest.MessageTypeID) == int.Parse(MessageTypeConstants.MT0320))
            {
                message = this.BatchUpload(internalRequest, format);
            }
            else if (int.Parse(internalRequest.MessageTypeID) == int.Parse(MessageTypeConstants.MT0500))
            {
                // Only the two batch codes build a message; any other 0500 code leaves the empty
                // message.
                if (internalRequest.ProcessingCode == ProcessingCodeConstants.Batch)
                {
                    message = this.Batch(internalRequest, format);
                }
                else if (internalRequest.ProcessingCode == ProcessingCodeConstants.BatchAfterUpload)
                {
                    message = this.BatchAfterUpload(internalRequest, format);
                }
            }

            // CleanUpFields runs before RectifyRequest, which scans the packed ToString output, so
            // the positions it computes come from the final field set.
            message.CleanUpFields();
            var hex = RectifyRequest(message, internalRequest);
            // Prepends a length header to the hex that RectifyRequest returns; the same hex string
            // also becomes the byte buffer.
            var data = calucalateLength(hex);

            return new IsoMessageReq()
            {
                ISO = data,
                MessageBuffer = HexConverter.StringToByteArray(data)
            };
        }
        //packing fields were not copied correctly by ISO files. as a work-around, we're manually modifying ISO messages
        private readonly List<ISOFields> _malformedFields = new List<ISOFields>
        {
            ISOFields.Id2, ISOFields.Id35, ISOFields.Id57, ISOFields.Id60, ISOFields.Id62, ISOFields.Id63
        };
        #region Requests

        /// <summary>
        /// Root of every builder chain: creates the EBS message and sets fields 3, 11 and 41. The
        /// MTI text is parsed as base 16, so "0200" becomes 0x200 (512).
        /// </summary>
        private IsoMessage CommonRequestFields(ExecuteTransactionReq transaction, MessageFormat format)
        {
            IsoMessage message = SOLRANEX.ISOEngine.MessageFactory.Instance.NewMessage(MessageFormat.EBS, Convert.ToInt32(transaction.MessageTypeID, 16));
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Id3, transaction.ProcessingCode);
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Id11, transaction.SystemTraceNr);
            // Terminal id is sent as hex-encoded ASCII; response handling decodes field 41 the
            // same way.
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Id41, ConvertToHex(transaction.CardAcceptorTerminalID));
            return message;
        }

        /// <summary>
        /// Adds local time (HHmmss) and date (MMdd) in fields 12 and 13. DateTime.Now is read
        /// twice, so a call just at midnight can pair a new date with an old time.
        /// </summary>
        private IsoMessage RequestBase(ExecuteTransactionReq transaction, MessageFormat format)
        {
            IsoMessage message = this.CommonRequestFields(transaction, format);
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Id12, DateTime.Now.ToString("HHmmss"));
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Id13, DateTime.Now.ToString("MMdd"));
            return message;
        }

        /// <summary>
        /// Adds POS entry mode and condition code. Every financial, void and upload message builds
        /// on this step.
        /// </summary>
        private IsoMessage RequestMessageBase(ExecuteTransactionReq transaction, MessageFormat format)
        {
            IsoMessage message = this.RequestBase(transaction, format);
            // Entry mode is zero-padded to four digits, e.g. "51" becomes "0051".
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Id22, this.FormatPOSEntryMode(transaction.POSEntryMode));
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Id25, transaction.POSCondCode);
            return message;
        }

        /// <summary>
        /// Base for settlement messages: common fields plus a hex-encoded field 60 holding the
        /// batch number and a MAC in field 64. It skips the date, time and POS fields.
        /// </summary>
        private IsoMessage BatchBase(ExecuteTransactionReq transaction, MessageFormat format)
        {
            IsoMessage message = this.CommonRequestFields(transaction, format);

            string privateUse60 = this.FormatPrivateUse60(transaction.BatchNumber);
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Id60, privateUse60);

            // FormatMac keeps the first 8 characters, so MACField must be at least 8 long or
            // Substring throws.
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Id64, this.FormatMac(transaction.MACField));

            return message;
        }

        /// <summary>
        /// Adds currency as hex-encoded ASCII; the response side decodes field 49 the same way.
        /// </summary>
        private IsoMessage FinancialRequestBase(ExecuteTransactionReq transaction, MessageFormat format)
        {
            IsoMessage message = this.RequestMessageBase(transaction, format);
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Id49, ConvertToHex(transaction.CurrencyCodeTrxn));
            return message;
        }

        /// <summary>
        /// Adds merchant id, card number, optional track 2 and PIN block. Balance inquiry, mini
        /// statement, PIN change and bill inquiry use it directly.
        /// </summary>
        private IsoMessage FinancialRequest(ExecuteTransactionReq transaction, MessageFormat format)
        {
            IsoMessage message = this.FinancialRequestBase(transaction, format);
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Id42, this.FormatMerchantId(transaction.CardAcceptorIDcode));
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Id2, this.FormatCardData(transaction.PAN));
            // Track 2 is sent only when it has non-blank content; an absent field 35 is then
            // skipped by RectifyRequest.
            if (!string.IsNullOrWhiteSpace(transaction.Track2Data))
                SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Id35, this.FormatCardData(transaction.Track2Data));
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Id52, transaction.PinBlock);
            return message;
        }

        /// <summary>
        /// Adds the amount in field 4 on top of FinancialRequest; every request that moves money
        /// starts here.
        /// </summary>
        private IsoMessage PaymentBase(ExecuteTransactionReq transaction, MessageFormat format)
        {
            IsoMessage message = this.FinancialRequest(transaction, format);
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Id4, transaction.AmountTrxn);
            return message;
        }

        /// <summary>
        /// Echo and working-key messages carry only the common fields and date/time, with no card
        /// or POS data.
        /// </summary>
        private IsoMessage NetworkMessage(ExecuteTransactionReq transaction, MessageFormat format)
        {
            return this.RequestBase(transaction, format);
        }

        private IsoMessage PurchaseOrRefund(ExecuteTransactionReq transaction, MessageFormat format)
        {
            return this.PaymentBase(transaction, format);
        }

        /// <summary>
        /// Cash-back amount goes in field 60 as hex-encoded ASCII, with no sub-tag or length.
        /// </summary>
        private IsoMessage PurchaseWithCashBack(ExecuteTransactionReq transaction, MessageFormat format)
        {
            IsoMessage message = this.PaymentBase(transaction, format);
            string privateUse60 = this.FormatPrivateUse60(transaction.CashBackAmount);
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Id60, privateUse60);
            return message;
        }

        private IsoMessage MoneyDeposit(ExecuteTransactionReq transaction, MessageFormat format)
        {
            return this.PaymentBase(transaction, format);
        }

        private IsoMessage BalanceInquiry(ExecuteTransactionReq transaction, MessageFormat format)
        {
            return this.FinancialRequest(transaction, format);
        }

        /// <summary>
        /// Adds expiry date and the destination account as one tagged entry in field 57.
        /// </summary>
        private IsoMessage AccountTransfer(ExecuteTransactionReq transaction, MessageFormat format)
        {
            IsoMessage message = this.PaymentBase(transaction, format);
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Id14, transaction.DateExpiration);
            List<KeyValuePair<EbsSubFields, string>> fields = new List<KeyValuePair<EbsSubFields, string>>
            {
                new KeyValuePair<EbsSubFields, string>(EbsSubFields.F10, transaction.DestinationAccount)
            };

            // Field 57 gets its length prefix rewritten later in RectifyRequest, based on its hex
            // byte count.
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Id57, this.FormatAdditionalData57(fields));
            return message;
        }

        /// <summary>
        /// Sends the recipient card number as a single tagged entry in field 57.
        /// </summary>
        private IsoMessage CardTransfer(ExecuteTransactionReq transaction, MessageFormat format)
        {
            IsoMessage message = this.PaymentBase(transaction, format);

            List<KeyValuePair<EbsSubFields, string>> fields = new List<KeyValuePair<EbsSubFields, string>>
            {
                new KeyValuePair<EbsSubFields, string>(EbsSubFields.F62, transaction.RecipientPan)
            };

            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Id57, this.FormatAdditionalData57(fields));
            return message;
        }

        /// <summary>
        /// Card-less transfer adds a transaction subcode in field 57 and free text in field 63,
        /// through the same helpers MoneyRecieve uses.
        /// </summary>
        private IsoMessage CardLessTransfer(ExecuteTransactionReq transaction, MessageFormat format)
        {
            IsoMessage message = this.PaymentBase(transaction, format);
            string f57 = this.GetCardLessAdditionalData(transaction);
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Id57, f57);
            string f63 = this.GetCardLessPrivate63(transaction);
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Id63, f63);
            return message;
        }

        /// <summary>
        /// Builds on FinancialRequestBase, not FinancialRequest, so merchant id and card data are
        /// chosen by the branch below.
        /// </summary>
        private IsoMessage MoneyRecieve(ExecuteTransactionReq transaction, MessageFormat format)
        {
            IsoMessage message = this.FinancialRequestBase(transaction, format);
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Id4, transaction.AmountTrxn);

            // With a PAN, the request carries card number, expiry and PIN. Without one, it carries
            // merchant id, auth code and the card-less fields 57 and 63.
            if (!string.IsNullOrEmpty(transaction.PAN))
            {
                SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Id2, this.FormatCardData(transaction.PAN));
                SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Id14, transaction.DateExpiration);
                SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Id52, transaction.PinBlock);
            }
            else
            {
                SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Id42, this.FormatMerchantId(transaction.CardAcceptorIDcode));
                SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Id38, ConvertToHex(transaction.AuthCode));

                string f57 = this.GetCardLessAdditionalData(transaction);
                SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Id57, f57);
                string f63 = this.GetCardLessPrivate63(transaction);
                SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Id63, f63);
            }
            return message;
        }

        /// <summary>
        /// Bill inquiry and bill payment differ only in field 4; both put the same three biller
        /// entries in field 57.
        /// </summary>
        private IsoMessage BillInquiry(ExecuteTransactionReq transaction, MessageFormat format)
        {
            IsoMessage message = this.FinancialRequest(transaction, format);
            string data = this.GetBillerAdditionalData(transaction);
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Id57, data);
            return message;
        }

        private IsoMessage BillPayment(ExecuteTransactionReq transaction, MessageFormat format)
        {
            IsoMessage message = this.PaymentBase(transaction, format);
            string data = this.GetBillerAdditionalData(transaction);
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Id57, data);
            return message;
        }

        private IsoMessage MiniStatement(ExecuteTransactionReq transaction, MessageFormat format)
        {
            return this.FinancialRequest(transaction, format);
        }

        /// <summary>
        /// Void uses RequestMessageBase plus its own field set, including the original retrieval
        /// reference, and skips field 2 and the PIN block.
        /// </summary>
        private IsoMessage Void(ExecuteTransactionReq transaction, MessageFormat format)
        {
            IsoMessage message = this.RequestMessageBase(transaction, format);
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Id4, transaction.AmountTrxn);
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Id14, transaction.DateExpiration);
            if (!string.IsNullOrWhiteSpace(transaction.Track2Data))
                SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Id35, this.FormatCardData(transaction.Track2Data));
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Id42, this.FormatMerchantId(transaction.CardAcceptorIDcode));

            // The retrieval reference is hex-encoded and then left-padded with "30" pairs to 24
            // hex characters (12 bytes). For example "123456" gives 12 hex characters, so padLen
            // is 12 and six "30" pairs are prepended.
            string hex39 = ConvertToHex(transaction.RetrievalRefNr);
            if (hex39.Length < 24)
            {
                var padLen = 24 - hex39.Length;
                // padLen is even, because hex text always has an even length, so padLen / 2 pairs
                // fill it exactly; values already 24 or longer are left as they are.
                for (int i = 0; i < padLen / 2; i++)
                {
                    hex39 = "30" + hex39;
                }
            }
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Id37, hex39);
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Id49, ConvertToHex(transaction.CurrencyCodeTrxn));

            // Invoice number goes in field 62 only when present; RectifyRequest then replaces its
            // prefix with the byte count.
            if (!string.IsNullOrEmpty(transaction.InvoiceNo))
                SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Id62, ConvertToHex(transaction.InvoiceNo));

            return message;
        }

        /// <summary>
        /// Reversal carries only the common fields, card number, expiry and optional track 2, with
        /// no amount or date/time fields.
        /// </summary>
        private IsoMessage Reversal(ExecuteTransactionReq transaction, MessageFormat format)
        {
            IsoMessage message = this.CommonRequestFields(transaction, format);
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Id2, this.FormatCardData(transaction.PAN));
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Id14, transaction.DateExpiration);
            if (!string.IsNullOrWhiteSpace(transaction.Track2Data))
                SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Id35, this.FormatCardData(transaction.Track2Data));
            return message;
        }

        /// <summary>
        /// The new PIN block travels as a tagged entry in field 57, while the current one stays in
        /// field 52.
        /// </summary>
        private IsoMessage PinChange(ExecuteTransactionReq transaction, MessageFormat format)
        {
            IsoMessage message = this.FinancialRequest(transaction, format);

            List<KeyValuePair<EbsSubFields, string>> fields = new List<KeyValuePair<EbsSubFields, string>>
            {
                new KeyValuePair<EbsSubFields, string>(EbsSubFields.F70, transaction.NewPinBlock)
            };
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Id57, this.FormatAdditionalData57(fields));

            return message;
        }

        /// <summary>
        /// Field 63 holds eight settlement counts and amounts keyed null. FormatPrivateUse63
        /// hex-encodes and concatenates them with no tags or lengths, so the receiver relies on
        /// their fixed order.
        /// </summary>
        private IsoMessage Batch(ExecuteTransactionReq transaction, MessageFormat format)
        {
            IsoMessage message = this.BatchBase(transaction, format);

            List<KeyValuePair<EbsSubFields?, string>> fields = new List<KeyValuePair<EbsSubFields?, string>>
            {
                new KeyValuePair<EbsSubFields?, string>(null, transaction.CreditCardDebitNo),
                new KeyValuePair<EbsSubFields?, string>(null, transaction.CreditCardDebitAmount),
                new KeyValuePair<EbsSubFields?, string>(null, transaction.CreditCardCreditNo),
                new KeyValuePair<EbsSubFields?, string>(null, transaction.CreditCardCreditAmount),
                new KeyValuePair<EbsSubFields?, string>(null, transaction.DebitCardDebitNo),
                new KeyValuePair<EbsSubFields?, string>(null, transaction.DebitCardDebitAmount),
                new KeyValuePair<EbsSubFields?, string>(null, transaction.DebitCardCreditNo),
                new KeyValuePair<EbsSubFields?, string>(null, transaction.DebitCardCreditAmount)
            };

            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Id63, this.FormatPrivateUse63(fields));

            return message;
        }

        /// <summary>
        /// After an upload, the settlement message carries only the BatchBase fields, without the
        /// totals in 63.
        /// </summary>
        private IsoMessage BatchAfterUpload(ExecuteTransactionReq transaction, MessageFormat format)
        {
            return this.BatchBase(transaction, format);
        }

        /// <summary>
        /// Upload of one stored transaction: original card, amount, expiry, auth code, reference
        /// and MAC. Field 60 concatenates original MTI, original STAN and the reserved value.
        /// </summary>
        private IsoMessage BatchUpload(ExecuteTransactionReq transaction, MessageFormat format)
        {
            IsoMessage message = this.RequestMessageBase(transaction, format);
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Id2, this.FormatCardData(transaction.PAN));
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Id4, transaction.AmountTrxn);
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Id14, transaction.DateExpiration);
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Id38, ConvertToHex(transaction.AuthCode));
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Id37, ConvertToHex(transaction.RetrievalRefNr));

            // Values are concatenated with no separators, so each one must already have the width
            // the receiver expects.
            string privateUse60 = this.FormatPrivateUse60(
                transaction.OriginalMti,
                transaction.OriginalStan,
                transaction.Reserved);

            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Id60, privateUse60);
            SOLRANEX.ISOEngine.MessageFactory.Instance.SetMessageFieldValue(message, ISOFields.Id64, this.FormatMac(transaction.MACField));

            return message;
        }

        /// <summary>
        /// Builds field 57 with three tagged entries in the order destination account, vendor
        /// institution, personal payment information.
        /// </summary>
        private string GetBillerAdditionalData(ExecuteTransactionReq transaction)
        {
            List<KeyValuePair<EbsSubFields, string>> fields = new List<KeyValuePair<EbsSubFields, string>>
            {
                new KeyValuePair<EbsSubFields, string>(EbsSubFields.F10, transaction.DestinationAccount),
                new KeyValuePair<EbsSubFields, string>(EbsSubFields.F11, transaction.VendorInstitution),
                new KeyValuePair<EbsSubFields, string>(EbsSubFields.F12, transaction.PersonalPaymentInformation)
            };
            return this.FormatAdditionalData57(fields);
        }

        private string GetCardLessAdditionalData(ExecuteTransactionReq transaction)
        {
            List<KeyValuePair<EbsSubFields, string>> fields = new List<KeyValuePair<EbsSubFields, string>>
            {
                new KeyValuePair<EbsSubFields, string>(EbsSubFields.F90, transaction.TransactionSubCode)
            };
            return this.FormatAdditionalData57(fields);
        }

        /// <summary>
        /// Field 63 for card-less requests: one F29 entry, the only key FormatPrivateUse63 encodes
        /// with a tag and length.
        /// </summary>
        private string GetCardLessPrivate63(ExecuteTransactionReq transaction)
        {
            List<KeyValuePair<EbsSubFields?, string>> fields = new List<KeyValuePair<EbsSubFields?, string>>
            {
                new KeyValuePair<EbsSubFields?, string>(EbsSubFields.F29, transaction.AdditionalTextualData)
            };
            return this.FormatPrivateUse63(fields);
        }

        #endregion Requests

        #region Private Methods

        /// <summary>
        /// Builds field 57 as a run of length + tag + value entries, then hex-encodes the whole
        /// run. For a tag printed "10" and value "12345", idLen is "007", giving "0071012345". A
        /// null value throws NullReferenceException on value.Length.
        /// </summary>
        private string FormatAdditionalData57(List<KeyValuePair<EbsSubFields, string>> subFields)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var item in subFields)
            {
                var id = ((int)item.Key).ToString();
                var value = item.Value;
                // The three-digit length counts tag plus value characters, not including the
                // length digits themselves; ParseField57 reads it back the same way.
                string idLen = (id.Length + value.Length).ToString().PadLeft(3, '0');
                sb.Append(idLen + id + value);
            }

            string temp = sb.ToString();

            return this.ConvertToHex(temp);
        }

        /// <summary>
        /// Concatenates its arguments with no separators and hex-encodes the result; null arguments
        /// add nothing.
        /// </summary>
        private string FormatPrivateUse60(params string[] subFields)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var item in subFields)
            {
                sb.Append(item);
            }
            string temp = sb.ToString();
            return this.ConvertToHex(temp);
        }

        /// <summary>
        /// F29 entries get a four-digit decimal length of tag plus value, placed in front of their
        /// hex and not hex-encoded itself. Entries with any other key, including null, are
        /// hex-encoded with no prefix.
        /// </summary>
        private string FormatPrivateUse63(List<KeyValuePair<EbsSubFields?, string>> subFields)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var item in subFields)
            {
                if (item.Key == EbsSubFields.F29)
                {
                    var id = ((int)item.Key).ToString();
                    var value = item.Value;
                    // The length counts characters, which matches bytes once hex-encoded, so
                    // ParseField63 can read it as a byte count and double it.
                    string idLen = (id.Length + value.Length).ToString().PadLeft(4, '0');

                    sb.Append(idLen + this.ConvertToHex(id + value));
                }
                else
                {
                    sb.Append(this.ConvertToHex(item.Value));
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Left-aligns the merchant id in 15 characters with trailing spaces, then hex-encodes it
        /// to 30 hex characters. Longer ids are not cut short.
        /// </summary>
        private string FormatMerchantId(string cardAcceptorIDcode)
        {
            string temp = string.Format("{0,-15}", cardAcceptorIDcode);
            return this.ConvertToHex(temp);
        }

        private string FormatPOSEntryMode(string posEntryMode)
        {
            return posEntryMode.PadLeft(4, '0');
        }

        /// <summary>
        /// Prepares card number or track 2 for packing: odd lengths get a trailing 'f' so they fill
        /// whole bytes, and the track-2 '=' separator becomes 'd'. For example "4111=25" becomes
        /// "4111d25f".
        /// </summary>
        private string FormatCardData(string data)
        {
            data = data.Length % 2 != 0 ? data + "f" : data;
            return data.Replace('=', 'd');
        }

        /// <summary>
        /// Keeps the first eight characters of the MAC and right-pads with '0' to sixteen.
        /// </summary>
        private string FormatMac(string mac)
        {
            return mac.Substring(0, 8).PadRight(16, '0');
        }

        private string ConvertToHex(string data)
        {
            return HexConverter.AsciiToHexString(data);
        }

        /// <summary>
        /// Prepends the byte count as four uppercase hex digits: 120 hex characters gives 60 bytes
        /// and the prefix "003C".
        /// </summary>
        private string calucalateLength(string message)
        {
            return ((message.Length / 2).ToString("X")).PadLeft(4, '0') + message;
        }

        /// <summary>
        /// Rewrites length prefixes inside the packed hex for the fields in _malformedFields. For
        /// each field present, it walks the fields before it to find its offset, then overwrites
        /// the prefix with a value of the same width. Because the width never changes, offsets from
        /// the original data string stay valid in the builder.
        /// </summary>
        private string RectifyRequest(IsoMessage message, ExecuteTransactionReq transaction)
        {
            var data = message.ToString();
            StringBuilder builder = new StringBuilder(data);
            foreach (var key in _malformedFields)
            {
                // The offset starts at 33, the point just after the MTI and bitmap in the packed
                // string as used here, and each field present is scanned from there.
                if (message.GetObjectValue((int)key) != null)
                {
                    //we should skip the first 3 digits of all since we're not using them anymore (as mti is not 4-digits anymore.)
                    var pos = 33;
                    // Relies on fieldsList enumerating in field-number order, matching the packed
                    // layout; the walk stops at the target field.
                    foreach (var field in message.fieldsList.Keys)
                    {
                        if (field == (int)key) break;

                        var iso = message.GetField(field);
                        if (iso.Value != null)
                        {
                            // Fixed-width types advance by their declared Length as given by the
                            // field definition.
                            if (iso.Type == IsoType.NUMERIC ||
                                iso.Type == IsoType.ALPHA ||
                                iso.Type == IsoType.ALPHANUMERIC)
                            {
                                pos += iso.Length;
                                continue;
                            }
                            if (iso.Type == IsoType.LLVAR)
                            {
                                // A two-digit LLVAR prefix is read from the original data, so
                                // prefixes rewritten earlier do not affect the walk. Odd lengths
                                // occupy one extra padding character, e.g. prefix 19 advances
                                // 19+2+1=22.
                                var len = Convert.ToInt32(data.Substring(pos, 2));
                                if (len % 2 == 0)
                                {
                                    pos += (len + 2);
                                }
                                else
                                {
                                    pos += (len + 2 + 1); // additional padding
                                }
                                continue;
                            }
                            // LLLVAR uses four prefix digits in this packing, with the same
                            // odd-length padding rule as LLVAR.
                            if (iso.Type == IsoType.LLLVAR)
                            {
                                var len = Convert.ToInt32(data.Substring(pos, 4));
                                if (len % 2 == 0)
                                {
                                    pos += (len + 4);
                                }
                                else
                                {
                                    pos += (len + 4 + 1); // additional padding
                                }
                                continue;
                            }
                        }
                    }

                    string newField;
                    // Odd-length PAN or track 2 had an 'f' added by FormatCardData; the prefix is
                    // reset to the original digit count, e.g. a 19-digit PAN keeps "19" rather
                    // than 20. Even lengths are not rewritten.
                    if (key == ISOFields.Id2 && transaction.PAN.Length % 2 != 0)
                    {
                        newField = transaction.PAN.Length.ToString().PadLeft(2, '0');
                        builder.Remove(pos, 2).Insert(pos, newField);
                    }
                    else if (key == ISOFields.Id35 && !string.IsNullOrWhiteSpace(transaction.Track2Data) && transaction.Track2Data.Length % 2 != 0)
                    {
                        newField = transaction.Track2Data.Length.ToString().PadLeft(2, '0');
                        builder.Remove(pos, 2).Insert(pos, newField);
                    }
                    else if (key == ISOFields.Id57 || key == ISOFields.Id60 || key == ISOFields.Id62 || key == ISOFields.Id63)
                    {
                        // For fields 57, 60, 62 and 63 the four-digit prefix becomes the byte
                        // count of the hex value: 30 hex characters gives "0015".
                        var field = message.GetField((int)key);
                        var len = field.Length / 2;
                        newField = len.ToString().PadLeft(4, '0');
                        builder.Remove(pos, 4).Insert(pos, newField);
                    }
                }
            }
            // Drops the first three characters of the rebuilt string; the offset of 33 above
            // already accounts for them.
            data = builder.ToString().Substring(3);
            return data;
        }

        #endregion Private Methods
        #endregion
        /// <summary>
        /// Accepts every request without inspecting it, so this adapter adds no
        /// terminal-to-merchant check.
        /// </summary>
        public override bool CheckTerminalWithMerchant(ExecuteTransactionReq request)
        {
            return true;
        }

        /// <summary>
        /// Returns null for every input, so callers get no SMS model from this adapter.
        /// </summary>
        public override SMSModel GenerateSMSTemplate(ExecuteTransactionReq inRequest, ExecuteTransactionRes inResponse, ExternalRequestBase exRequest, ExternalResponseBase exResponse, long? bankId)
        {
            return null;
        }
    }
}
