/*
 * Saves the disputes of a bulk file that passed validation. ValidateRequest loads the file's
 * master record into a field and admits it only in the Validated or PartialValidation status.
 * Execute marks it Processing, then runs the static SaveDisputes either at once or as a Hangfire
 * job. SaveDisputes makes one DebitCreditTransaction per row still in the Saving status, stores
 * each row's outcome, and sets the master's final status from how many rows were saved.
 */
using System;
using System.Linq;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.TransactionMessages;
using Framework.Core;
using Framework.Definitions;
using Framework.Manager;
using Hangfire;
using SOLRANEX.DBHelper;
using SOLRANEX.Utilities;
using static SOLRANEX.Utilities.GlobalEnum;

namespace SOLRANEX.TransactionManagement
{
    public class SaveBulkDispute : SaveBulkDispute<SaveBulkDisputeReq, SaveBulkDisputeRes>
    {
    }

    /// <summary>
    /// Makes the disputes of a validated (wholly or partly) bulk dispute file: a background job credits or debits each
    /// valid row's merchant through DebitCreditTransaction, then writes the rows' and the file's final status.
    /// </summary>
    public class SaveBulkDispute<T, R> : TransformOperationBase<T, R>
        where T : SaveBulkDisputeReq, new()
        where R : SaveBulkDisputeRes, new()
    {
        /// <summary>
        /// Set by ValidateRequest and read by Execute, so validation has to run first on the same
        /// instance.
        /// </summary>
        private BulkDisputeMaster master;

        protected override void ValidateRequest(T requestParameter)
        {
            // A non-positive id skips the lookup and is treated the same as an unknown file.
            master = requestParameter.BulkDisputeMasterId > 0 ? BulkDisputeMasterDBHelper.GetBulkDisputeMaster(requestParameter.BulkDisputeMasterId) : null;
            if (master == null)
            {
                throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest);
            }
            // Only files that the validation step left as Validated or PartialValidation can be
            // saved; the message shows the current status as its enum name.
            if (master.Status != (int)BulkDisputeMasterStatus.Validated && master.Status != (int)BulkDisputeMasterStatus.PartialValidation)
            {
                throw new SOLRANEXBusinessException("This file is not enabled to save, Current status " + (BulkDisputeMasterStatus)master.Status);
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            // Saved before any row is processed, so a repeated save request for the same file
            // fails the status check above while this run is going.
            master.Status = (int)BulkDisputeMasterStatus.Processing;
            master.LastUpdateDate = DateTime.Now;
            BulkDisputeMasterDBHelper.SaveBulkDisputeMaster(master);
            long id = master.Id;
            var userId = requestParameter.CurrentUserId;
            if (IsBackgroundTask)
            {
                SaveDisputes(id, userId);
            }
            else
            {
                // Hangfire records the call with its argument values. That is why the id and user
                // id are copied into locals, and why SaveDisputes is static and reloads everything
                // from the database.
                BackgroundJob.Enqueue(() => SaveDisputes(id, userId));
            }
            // Success here means the work was started; each row's result is known only from its
            // saved status.
            responseParameter.Success = SuccessEnum.Success;
        }

        /// <summary>Makes the debit or credit transaction of each valid row not saved yet.</summary>
        public static void SaveDisputes(long bulkDisputeMasterId, int? userId)
        {
            var master = BulkDisputeMasterDBHelper.GetBulkDisputeMaster(bulkDisputeMasterId);
            var details = BulkDisputeDetailsDBHelper.GetBulkDisputeDetailsByBulkDisputeMasterId((int)master.Id);
            try
            {
                // Only rows the validation step marked Saving are sent; NotValid rows and rows
                // already marked Save or Error are skipped.
                foreach (var detail in details.Where(d => d.Status == (int)BulkDisputeStatus.Saving))
                {
                    var made = new DebitCreditTransaction { IsBackgroundTask = true, AllowAnonymous = true }.ExecuteOperation(new DebitCreditTransactionReq
                    {
                        BankId = master.BankId.GetValueOrDefault(),
                        MerchantRefId = detail.MerchantRefId.GetValueOrDefault(),
                        AmountTxn = detail.Amount,
                        TransactionAction = detail.IsCredit ? TransactionAction.Credit : TransactionAction.Debit,
                        Reason = detail.Reason,
                        CurrentUserId = userId
                    });
                    var saved = made.Success == SuccessEnum.Success;
                    detail.Status = (int)(saved ? BulkDisputeStatus.Save : BulkDisputeStatus.Error);
                    // A failed row keeps the first error the transaction returned, or a fixed text
                    // when it returned none.
                    detail.InsertionMessage = saved ? "Transaction " + made.TransactionId : made.Errors != null && made.Errors.Count > 0 ? made.Errors[0] : "The transaction could not be made.";
                    detail.LastUpdateDate = DateTime.Now;
                    BulkDisputeDetailsDBHelper.SaveBulkDisputeDetails(detail);
                }
                // The count is taken over all rows, invalid ones included. With 10 rows of which 8
                // were valid and all 8 saved, 8 ≠ 10 gives SentToApprovalwithError; 10 of 10 gives
                // SentToApproval, and 0 gives Error.
                var count = details.Count(d => d.Status == (int)BulkDisputeStatus.Save);
                master.Status = (int)(count == details.Count ? BulkDisputeMasterStatus.SentToApproval
                    : count > 0 ? BulkDisputeMasterStatus.SentToApprovalwithError : BulkDisputeMasterStatus.Error);
            }
            catch (Exception ex)
            {
                // Any exception ends the loop: rows already saved keep their new status, and the
                // master becomes Error.
                LogManager.LogException(ex, 0);
                master.Status = (int)BulkDisputeMasterStatus.Error;
            }
            // Runs after success and after a caught exception alike, so the master leaves
            // Processing either way.
            master.LastUpdateDate = DateTime.Now;
            BulkDisputeMasterDBHelper.SaveBulkDisputeMaster(master);
        }
    }
}
