/*
 * Turns a Cube transaction into a BEE payment request and the server's JSON answer back into the
 * Cube response. The two calls share transactionNo: the request takes the number of an order, and
 * the answer's BEE transaction number is saved against that same number, so both must run in that
 * order on one instance. The answer's status is copied through as the action code, with "0" turned
 * into the success code. Terminal checks and SMS are skipped for this host.
 */
using System.Linq;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message.BEEMessages;
using Common.Message.CubeMessages;
using Common.Message.IntegrationMessages;
using Framework.Manager;
using Newtonsoft.Json;
using SOLRANEX.DBHelper;
using SOLRANEX.HostsCommunicatorEngine;

namespace SOLRANEX.Adapters
{
    /// <summary>
    /// Adapter of the BEE (bill payment) server: a payment of a biller's service (VendorInstitution, the customer's
    /// reference in PersonalPaymentInformation) by card, numbered from the Cube's BEE transaction orders; the server's
    /// transaction number is kept with the order. Status "0" of the answer approves.
    /// </summary>
    public class BEEMessagesAdapter : HTTPMessagesAdapter
    {
        /// <summary>
        /// Set by ConvertToExternalRequest and read by ConvertFromExternalResponse, so it ties one
        /// answer to the order its request was numbered from.
        /// </summary>
        private long transactionNo;

        public override ExternalRequestBase ConvertToExternalRequest(ExecuteTransactionReq internalRequest, MessageFormat format)
        {
            // Takes the first order returned by GetBEETransactionOrdersIncTrxn; an empty result
            // makes First throw before any request is built.
            transactionNo = BEETransactionOrdersDBHelper.GetBEETransactionOrdersIncTrxn().First().TransactionNo;
            return new BEEPaymentReq
            {
                TransactionNo = transactionNo,
                ProcessingCode = internalRequest.ProcessingCode,
                Service = internalRequest.VendorInstitution,
                CustomerReference = internalRequest.PersonalPaymentInformation,
                Amount = internalRequest.AmountTrxn,
                Currency = internalRequest.CurrencyCodeTrxn,
                PAN = internalRequest.PAN,
                Track2Data = internalRequest.Track2Data,
                PinBlock = internalRequest.PinBlock,
                TerminalId = internalRequest.CardAcceptorTerminalID,
                MerchantId = internalRequest.CardAcceptorIDcode,
                SystemTraceNr = internalRequest.SystemTraceNr
            };
        }

        public override void ConvertFromExternalResponse(ExternalResponseBase externalResponse, ExecuteTransactionRes internalResponse)
        {
            // A null body is read as "{}", and a null result of deserializing is replaced by an
            // empty answer, so the lines below never meet a null answer; its fields are then null.
            var answer = JsonConvert.DeserializeObject<BEEPaymentRes>(((HttpHostResponse)externalResponse).ResponseStr ?? "{}") ?? new BEEPaymentRes();
            // Status "0" becomes MiGSConstants.SuccessActionCode; any other status is passed
            // through unchanged as both codes, e.g. "12" gives ActionCode "12", and a missing
            // status gives null.
            internalResponse.ActionCode = internalResponse.TxnResponseCode = answer.status == "0" ? MiGSConstants.SuccessActionCode : answer.status;
            internalResponse.Message = answer.statusText;
            internalResponse.ApprovalCode = answer.ApprovalCode;
            internalResponse.TransactionNo = internalResponse.RetrievalRefNr = answer.BEETransactionNo;
            // The order is linked to the server's number only when the answer carries one.
            if (!string.IsNullOrWhiteSpace(answer.BEETransactionNo))
            {
                BEETransactionOrdersDBHelper.BEETransactionOrdersUpdate(new BEETransactionOrder { TransactionNo = transactionNo, BEETransactionNo = answer.BEETransactionNo });
            }
        }

        /// <summary>
        /// Always passes, so no terminal-to-merchant check is made for this host.
        /// </summary>
        public override bool CheckTerminalWithMerchant(ExecuteTransactionReq request)
        {
            return true;
        }

        /// <summary>
        /// No SMS is sent for BEE payments.
        /// </summary>
        public override SMSModel GenerateSMSTemplate(ExecuteTransactionReq inRequest, ExecuteTransactionRes inResponse, ExternalRequestBase exRequest, ExternalResponseBase exResponse, long? bankId)
        {
            return new SMSModel { IsSendSMS = false };
        }
    }
}
