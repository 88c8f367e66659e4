/*
 * Maps each MessageFormat to a concrete adapter and gives those adapters a shared key-request
 * routine plus default members that throw NotSupportedException until a subclass overrides them.
 * GetEncryptionKeysFromHost builds a request in the Ascii format. If the inherited Host is a
 * client, it sends that request; if the host is a server, it parses a fixed embedded reply
 * instead. Either way it returns field 60 of the result. The acquirer ID properties read the
 * inherited merchant and terminal objects, so the key request depends on that inherited state.
 */
using System;
using System.Text;
using Common.Constants;
using Common.Exceptions;
using Common.Message.CubeMessages;
using Common.Message.IntegrationMessages;
using Common.Message.IntegrationMessages.CYDAREL;
using Framework.Manager;
using SOLRANEX.HostsCommunicatorEngine;
using SOLRANEX.ISOEngine;

namespace SOLRANEX.Adapters
{
    public abstract class ISOMessagesAdapter : MessagesAdapter
    {
        /// <summary>
        /// Supplies the card acceptor ID in the key request and is read from the inherited
        /// TransactionMerchant on every access.
        /// </summary>
        public string MerchantAcquirerID
        {
            get { return TransactionMerchant.AcquirerId; }
        }
        /// <summary>
        /// Terminal counterpart of MerchantAcquirerID, read from the inherited TransactionTerminal
        /// on every access.
        /// </summary>
        public string TerminalAcquirerID
        {
            get { return TransactionTerminal.AcquirerTerminalId; }
        }
        /// <summary>
        /// Covers twelve formats and returns null for any other value, so callers must check the
        /// result before using it.
        /// </summary>
        public static ISOMessagesAdapter CreateAdapter(MessageFormat format)
        {
            switch (format)
            {
                case MessageFormat.Ascii:
                    return new FDMessagesAdapter();
                case MessageFormat.Ascii93:
                    return new ZALSAVIKMessagesAdapter();
                case MessageFormat.IsoCBAxis:
                    return new ZENLADEXMessagesAdapter();
                case MessageFormat.SelreliaBankNew:
                    return new SelreliaMessagesAdapter();
                case MessageFormat.Iso8583v2:
                    return new BMMessagesAdapter();
                case MessageFormat.MVISA:
                    return new MVISAMessagesAdapter();
                case MessageFormat.NPS:
                    return new NPSMessagesAdapter();
                case MessageFormat.MADA:
                    return new MadaMessagesAdapter();
                case MessageFormat.EBS:
                    return new EBSMessagesAdapter();
                case MessageFormat.EFinance:
                    return new EFinanceMessagesAdapter();
                case MessageFormat.DRAVOLIN:
                    return new DRAVOLINMessagesAdapter();
                case MessageFormat.SYRINEX:
                    return new SYRINEXMessagesAdapter();
                default:
                    return null;
            }
        }


        /// <summary>
        /// Returns field 60 of the reply as text, whether the reply comes from a live exchange or
        /// from the embedded response, depending on Host.MessageType.
        /// </summary>
        public string GetEncryptionKeysFromHost(ExecuteTransactionReq transaction)
        {
            var request = MessageFactory.Instance.NewMessage(MessageFormat.Ascii, 2048);
            // The processing code and the Totals value are constants. The network and terminal IDs
            // come from the transaction, and the card acceptor ID comes from the merchant.
            MessageFactory.Instance.SetMessageFieldValue(request, ISOFields.ProcessingCode, "990000");
            MessageFactory.Instance.SetMessageFieldValue(request, ISOFields.NetworkInternationalID, transaction.AcquiringInstID);
            MessageFactory.Instance.SetMessageFieldValue(request, ISOFields.CardAcceptorTerminalID, transaction.CardAcceptorTerminalID);
            MessageFactory.Instance.SetMessageFieldValue(request, ISOFields.CardAcceptorID, MerchantAcquirerID);
            MessageFactory.Instance.SetMessageFieldValue(request, ISOFields.Totals, "0004380300189100BITEL000V02086");
            var host = Host;
            IsoMessage isoMessage = null;
            // A client host receives both the string form and the raw bytes of the request. The
            // reply is cast to IsoMessage, so any other reply type makes the cast throw
            // InvalidCastException.
            if (host.MessageType == MessageType.Client)
            {
                IsoMessageReq isoRequest = new IsoMessageReq();
                isoRequest.ISO = request.ToString();
                isoRequest.MessageBuffer = request.GetBytes();
                isoMessage = (IsoMessage)host.SendMessage(isoRequest);
            }
            else if (host.MessageType == MessageType.Server)
            {
                // Nothing is sent for a server host; this constant reply is parsed instead, so
                // field 60 comes out the same on every call in this mode.
                string initResponse = @"POSV10081020180100008000129900001656140807091000181740326AC9B3F055443E291C62BBAB8FD489100300004380300189100BITEL000V02086";


                isoMessage = SOLRANEX.ISOEngine.MessageFactory.Instance.ParseMessage(Encoding.ASCII.GetBytes(initResponse), MessageFormat.Ascii, false);
            }
            return isoMessage.GetObjectValue(60).ToString();
        }

        /// <summary>
        /// These MessagesAdapter overrides all throw NotSupportedException, so a subclass that
        /// needs one of them must override it again.
        /// </summary>
        public override ExternalRequestBase ConvertToExternalRequest(ExecuteTransactionReq internalRequest, MessageFormat format)
        {
            throw new NotSupportedException();
        }

        public override ExternalCYDARELRequestBase ConvertToExternalRequest(CYDARELReq internalRequest, MessageFormat format)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The settlement and batch hooks are virtual and throw by default, so only adapters that
        /// override them support these operations.
        /// </summary>
        public virtual IsoMessage ConvertSettlementModelToISO(SettlementModel settlement, MessageFormat format) { throw new NotSupportedException(); }
        public virtual BatchResponseModel SendBatchData(BatchUploadModel batchModel) { throw new NotSupportedException(); }
        public virtual IsoMessage SendBatch(ExecuteTransactionReq transaction, MessageFormat format) { throw new NotSupportedException(); }

        public override void ConvertFromExternalResponse(ExternalResponseBase externalResponse, ExecuteTransactionRes internalResponse)
        {
            throw new NotSupportedException();
        }

        public override bool CheckTerminalWithMerchant(ExecuteTransactionReq request)
        {
            throw new NotSupportedException();
        }

        public override SMSModel GenerateSMSTemplate(ExecuteTransactionReq inRequest, ExecuteTransactionRes inResponse, ExternalRequestBase exRequest, ExternalResponseBase exResponse, long? bankId)
        {
            throw new NotSupportedException();
        }

        public override ExternalRequestBase ConvertToDCRequest(ExecuteTransactionReq internalRequest, ExternalRequestBase request)
        {
            throw new NotSupportedException();
        }
    }
}
