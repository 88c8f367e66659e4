using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.CubeMessages.PayLink;
using Common.Message.IntegrationMessages.Invoice;
using System;
using Framework.Core;
using Newtonsoft.Json;
using Common.Message.IntegrationMessages.MOMOPay;
using PayInterface.Messages.Cube;
using SOLRANEX.DBHelper;
using SOLRANEX.HostsCommunicatorEngine;

namespace SOLRANEX.CubeManagement
{
    /// <summary>
    /// Tells whether the transaction of a QR GenerateQRService issued for the merchant and terminal has been paid
    /// (approved: response code 0), with what the receipt shows. While it is not, the payment order it was issued for
    /// (its OrderId, the POID) is asked of the invoice host: a cancelled order, one paid otherwise and one that has had
    /// its maximum number of payments are told apart, and an order the host no longer offers gives the host's reason.
    /// A MoMo request to pay (by its reference) is its transaction; one that MoMo failed gives MoMo's reason.
    /// </summary>
    public class CheckTxnStatusService : PayLinkOperationBase<CheckTxnStatusReq, CheckTxnStatusResponse>
    {
        protected override void ExecuteInternal(CheckTxnStatusReq requestParameter, CheckTxnStatusResponse responseParameter)
        {
            Guid reference;
            // A missing or unparsable MoMo reference, or one with no stored request, means this is
            // not MoMo, and TxnId is used instead.
            MomoPayCallBackRequest requestToPay = Guid.TryParse(requestParameter.MoMoPayR2PRef, out reference) ? MomoPayCallBackRequestDBHelper.GetMomoPayCallBackRequest(reference) : null;
            // A MoMo request with no transaction gives id 0, which is answered as not found.
            long txnId = requestToPay != null ? requestToPay.TransactionId.GetValueOrDefault() : requestParameter.TxnId;
            Transaction transaction = txnId > 0 ? TransactionDBHelper.GetTransaction(txnId) : null;
            // The transaction must belong to the requesting merchant and terminal. Any other
            // transaction gets the same answer as a missing one.
            if (transaction == null || transaction.MerchantRefId != requestMerchant.MerchantRefId || transaction.TerminalId != requestTerminal.TerminalId)
            {
                throw new SOLRANEXBusinessException(MwServerConstants.TransactionNotFound);
            }

            responseParameter.CubeTxnId = transaction.ID;
            // Only response code Done counts as paid.
            responseParameter.IsPaid = transaction.ResponseCode == (int)ResponseCode.Done;
            responseParameter.TxnDate = transaction.Date.HasValue ? transaction.Date.Value.ToString("yyyyMMddHHmmss") : null;
            responseParameter.AmountTrxn = (int)transaction.Amount.GetValueOrDefault();
            responseParameter.SystemReference = (int)transaction.ID;
            responseParameter.NetworkReference = transaction.ExternalReceiptNo;
            responseParameter.MerchantReference = transaction.InvoiceReference1;
            responseParameter.Payer = transaction.Mobile;
            responseParameter.PayerName = transaction.CardHolderName;
            responseParameter.PaidThrough = "QR";
            if (requestToPay != null)
            {
                responseParameter.PaidThrough = "MoMo";
                responseParameter.IsMoMoPayPaid = responseParameter.IsPaid;
                responseParameter.ExternalTxnId = requestParameter.MoMoPayR2PRef;
                // A reason is given only for a failed callback with a stored body.
                // DeserializeObject throws if that body is not JSON.
                if (requestToPay.CallBackStatus == (int)MomoPayCallBackStatus.Failed && requestToPay.ResponseStr != null)
                {
                    responseParameter.Reason = JsonConvert.DeserializeObject<ErrorResponseRes>(requestToPay.ResponseStr)?.message;
                }
            }
            else if (!responseParameter.IsPaid && !string.IsNullOrWhiteSpace(transaction.OrderId))
            {
                CheckOrder(transaction.OrderId, responseParameter);
            }
            responseParameter.Success = true;
        }

        private void CheckOrder(string poid, CheckTxnStatusResponse responseParameter)
        {
            var order = InvoiceCloudCommunicator.Instance.SendRequest<OrderDetailsInqExternalRes>(new OrderDetailsInqExternalReq
            {
                POID = poid,
                MerchantId = (long)requestMerchant.MerchantId,
                IgnoreVisitLog = true
            }, InvoiceCloudCommunicatorServices.Lookup_OrderDetails, RequestLanguage);
            if (order == null)
            {
                throw new SOLRANEXSystemException(MwServerConstants.ServerConnectionError);
            }
            // A refusal by the host is not an error. Its message becomes the Reason, and the
            // answer still succeeds.
            if (!order.Success)
            {
                responseParameter.Reason = order.Message;
                return;
            }
            var status = (OrderPaymentStatus)(int)order.OrderStatus;
            // A refunded order counts as paid.
            bool paid = order.IsPaid || status == OrderPaymentStatus.Paid || status == OrderPaymentStatus.Refunded;
            responseParameter.IsCancelled = status == OrderPaymentStatus.Failed;
            // A paid order that allows more than one payment has reached its maximum; one that
            // allows at most one payment is already paid.
            responseParameter.IsReachedMaxNumOfPayment = paid && order.MaxNumberOfPayment > 1;
            responseParameter.IsAlreadyPaid = paid && order.MaxNumberOfPayment <= 1;
        }
    }
}
