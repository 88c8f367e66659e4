using System;
using System.Linq;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.TransactionMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.TransactionManagement
{
    /// <summary>
    /// Transaction/SaveApprovalBatch: a manual settlement's request: the listed transactions' balance movements (of the
    /// user's merchant or the merchants it aggregates, neither settled nor suspect nor waiting in another batch) become a
    /// batch waiting for a checker to approve their settlement (IsSettle) or their hold as suspect. Answers the batch's id
    /// and number.
    /// </summary>
    public class SaveApprovalBatch : SaveApprovalBatch<SaveApprovalBatchReq, SaveApprovalBatchRes>
    {
    }

    public class SaveApprovalBatch<T, R> : TransformOperationBase<T, R>
        where T : SaveApprovalBatchReq, new()
        where R : SaveApprovalBatchRes, new()
    {
        /// <summary>SearchAMSTransactionReq.TypeId of the movements neither settled, suspect nor waiting in a batch.</summary>
        private const int NonSettled = 2;

        /// <summary>
        /// Filled by ValidateRequest and reused by Execute for the batch's details and count.
        /// </summary>
        private long[] transactionIds;

        protected override void ValidateRequest(T requestParameter)
        {
            // Unparsable ids become 0, which refuses the whole request. Duplicates collapse, so
            // Count is the number of distinct transactions.
            transactionIds = (requestParameter.TxnList ?? string.Empty)
                .Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(id => long.TryParse(id.Trim(), out var txnId) ? txnId : 0).Distinct().ToArray();
            if (transactionIds.Length == 0 || transactionIds.Contains(0))
            {
                throw new SOLRANEXBusinessException(BusinessExceptionConstants.InvalidRequest);
            }

            // This lists the open movements of the user's merchant or the merchants it aggregates.
            // int.MaxValue fetches them in one page. A user without a bank searches with BankId 0.
            var open = AMSTransactionsDBHelper.SearchAMSTransactions(new SearchAMSTransactionReq
            {
                BankId = profile.BankId.GetValueOrDefault(),
                MerchantRefID = profile.MerchantRefId,
                AggregatorId = profile.MerchantRefId,
                TypeId = NonSettled,
                DisplayLength = int.MaxValue
            }).Select(a => a.TxnId);
            // One listed transaction that is not open refuses the whole batch.
            if (transactionIds.Except(open).Any())
            {
                throw new SOLRANEXBusinessException(MwServerConstants.TransactionAlreadySetteled);
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            var batch = new ApprovalBatch
            {
                Status = (int)ApprovalBatchStatus.Waiting,
                CreateDate = DateTime.Now,
                MakerId = profile.UserId,
                Count = transactionIds.Length,
                BatchNo = DateTime.Now.ToString("yyMMddHHmmssfff"),
                IsSettle = requestParameter.IsSettle,
                ParentId = (int?)requestParameter.ParentId
            };
            // The batch is saved first because its id links every detail row.
            batch.ID = ApprovalBatchDBHelper.SaveApprovalBatch(batch);
            foreach (var txnId in transactionIds)
            {
                ApprovalBatchDetailDBHelper.SaveApprovalBatchDetail(new ApprovalBatchDetail
                {
                    BatchId = batch.ID,
                    TxnId = txnId,
                    StatusId = (int)ApprovalBatchStatus.Waiting
                });
            }

            responseParameter.TicketId = batch.ID;
            responseParameter.BatchNo = batch.BatchNo;
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
