/*
 * Turns internal transaction requests into ASCII ISO 8583 messages for one host and maps the
 * host's replies back into internal responses. SendBatch is the entry point for sending: it either
 * converts and sends one request, or splits a packed B60 list into several requests and sends them
 * in order, each built by ConvertToExternalRequest. ConvertToExternalRequest picks its fields from
 * the message type and the first two digits of the POS entry mode, and it also writes derived
 * values (PAN, Track2Data, chip data) back onto the request it is given.
 * ConvertFromExternalResponse reads a reply back into an ExecuteTransactionRes, and
 * ConvertSettlementModelToISO builds settlement messages from a separate model.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.CubeMessages;
using Common.Message.IntegrationMessages;
using Common.Message.IntegrationMessages.CYDAREL;
using Framework.Manager;
using Newtonsoft.Json;
using SOLRANEX.Adapters;
using SOLRANEX.DUKPKey;
using SOLRANEX.ISOEngine;
using SOLRANEX.TLVParser;

namespace SOLRANEX.Adapters
{
    /// <summary>
    /// Adapter for this host; overrides it has no use for either throw NotSupportedException or
    /// return fixed values.
    /// </summary>
    public class FDMessagesAdapter: ISOMessagesAdapter
    {
        /// <summary>
        /// Conversion to a DC request is not offered by this adapter and always throws.
        /// </summary>
        public override ExternalRequestBase ConvertToDCRequest(ExecuteTransactionReq internalRequest, ExternalRequestBase request)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Sends one message, or a batch packed into B60, through Host and returns the reply that
        /// decides the outcome. In a batch, the first reply whose field 39 is present and not "00"
        /// is returned at once and the remaining records are not sent. Otherwise the last reply is
        /// returned. An empty B60 list after splitting leaves the initial empty IsoMessage as the
        /// result.
        /// </summary>
        public override IsoMessage SendBatch(ExecuteTransactionReq transaction, MessageFormat format)
        {
            IsoMessage response = new IsoMessage();
            var host = Host;
            if (!string.IsNullOrWhiteSpace(transaction.B60))
            {
                // B60 holds records separated by '|', and each record holds comma-separated
                // values; trailing separators are trimmed first so no empty record or value is
                // produced at the end.
                var decreeStr = transaction.B60.TrimEnd('|').Split('|');
                for (int i = 0; i < decreeStr.Length; i++)
                {
                    // A JSON round trip gives each record its own copy of the serialized request
                    // properties, so the per-record overrides below never touch the shared request
                    // or the other records.
                    var messagePiece = JsonConvert.DeserializeObject<ExecuteTransactionReq>(JsonConvert.SerializeObject(transaction));
                    // Each record needs at least 15 values; positions 0 and 12 are not read. For
                    // example, a record whose value at index 3 is "1500" yields AmountTrxn
                    // "000000001500".
                    var arrOfValues = decreeStr[i].TrimEnd(',').Split(',');
                    messagePiece.PAN = arrOfValues[1];
                    messagePiece.ProcessingCode = arrOfValues[2];
                    messagePiece.AmountTrxn = arrOfValues[3].PadLeft(12, '0');
                    messagePiece.SystemTraceNr = arrOfValues[4];
                    messagePiece.DateTimeLocalTrxn = arrOfValues[5];
                    messagePiece.DateExpiration = arrOfValues[6];
                    messagePiece.POSEntryMode = arrOfValues[7].PadLeft(3, '0');
                    messagePiece.MsgReasonCode = arrOfValues[8];
                    messagePiece.RetrievalRefNr = arrOfValues[9];
                    messagePiece.ApprovalCode = arrOfValues[10];
                    messagePiece.ActionCode = arrOfValues[11];
                    messagePiece.cvv2 = arrOfValues[13];
                    messagePiece.DateEffective = arrOfValues[14];

                    var messageIso = ConvertToExternalRequest(messagePiece, format);
                    // Each record is sent on the same host connection, one after another, before
                    // the next is built.
                    var r = (IsoMessage)host.SendMessage(messageIso);
                    if (r.GetField(39) != null && r.GetField(39).Value.ToString() != "00")
                    {
                        return r;
                    }
                    response = r;
                }
            }
            else
            {
                // The single-message path sends once and disconnects after the reply.
                var messageIso = ConvertToExternalRequest(transaction, format);
                var r = (IsoMessage)host.SendMessage(messageIso);
                host.Disconnect();
                return r;
            }

            return response;
        }

        public override ExternalRequestBase ConvertToExternalRequest(ExecuteTransactionReq transaction, MessageFormat format)
        {
            
            // The message type digits are read as hexadecimal, so "0200" becomes 0x200 (512) and
            // "200" gives the same value. The padding on the next line only affects the string
            // comparisons that follow.
            var response = MessageFactory.Instance.NewMessage(MessageFormat.Ascii, Convert.ToInt32(transaction.MessageTypeID, 16));
            transaction.MessageTypeID = transaction.MessageTypeID.PadLeft(4, '0');

            // Financial, reversal and advice types share the card-data handling below; 0500 and
            // 0800 take their own branches, and any other type gets no fields beyond the type
            // itself.
            if ((transaction.MessageTypeID == "0200" || transaction.MessageTypeID == "0400" || transaction.MessageTypeID == "0320" || transaction.MessageTypeID == "0220"))
            {

                if (string.IsNullOrEmpty(transaction.AmountTrxn))
                {
                    throw new SOLRANEXSystemException("Transaction Data Not Set");
                }

                var b24Field = "";
                // The first two digits of the padded POS entry mode choose how card data is sent.
                // For example, "51" pads to "051" and gives "05", while "21" pads to "021" and
                // gives "02"; any other prefix, such as "00", throws.
                var poseCodeFirstTwoChars = transaction.POSEntryMode.PadLeft(3, '0').Substring(0, 2);

                switch (poseCodeFirstTwoChars)
                {
                    // Manually keyed card: PAN and expiry date are sent directly, and private data
                    // is added for every type except 0320.
                    case "01":
                        MessageFactory.Instance.SetMessageFieldValue(response, ISOFields.PAN, transaction.PAN);
                        MessageFactory.Instance.SetMessageFieldValue(response, ISOFields.DateExpiration, transaction.DateExpiration);
                        if (transaction.MessageTypeID != "0320")
                        {
                            b24Field = "000816";
                            // The card-security block is always 6 characters after "000816". A
                            // 3-digit value gives "1", "0" and the value padded to 4 ("123"
                            // becomes " 123"). An empty value gives "0", "0" and four spaces. Any
                            // other length gives "2", "0" and four spaces, so the value itself is
                            // not sent.
                            if (transaction.cvv2.Length == 3)
                            {
                                b24Field += "1"; //cvv2
                                b24Field += "0";
                                b24Field += transaction.cvv2.PadLeft(4, ' ');
                            }
                            else
                            {
                                if (transaction.cvv2.Length == 0)
                                {
                                    b24Field += "0"; //cvv2
                                }
                                else
                                {
                                    b24Field += "2"; //cvv2
                                }
                                b24Field += "0";
                                b24Field += "    ";
                            }
                            // BatchID is padded to 6 digits inside this fixed text, and the same
                            // text closes the private data in all three card-read paths.
                            b24Field += "000837" + transaction.BatchID.PadLeft(6, '0') + "00043803000396C";
                            MessageFactory.Instance.SetMessageFieldValue(response, ISOFields.PrivateData, b24Field);
                        }

                        break;
                    case "02":
                    case "80":
                        // The PAN is the track 2 text before '=', so "4111111111111111=2512..."
                        // gives "4111111111111111". This also overwrites the caller's PAN.
                        transaction.PAN = transaction.Track2Data.Split('=')[0];
                        MessageFactory.Instance.SetMessageFieldValue(response, ISOFields.Track2Data, transaction.Track2Data);
                        b24Field += "000837" + transaction.BatchID.PadLeft(6, '0') + "00043803000396C";
                        MessageFactory.Instance.SetMessageFieldValue(response, ISOFields.PrivateData, b24Field);
                        break;
                    // Chip path: private data and optional expiry are set first, then the ICC data
                    // is parsed for its tags, track 2 and PIN.
                    case "05":
                        b24Field += "000837" + transaction.BatchID.PadLeft(6, '0') + "00043803000396C";
                        MessageFactory.Instance.SetMessageFieldValue(response, ISOFields.PrivateData, b24Field);
                        if (!string.IsNullOrWhiteSpace(transaction.DateExpiration))
                        {
                            MessageFactory.Instance.SetMessageFieldValue(response, ISOFields.DateExpiration, transaction.DateExpiration);
                        }
                        EMVInfoWrapper swipeEmvData = new EMVInfoPlainWrapper();
                        // The parsed card details are copied onto the request object, so callers
                        // see them after conversion even though no field carries them.
                        swipeEmvData.LoadData(transaction.ICCardSystemRelatedData);

                        transaction.CardHolderName = swipeEmvData.CardHolderName;
                        transaction.ApplicationID = swipeEmvData.ApplicationID;
                        transaction.ApplicationName = swipeEmvData.ApplicationName;
                        transaction.ApplicationLabel = swipeEmvData.ApplicationLabel;
                        transaction.SignatureRequired = swipeEmvData.SignatureRequired;
                        // The extracted tag list is mapped into one sub-field packet, which is
                        // then used for the additional-data field.
                        var emvPacket = EMVSubFeildsMapper.MapEMVTagsTOSubFields(swipeEmvData.ExtractedTLVList);

                        // The packet is sent only for processing codes "000000" and "200000", and
                        // never on a 0400 message.
                        if (transaction.ProcessingCode == "000000"
                        || transaction.ProcessingCode == "200000")
                        {
                            if (transaction.MessageTypeID != "0400")
                            {
                                MessageFactory.Instance.SetMessageFieldValue(response, ISOFields.AdditionalData, emvPacket);
                            }
                        }

                        // Track 2 from the chip data takes precedence over the request's own
                        // value; the field is added only when the resulting value is non-empty.
                        if (swipeEmvData.Track2Data != null)
                        {
                            transaction.Track2Data = swipeEmvData.Track2Data;
                        }

                        if (transaction.Track2Data != "" && transaction.Track2Data != null)
                        {
                            MessageFactory.Instance.SetMessageFieldValue(response, ISOFields.Track2Data, transaction.Track2Data);
                        }

                        // PIN field 52 takes the chip's online PIN block, re-encrypted when a
                        // PINKey is present and sent as read otherwise. Without a chip PIN block,
                        // it falls back to the request's PinBlock, and if neither is present no
                        // PIN is sent.
                        if (swipeEmvData.OnlinePinBlock != null && swipeEmvData.OnlinePinBlock != "")
                        {
                            if (transaction.PINKey != null && transaction.PINKey != "")
                            {
                                String pin_out = EncryptPIN(transaction, swipeEmvData).ToUpper();

                                MessageFactory.Instance.SetMessageFieldValue(response, 52, pin_out);
                            }
                            else
                            {
                                MessageFactory.Instance.SetMessageFieldValue(response, 52, swipeEmvData.OnlinePinBlock);
                            }
                        }
                        else if (!string.IsNullOrWhiteSpace(transaction.PinBlock))
                        {
                            MessageFactory.Instance.SetMessageFieldValue(response, 52, transaction.PinBlock);
                        }
                        var subFieldList = MessageFactory.Instance.ParseSubFieldList(emvPacket).ConvertAll(x => new EMVTagSubField(x));
                        break;
                    default:
                        throw new SOLRANEXSystemException("Unkown POS Entry Mode " + transaction.POSEntryMode);
                }
                // These fields are set for all three card-read paths once the switch has finished.
                MessageFactory.Instance.SetMessageFieldValue(response, ISOFields.ProcessingCode, transaction.ProcessingCode);
                MessageFactory.Instance.SetMessageFieldValue(response, ISOFields.AmountTransaction, transaction.AmountTrxn);
                MessageFactory.Instance.SetMessageFieldValue(response, ISOFields.SystemTraceAuditNumber, transaction.SystemTraceNr);
                // Swiped cards report the fixed POS entry code "011" instead of the request's
                // value; the keyed and chip paths send the request's value unpadded.
                if (poseCodeFirstTwoChars == "02" || poseCodeFirstTwoChars == "80")
                {
                    MessageFactory.Instance.SetMessageFieldValue(response, ISOFields.POSEntryCode, "011");
                }
                else
                {
                    MessageFactory.Instance.SetMessageFieldValue(response, ISOFields.POSEntryCode, transaction.POSEntryMode);
                }
                // FunctionCode is placed in the NetworkInternationalID field, here and in the 0500
                // and 0800 branches.
                MessageFactory.Instance.SetMessageFieldValue(response, ISOFields.NetworkInternationalID, transaction.FunctionCode);
                MessageFactory.Instance.SetMessageFieldValue(response, ISOFields.ReasonCode, transaction.MsgReasonCode);
                MessageFactory.Instance.SetMessageFieldValue(response, ISOFields.CardAcceptorTerminalID, transaction.CardAcceptorTerminalID);
                MessageFactory.Instance.SetMessageFieldValue(response, ISOFields.CardAcceptorID, MerchantAcquirerID);
                MessageFactory.Instance.SetMessageFieldValue(response, ISOFields.CurrencyCode, transaction.CurrencyCodeTrxn);
                // On 0200, local time, effective date and retrieval reference are added only when
                // the processing code starts with "02" or "22". On 0320 they are always added,
                // together with approval and action codes.
                if (transaction.MessageTypeID == "0200")
                {
                    if (transaction.ProcessingCode.Substring(0, 2) == "02" || transaction.ProcessingCode.Substring(0, 2) == "22")
                    {
                        MessageFactory.Instance.SetMessageFieldValue(response, ISOFields.TimeLocalTransaction, transaction.DateTimeLocalTrxn.PadLeft(6, '0'));
                        MessageFactory.Instance.SetMessageFieldValue(response, ISOFields.DateEffective, transaction.DateEffective.PadLeft(4, '0'));
                        MessageFactory.Instance.SetMessageFieldValue(response, ISOFields.RetrivalReferenceNumber, transaction.RetrievalRefNr.PadLeft(12, '0'));
                    }
                }
                else if (transaction.MessageTypeID == "0320")
                {
                    MessageFactory.Instance.SetMessageFieldValue(response, ISOFields.TimeLocalTransaction, transaction.DateTimeLocalTrxn.PadLeft(6, '0'));
                    MessageFactory.Instance.SetMessageFieldValue(response, ISOFields.DateEffective, transaction.DateEffective.PadLeft(4, '0'));
                    MessageFactory.Instance.SetMessageFieldValue(response, ISOFields.RetrivalReferenceNumber, transaction.RetrievalRefNr.PadLeft(12, '0'));
                    // A null approval code becomes empty, so it is sent as "000000" instead of
                    // failing on PadLeft.
                    if (transaction.ApprovalCode == null)
                    {
                        transaction.ApprovalCode = string.Empty;
                    }
                    MessageFactory.Instance.SetMessageFieldValue(response, ISOFields.ApprovalCode, transaction.ApprovalCode.PadLeft(6, '0'));
                    MessageFactory.Instance.SetMessageFieldValue(response, ISOFields.ActionCode, transaction.ActionCode.PadLeft(2, '0'));
                }
            }
            else if (transaction.MessageTypeID == "0500")
            {
                // 0500 settlement: each value is left-padded with '0' to its width, for example a
                // terminal ID "1234" is sent as "00001234".
                MessageFactory.Instance.SetMessageFieldValue(response, ISOFields.ProcessingCode, transaction.ProcessingCode.PadLeft(6, '0'));
                MessageFactory.Instance.SetMessageFieldValue(response, ISOFields.SystemTraceAuditNumber, transaction.SystemTraceNr.PadLeft(6, '0'));
                MessageFactory.Instance.SetMessageFieldValue(response, ISOFields.NetworkInternationalID, transaction.FunctionCode.PadLeft(3, '0'));
                MessageFactory.Instance.SetMessageFieldValue(response, ISOFields.CardAcceptorTerminalID, transaction.CardAcceptorTerminalID.PadLeft(8, '0'));
                MessageFactory.Instance.SetMessageFieldValue(response, ISOFields.CardAcceptorID, MerchantAcquirerID.PadLeft(15, '0'));
                MessageFactory.Instance.SetMessageFieldValue(response, ISOFields.Network, transaction.BatchID.PadLeft(6, '0'));
                // Totals are right-padded with '0' to 105 characters; a 100-character B63 gains
                // five zeros, and longer values are left as they are because PadRight never
                // truncates.
                MessageFactory.Instance.SetMessageFieldValue(response, ISOFields.Totals, transaction.B63.PadRight(105, '0'));
            }
            else if (transaction.MessageTypeID == "0800"){
                MessageFactory.Instance.SetMessageFieldValue(response, ISOFields.ProcessingCode, transaction.ProcessingCode.PadLeft(6, '0'));
                MessageFactory.Instance.SetMessageFieldValue(response, ISOFields.NetworkInternationalID, transaction.FunctionCode.PadLeft(3, '0'));
                MessageFactory.Instance.SetMessageFieldValue(response, ISOFields.CardAcceptorTerminalID, transaction.CardAcceptorTerminalID.PadLeft(8, '0'));
                MessageFactory.Instance.SetMessageFieldValue(response, ISOFields.CardAcceptorID, MerchantAcquirerID.PadLeft(15, '0'));
            }
            // This normalisation runs after the fields are set, so it changes only the request
            // object. For example, "4111111111111111FFF" becomes "4111111111111111", and any PAN
            // already placed in the message keeps its trailing F characters.
            if (transaction.PAN != null) {
                transaction.PAN = transaction.PAN.ToUpper().TrimEnd('F');
            }
            // The result carries both the text form of the message and its byte buffer.
            return new IsoMessageReq { ISO = response.ToString(), MessageBuffer = response.GetBytes() };
        }

        /// <summary>
        /// Passes the host key returned by GetEncryptionKeysFromHost and the request's PINKey to
        /// Dcrypt3DES, then uses the returned key with Encrypt3DES on the chip's online PIN block.
        /// Any failure is logged and rethrown, so conversion stops.
        /// </summary>
        private string EncryptPIN(ExecuteTransactionReq transaction, EMVInfoWrapper swipeEmvData)
        {
            try
            {
                string pinEncryptionKey = DUKPTDecrypter.Dcrypt3DES(GetEncryptionKeysFromHost(transaction), transaction.PINKey);
                LogManager.LogMessage("set online PIN");
                return DUKPTDecrypter.Encrypt3DES(swipeEmvData.OnlinePinBlock, pinEncryptionKey);
            }
            catch (Exception exception)
            {
                LogException(exception);
                throw exception;
            }
        }
        /// <summary>
        /// Builds a settlement message from a SettlementModel with the same layout as the 0500
        /// branch, with Acquirer in the NetworkInternationalID field. Unlike that branch, totals
        /// are never padded here: anything null or shorter than 105 characters is rejected.
        /// </summary>
        public override IsoMessage ConvertSettlementModelToISO(SettlementModel settlement, MessageFormat format)
        {
            if(settlement.BatchTotals == null || settlement.BatchTotals.Length < 105)
            {
                throw new SOLRANEXSystemException("Invalid Settlement Totals Length");
            }
            // As with requests, the message type digits are read as hexadecimal.
            var response = MessageFactory.Instance.NewMessage(MessageFormat.Ascii, Convert.ToInt32(settlement.MessageTypeID, 16));
            MessageFactory.Instance.SetMessageFieldValue(response, ISOFields.ProcessingCode, settlement.ProcessingCode.PadLeft(6, '0'));
            MessageFactory.Instance.SetMessageFieldValue(response, ISOFields.SystemTraceAuditNumber, settlement.STAN.PadLeft(6, '0'));
            MessageFactory.Instance.SetMessageFieldValue(response, ISOFields.NetworkInternationalID, settlement.Acquirer.PadLeft(3, '0'));
            MessageFactory.Instance.SetMessageFieldValue(response, ISOFields.CardAcceptorTerminalID, settlement.TerminalID.PadLeft(8, '0'));
            MessageFactory.Instance.SetMessageFieldValue(response, ISOFields.CardAcceptorID, settlement.MerchantID.PadLeft(15, '0'));
            MessageFactory.Instance.SetMessageFieldValue(response, ISOFields.Network, settlement.BatchID.PadLeft(6, '0'));
            MessageFactory.Instance.SetMessageFieldValue(response, ISOFields.Totals, settlement.BatchTotals);
            return response;
        }
        /// <summary>
        /// Copies reply fields into the internal response, keeping existing values wherever an
        /// optional field is absent.
        /// </summary>
        public override void ConvertFromExternalResponse(ExternalResponseBase externalResponse, ExecuteTransactionRes internalResponse)
        {
            var response = (IsoMessage) externalResponse;
            internalResponse.MessageTypeID = response.TypeStr;
            internalResponse.ProcessingCode = Convert.ToString(response.GetObjectValue(ISOFields.ProcessingCode));

            if (response.GetObjectValue(ISOFields.ApprovalCode) != null)
            {
                internalResponse.ApprovalCode = Convert.ToString(response.GetObjectValue(ISOFields.ApprovalCode));
            }

            if (response.GetObjectValue(ISOFields.ActionCode) != null)
            {
                internalResponse.ActionCode = Convert.ToString(response.GetObjectValue(ISOFields.ActionCode));
                // The action code is matched as an integer against the cached response list. A
                // non-numeric code makes Int32.Parse throw; the error is logged and Message keeps
                // its prior value. An unknown numeric code gives an empty Message.
                try
                {
                    var trxResponse =
                        (CacheManager.Instance.TransactionResponseList.FirstOrDefault(
                            t => t.Code == Int32.Parse(internalResponse.ActionCode)));
                    internalResponse.Message = trxResponse == null ? "" : trxResponse.Description;
                }
                catch (Exception exception)
                {
                    LogException(exception);
                }
            }
            else if (internalResponse.MessageTypeID == "0810")
            {
                internalResponse.ActionCode = "00";
            }
            if (response.GetObjectValue(ISOFields.SystemTraceAuditNumber) != null)
            {
                internalResponse.SystemTraceNr = Convert.ToString(response.GetObjectValue(ISOFields.SystemTraceAuditNumber));
            }
            if (response.GetObjectValue(ISOFields.RetrivalReferenceNumber) != null)
            {
                internalResponse.RetrievalRefNr = Convert.ToString(response.GetObjectValue(ISOFields.RetrivalReferenceNumber));
            }
            // These two are always assigned; a missing field gives an empty string, which later
            // makes the date parse fail.
            internalResponse.DateTimeLocalTrxn = Convert.ToString(response.GetObjectValue(ISOFields.TimeLocalTransaction));
            internalResponse.DateEffective = Convert.ToString(response.GetObjectValue(ISOFields.DateEffective));
            try
            {
                // Effective date (MMdd) and local time (HHmmss) form one value. For example,
                // "0315" + "142530" gives 15 March at 14:25:30 in the current year, because the
                // format has no year. A parse failure is logged, and DateTime keeps its prior
                // value.
                internalResponse.DateTime =
                    DateTime.ParseExact(
                        internalResponse.DateEffective + internalResponse.DateTimeLocalTrxn,
                        "MMddHHmmss", CultureInfo.InvariantCulture);
            }
            catch (Exception exception)
            {
                LogException(exception);
            }
            if (response.GetObjectValue(ISOFields.Network) != null)
            {
                internalResponse.B62 = Convert.ToString(response.GetObjectValue(ISOFields.Network));
            }

            // Chip data in the reply is split into tag sub-fields and written back as one string
            // for the internal response.
            if (response.GetObjectValue(ISOFields.IntegratedCircuitCardSystemRelatedData) != null)
            {
                var subFieldList =
                    MessageFactory.Instance.ParseSubFieldList(
                        Convert.ToString(response.GetObjectValue(ISOFields.IntegratedCircuitCardSystemRelatedData))).ConvertAll(x => new EMVTagSubField(x));
                internalResponse.ICCardSystemRelatedData = EMVSubFeildsMapper.EMVListToString(subFieldList);
            }
        }

        /// <summary>
        /// Batch upload is not offered by this adapter and always throws.
        /// </summary>
        public override BatchResponseModel SendBatchData(BatchUploadModel batchModel)
        {
            throw new NotSupportedException();
        }
        

        /// <summary>
        /// Accepts every terminal and merchant pairing without any check.
        /// </summary>
        public override bool CheckTerminalWithMerchant(ExecuteTransactionReq request)
        {
            return true;
        }

        /// <summary>
        /// Never asks for an SMS to be sent for this host.
        /// </summary>
        public override SMSModel GenerateSMSTemplate(ExecuteTransactionReq inRequest, ExecuteTransactionRes inResponse, ExternalRequestBase exRequest, ExternalResponseBase exResponse, long? bankId)
        {
            return new SMSModel() {IsSendSMS = false};
        }

        /// <summary>
        /// CYDAREL responses are not handled by this adapter and always throw.
        /// </summary>
        public override void ConvertFromExternalResponse(ExecuteCYDARELTransactionRes externalResponse, CYDARELRes internalResponse)
        {
            throw new NotSupportedException();
        }
    }
}
