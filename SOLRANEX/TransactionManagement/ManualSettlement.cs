/*
 * Parses the comma-separated batch ids and loads each batch. All of them must exist and be
 * waiting, and none may have been made by the current user. Each batch is then saved with the
 * decision, checker, time and reject reason. For each of its details, the matching balance
 * movement is marked settled or suspect, but only when the decision is approval.
 */
using System;
using System.Linq;
using Common.Constants;
using Common.Exceptions;
using Common.Message.TransactionMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.TransactionManagement
{
    /// <summary>
    /// Transaction/ManualSettlement: a checker's decision (not the maker's) on waiting approval batches (BatchIdsList):
    /// approved, the batch's balance movements are settled (or held as suspect); rejected, the batch keeps the reason and
    /// its movements may be put in another batch.
    /// </summary>
    public class ManualSettlement : ManualSettlement<ManualSettlementReq, ManualSettlementRes>
    {
    }

    public class ManualSettlement<T, R> : TransformOperationBase<T, R>
        where T : ManualSettlementReq, new()
        where R : ManualSettlementRes, new()
    {
        protected override void ValidateRequest(T requestParameter)
        {
            // Only Approved or Rejected is accepted as a decision; any other status, Waiting
            // included, is an invalid request.
            if (requestParameter.ApprovalStatus != (int)ApprovalBatchStatus.Approved && requestParameter.ApprovalStatus != (int)ApprovalBatchStatus.Rejected)
            {
                throw new SOLRANEXBusinessException(BusinessExceptionConstants.InvalidRequest);
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            // Blank entries are dropped, a token that is not an int becomes 0 and is looked up
            // like any other id, and repeats collapse. For example, "3, 3,,x" gives [3, 0].
            var batchIds = (requestParameter.BatchIdsList ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(id => int.TryParse(id.Trim(), out var batchId) ? batchId : 0).Distinct().ToList();
            var batches = batchIds.Select(ApprovalBatchDBHelper.GetApprovalBatch).ToList();
            // An empty list, or any missing or non-waiting batch, stops the whole request before
            // anything is saved.
            if (batches.Count == 0 || batches.Any(b => b == null || b.Status != (int)ApprovalBatchStatus.Waiting))
            {
                throw new SOLRANEXBusinessException(MwServerConstants.OnlyWaitingApprovalPipelineCanSelect);
            }
            // The maker and the checker must differ for every batch in the list.
            if (batches.Any(b => b.MakerId == profile.UserId))
            {
                throw new SOLRANEXNotAuthorizedException("Not Authorized Approval Module Access");
            }

            foreach (var batch in batches)
            {
                batch.Status = requestParameter.ApprovalStatus;
                batch.CheckerId = profile.UserId;
                batch.UpdateDate = DateTime.Now;
                batch.RejectReason = requestParameter.RejectReason;
                ApprovalBatchDBHelper.SaveApprovalBatch(batch);
                foreach (var detail in ApprovalBatchDetailDBHelper.UpdateApprovalBatchDetailStatusId(batch.ID))
                {
                    var movement = AMSTransactionsDBHelper.GetAMSTransactionByTxnId(detail.TxnId);
                    // For a rejected batch, the details are still walked but no movement changes.
                    // A detail with no movement is skipped.
                    if (movement == null || batch.Status != (int)ApprovalBatchStatus.Approved)
                    {
                        continue;
                    }
                    // Exactly one of IsSettled and IsSuspect ends up true, chosen by the batch's
                    // IsSettle.
                    movement.IsSettled = batch.IsSettle;
                    movement.IsSuspect = !batch.IsSettle;
                    AMSTransactionsDBHelper.SaveAMSTransaction(movement);
                }
            }
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
