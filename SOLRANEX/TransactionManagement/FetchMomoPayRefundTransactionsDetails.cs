/*
 * Looks up the stages of MoMo refunds for one page, filtered by paging, transaction, master
 * transaction and day, and maps each row for display. The merchant and terminal ids from the
 * request are first turned into the internal merchant ref id and terminal node id that the search
 * uses. The overall match count arrives on each row and becomes TotalCount. Each row's stage and
 * status numbers are turned into enum names.
 */
using System.Linq;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message.TransactionMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.TransactionManagement
{
    /// <summary>
    /// Transaction/FetchMomoPayRefundTransactionsDetails: a page of the stages of MoMo refunds (MomoPayRefundTxnDetails)
    /// of a merchant and terminal (by their ids), a refund or master transaction and a day, newest first.
    /// </summary>
    public class FetchMomoPayRefundTransactionsDetails : FetchMomoPayRefundTransactionsDetails<FetchMomoPayRefundTransactionDetailsReq, FetchMomoPayRefundTransactionDetailsRes>
    {
    }

    public class FetchMomoPayRefundTransactionsDetails<T, R> : TransformOperationBase<T, R>
        where T : FetchMomoPayRefundTransactionDetailsReq, new()
        where R : FetchMomoPayRefundTransactionDetailsRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            var search = new GetAllMomoPayRefundTxnsDetailsModel
            {
                DisplayStart = requestParameter.DisplayStart,
                DisplayLength = requestParameter.DisplayLength,
                TransactionId = requestParameter.TransactionId,
                MasterTransactionId = requestParameter.MasterTransactionId,
                DateTime = requestParameter.DateTime
            };
            // A null or non-positive MerchantId leaves MerchantRefId unset. A merchant id with no
            // merchant sets -1 instead, so the search still carries a merchant value rather than
            // having no merchant filter.
            if (requestParameter.MerchantId > 0)
            {
                search.MerchantRefId = MerchantDBHelper.GetMerchantByMerchantId(requestParameter.MerchantId.Value, true)?.MerchantRefId ?? -1;
            }
            // Terminals follow the same rule: when no terminal is found, the node id is -1.
            if (requestParameter.TerminalId > 0)
            {
                search.TerminalNodeId = TerminalDBHelper.GetTerminalByTerminalId(requestParameter.TerminalId.Value)?.NodeId ?? -1;
            }
            var details = MomoPayRefundTxnDetailsDbHelper.GetAllMomoPayRefundTxnsDetails(search);
            // Each row carries the total match count, so the first row is enough; an empty page
            // gives 0.
            responseParameter.TotalCount = details.Select(d => d.TotalCount).FirstOrDefault();
            // Stage and Status are shown by their enum names. A number with no enum member prints
            // as its digits, and a missing status stays null.
            responseParameter.MomoPayRefundTxnDetails = details.Select(d => new MomoPayRefundTransactionDetailsViewModel
            {
                Id = d.Id,
                Stage = ((MomoPayRefundTransactionStages)d.Stage).ToString(),
                Status = d.Status.HasValue ? ((MomoPayRefundTransactionStatus)d.Status.Value).ToString() : null,
                Reason = d.Reason,
                MerchantId = d.MerchantId,
                TerminalId = d.TerminalId,
                TransactionId = d.TransactionId,
                MasterTransactionId = d.MasterTransactionId,
                DateTime = d.DateTime,
                TransactionAmount = d.TransactionAmount,
                TransactionDeliveryAmount = d.TransactionDeliveryAmount,
                TransactionLogisticFees = d.TransactionLogisticFees,
                TransactionCommissionAmount = d.TransactionCommissionAmount
            }).ToList();
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
