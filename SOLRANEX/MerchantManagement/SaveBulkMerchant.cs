/*
 * Runs the save step of a bulk merchant upload in three stages. ValidateRequest loads the master
 * row and checks its status. Execute marks the row Processing and starts SaveRows, either inline
 * inside a background task or as a Hangfire job. SaveRows saves each pending row through SaveRow
 * and then sets the master's final status. SaveRows reloads the master by id because it may run
 * later in another process, and it re-reads the stored status before every row.
 */
using System;
using System.Linq;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.MerchantMessages;
using Framework.Core;
using Framework.Definitions;
using Framework.Manager;
using Hangfire;
using Newtonsoft.Json;
using SOLRANEX.DBHelper;

namespace SOLRANEX.MerchantManagement
{
    /// <summary>
    /// Saves a valid (or stopped) bulk merchant file: a background job runs each valid row not saved yet through SaveMerchant
    /// while the file is being processed (StopSaveBulkMerchant ends it), then writes the file's final status.
    /// </summary>
    public class SaveBulkMerchant<T, R> : TransformOperationBase<T, R>
        where T : SaveBulkMerchantReq, new()
        where R : SaveBulkMerchantRes, new()
    {
        /// <summary>
        /// ValidateRequest sets this field and Execute uses it on the same instance; the static
        /// methods do not use it.
        /// </summary>
        private BulkMerchantMaster master;

        protected override void ValidateRequest(T requestParameter)
        {
            // Ids of 0 or less are not looked up.
            master = requestParameter.BulkMerchantMasterId > 0 ? BulkMerchantMasterDBHelper.GetBulkMerchantMaster(requestParameter.BulkMerchantMasterId) : null;
            if (master == null)
            {
                throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest);
            }
            // Only Valid and ExcecutionStop files may start, so a stopped file can resume, while a
            // file already Processing fails this check.
            if (master.Status != (int)BulkMerchantMasterStatusEnum.Valid && master.Status != (int)BulkMerchantMasterStatusEnum.ExcecutionStop)
            {
                throw new SOLRANEXBusinessException("This file is not enabled to save, Current status " + (BulkMerchantMasterStatusEnum)master.Status);
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            master.Status = (int)BulkMerchantMasterStatusEnum.Processing;
            master.UpdateDate = DateTime.Now;
            // Processing is stored before SaveRows starts, because SaveRows stops at once if the
            // stored status is anything else.
            BulkMerchantMasterDBHelper.SaveBulkMerchantMaster(master);
            // Only plain values are captured for the job: Hangfire serialises the lambda's
            // arguments, so the id and user id travel with the job, not the master object.
            long id = master.Id;
            var userId = requestParameter.CurrentUserId;
            // Inside a background task the rows are saved synchronously instead of queueing a
            // second job.
            if (IsBackgroundTask)
            {
                SaveRows(id, userId);
            }
            else
            {
                BackgroundJob.Enqueue(() => SaveRows(id, userId));
            }
            responseParameter.Success = SuccessEnum.Success;
        }
        /// <summary>Saves the merchant of each valid row not saved yet while the file is being processed.</summary>
        public static void SaveRows(long bulkMerchantMasterId, int? userId)
        {
            var master = BulkMerchantMasterDBHelper.GetBulkMerchantMaster(bulkMerchantMasterId);
            // All details of the file are loaded once. SaveRow updates their statuses on these
            // same objects, and the final count relies on that.
            var details = BulkMerchantDetailsDBHelper.GetBulkMerchantDetails(null, master.Id);
            try
            {
                // Pending rows are those in Saving status with no validation message. Rows already
                // Saved or in Error are skipped, which lets a stopped file resume.
                foreach (var detail in details.Where(d => d.RecordStatus == (int)BulkApprovalDetailsStatus.Saving && d.ValidationMessage == null))
                {
                    // The master is re-read before each row so that a status change made elsewhere
                    // halts the loop. The return skips the final status write and leaves the
                    // status set by that change.
                    if (BulkMerchantMasterDBHelper.GetBulkMerchantMaster(master.Id).Status != (int)BulkMerchantMasterStatusEnum.Processing)
                    {
                        return;
                    }
                    SaveRow(detail, master, userId);
                }
                // Saved rows are counted over all rows of the file, so any row not saved keeps the
                // file from Saved. For example, 10 rows with 7 saved give SavedWithError, none
                // saved gives Error, and all 10 give Saved.
                var saved = details.Count(d => d.RecordStatus == (int)BulkApprovalDetailsStatus.Saved);
                master.Status = (int)(saved == details.Count ? BulkMerchantMasterStatusEnum.Saved
                    : saved > 0 ? BulkMerchantMasterStatusEnum.SavedWithError : BulkMerchantMasterStatusEnum.Error);
            }
            catch (Exception ex)
            {
                // Any exception stops the remaining rows and marks the whole file Error; rows
                // already saved keep their Saved status in the database.
                LogManager.LogException(ex, 0);
                master.Status = (int)BulkMerchantMasterStatusEnum.Error;
            }
            master.UpdateDate = DateTime.Now;
            BulkMerchantMasterDBHelper.SaveBulkMerchantMaster(master);
        }

        private static void SaveRow(BulkMerchantDetails detail, BulkMerchantMaster master, int? userId)
        {
            // Each row holds a full SaveMerchantReq as JSON. The master id, on both the request
            // and its merchant, and the starting user are put on it before saving.
            var saveMerchantReq = JsonConvert.DeserializeObject<SaveMerchantReq>(detail.MerchantObj);
            saveMerchantReq.BulkMerchantMasterId = master.Id;
            saveMerchantReq.Merchant.BulkMerchantMasterId = master.Id;
            saveMerchantReq.CurrentUserId = userId;
            SaveMerchantRes saveMerchantRes = null;
            // A row without a merchant id first gets a free id from the master's bank. A null
            // BankId becomes 0, which GetNewMerchantId rejects.
            if (saveMerchantReq.Merchant.MerchantId <= 0)
            {
                var newId = new GetNewMerchantId { IsBackgroundTask = true, AllowAnonymous = true }.ExecuteOperation(new GetNewMerchantIdReq { BankId = master.BankId.GetValueOrDefault() });
                saveMerchantReq.Merchant.MerchantId = newId.MerchantId;
                // On failure, its errors become the row's result, and SaveMerchant is skipped
                // because saveMerchantRes is no longer null.
                if (newId.Success != SuccessEnum.Success)
                {
                    saveMerchantRes = new SaveMerchantRes { Errors = newId.Errors };
                }
            }
            saveMerchantRes = saveMerchantRes ?? new SaveMerchant { IsBackgroundTask = true, AllowAnonymous = true }.ExecuteOperation(saveMerchantReq);
            if (saveMerchantRes.Success == SuccessEnum.Success)
            {
                detail.RecordStatus = (int)BulkApprovalDetailsStatus.Saved;
                detail.InsertionMessage = "Saved successfully.";
                detail.MerchantRefId = saveMerchantRes.MerchantRefId;
            }
            else
            {
                detail.RecordStatus = (int)BulkApprovalDetailsStatus.Error;
                // Only the first error is kept as the row's message.
                detail.InsertionMessage = saveMerchantRes.Errors != null && saveMerchantRes.Errors.Count > 0 ? saveMerchantRes.Errors[0] : "The merchant could not be saved.";
            }
            detail.UpdateDate = DateTime.Now;
            BulkMerchantDetailsDBHelper.SaveBulkMerchantDetails(detail);
        }
    }
}
