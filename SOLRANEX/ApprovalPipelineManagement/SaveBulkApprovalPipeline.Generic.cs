/*
 * Processes a saved bulk approval file by running the single-approval save for each pending detail
 * row, then rolling the outcomes up into the master record and its bulk action row.
 * ValidateRequest loads the master and its rows into instance state. Execute caches the master in
 * CacheManager and starts a background task whose workers dequeue rows and pass each to
 * SaveApproval. Workers keep going only while the cached master exists with status
 * AbortingBulkMaster, so removing that entry stops them.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.ApprovalPipelineMessages;
using Framework.Core;
using Framework.Definitions;
using Framework.Definitions.Transform;
using Framework.Manager;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SOLRANEX.ApprovalPipelineManagement
{
    public class SaveBulkApprovalPipeline<T, R> : TransformOperationBase<T, R>
        where T : SaveBulkApprovalReq, new()
        where R : SaveBulkApprovalRes, new()
    {
        /// <summary>
        /// Starts at the number of rows already at SuccessBulkdDetails and grows by one for each
        /// success in SaveApproval. It is compared with ApprovalsCount to choose the final status.
        /// </summary>
        private int CountSaved = 0;
        private int? CurrentUserId;
        /// <summary>
        /// Filled by ValidateRequest and read by Execute, so Execute needs ValidateRequest to have
        /// run first on the same instance. This object is also the one placed in the cache.
        /// </summary>
        BulkApprovalMaster BulkApprovalMaster { get; set; }
        /// <summary>
        /// The background task replaces this with only the rows still at AbortingBulkdDetails.
        /// </summary>
        List<BulkApprovalDetails> BulkApprovalDetailsList { get; set; }

        protected override void ValidateRequest(T requestParameter)
        {
            if (requestParameter.BulkApprovalMasterId <= 0)
            {
                throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest);
            }
            BulkApprovalMaster = DBHelper.BulkApprovalMasterDBHelper.GetBulkApprovalMaster(requestParameter.BulkApprovalMasterId);

            if (BulkApprovalMaster == null)
            {
                throw new SOLRANEXSystemException("Bulk Approval Master File not Found");
            }

            if (BulkApprovalMaster != null)
            {
                BulkApprovalDetailsList = DBHelper.BulkApprovalDetailsDBHelper.GetBulkApprovalDetails(0, BulkApprovalMaster.Id);
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            // Set before any work starts, so a background run reports Success whatever happens to
            // its items. Per-item results are kept only in the database.
            responseParameter.Success = SuccessEnum.Success;
            var bulkActions = DBHelper.BulkActionsDBHelper.GetBulkActions(null, null, null, requestParameter.BulkApprovalMasterId);

            // Work-process runs act as the master's owner, using that user's bank. Other callers
            // must supply both ids, because the workers read them with .Value.
            if (requestParameter.IsFromWorkProcess)
            {
                var userProfile = DBHelper.UserProfileDBHelper.GetUserProfile(BulkApprovalMaster.UserId, false);
                requestParameter.CurrentUserId = BulkApprovalMaster.UserId;
                requestParameter.CurrentUserBankId = userProfile.BankId;
            }
           

            // Any cached entry with the same Id is replaced by this master, since workers check
            // the cached entry before each item.
            if (!CacheManager.Instance.BulkApprovalMasterList.Any(x => x.Id == BulkApprovalMaster.Id))
            {
                CacheManager.Instance.BulkApprovalMasterList.Add(BulkApprovalMaster);
            }
            else
            {
                var CacheBulkApprovalMaster = CacheManager.Instance.BulkApprovalMasterList.FirstOrDefault(x => x.Id == BulkApprovalMaster.Id);
                CacheManager.Instance.BulkApprovalMasterList.Remove(CacheBulkApprovalMaster);
                CacheManager.Instance.BulkApprovalMasterList.Add(BulkApprovalMaster);
            }
            
            string maxThreadCountConf = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.ThreadCountBulkApprovalSave);

            var maxThreads = 0;

            // A non-integer setting throws before any background work starts.
            if (!int.TryParse(maxThreadCountConf, out maxThreads))
            {
                throw new SOLRANEXBusinessException("ThreadCountBulkApprovalSave configuration is not valid.");
            }

            // Execute waits for this task only on work-process runs. Otherwise it returns at once,
            // and exceptions from the task never reach the caller.
            Task taskBulkApproval = Task.Run(() =>
            {
                if (BulkApprovalDetailsList != null)
                {
                    // Example: with ApprovalsCount 10, 3 rows at SuccessBulkdDetails and 7 at
                    // AbortingBulkdDetails, CountSaved starts at 3 and the queue holds 7. If 6 of
                    // those succeed, CountSaved ends at 9, short of 10, so the master ends as
                    // SuccessWithErrorsBulkMaster.
                    CountSaved = BulkApprovalDetailsList.Where(x => x.RecordStatus == (int)BulkDetailsStatusEnum.SuccessBulkdDetails).ToList().Count();
                    // Only rows at AbortingBulkdDetails are processed, in the reverse of the order
                    // the helper returned them.
                    BulkApprovalDetailsList = BulkApprovalDetailsList.Where(x => x.RecordStatus == (int)BulkDetailsStatusEnum.AbortingBulkdDetails).Reverse().ToList();
                    if (BulkApprovalDetailsList.Count > 0)
                    {
                        // The cached entry is this same master, so setting AbortingBulkMaster here
                        // is what lets the workers process items.
                        BulkApprovalMaster.Status = (int)BulkMasterStatusEnum.AbortingBulkMaster;
                        BulkApprovalMaster.UpdateDate = DateTime.Now;
                        DBHelper.BulkApprovalMasterDBHelper.SaveBulkApprovalMaster(BulkApprovalMaster);
                    }
                }
                // Caps the worker count at 1, so items are handled one at a time. A setting of 4
                // becomes 1, while 0 or less starts no worker and leaves every row untouched.
                maxThreads = maxThreads > 1 ? 1 : maxThreads;
                // If the queue starts empty, no worker enters its loop. The final status and the
                // bulk action are then never updated, and the cache entry stays.
                ConcurrentQueue<BulkApprovalDetails> bulkQueue = new ConcurrentQueue<BulkApprovalDetails>(BulkApprovalDetailsList);

                List<Task> bulkApprovalTasks = new List<Task>();

                for (int i = 0; i < maxThreads; i++)
                {
                    bulkApprovalTasks.Add(Task.Run(() =>
                    {
                        while (!bulkQueue.IsEmpty)
                        {
                            BulkApprovalDetails bulkItem;
                            if (bulkQueue.TryDequeue(out bulkItem))
                            {
                                try
                                {
                                    // The cache is read for each item, so removing the entry or
                                    // changing its status stops the worker at the next item. Rows
                                    // still queued keep their current status.
                                    var BulkApprovalMasterItem = CacheManager.Instance.BulkApprovalMasterList.FirstOrDefault(x => x.Id == BulkApprovalMaster.Id);
                                    if (BulkApprovalMasterItem != null)
                                    {
                                        if (BulkApprovalMasterItem.Status == (int)BulkMasterStatusEnum.AbortingBulkMaster)
                                        {
                                            // The row is saved at AbortingBulkdDetails first;
                                            // SaveApproval then overwrites this with a success or
                                            // error status.
                                            bulkItem.UpdateDate = DateTime.Now;
                                            bulkItem.RecordStatus = (int)BulkDetailsStatusEnum.AbortingBulkdDetails;
                                            DBHelper.BulkApprovalDetailsDBHelper.SaveBulkApprovalDetails(bulkItem);

                                            var saveApprovalPipeline = new SaveApprovalPipeline { IsBackgroundTask = true, AllowAnonymous = true };

                                            SaveApprovalPipelineReq req = new SaveApprovalPipelineReq
                                            {
                                                SessionId = requestParameter.SessionId,
                                                AuditLogSessionId = requestParameter.AuditLogSessionId,
                                            };
                                            // A null bank id, a null user id or a null pipeline
                                            // throws while this request is built. The exception is
                                            // caught below and ends the run with
                                            // ErrorInSaveBulkMaster.
                                            req.Pipeline = DBHelper.ApprovalPipelineDBHelper.GetApprovalPipeline((long)bulkItem.ApprovalId, requestParameter.CurrentUserBankId.Value);

                                            // Every pipeline in the file gets the same status and
                                            // reject reason from the bulk request.
                                            req.Pipeline.Status = requestParameter.BulkStatus;

                                            req.CurrentUserId = requestParameter.CurrentUserId.Value;
                                            req.Pipeline.RejectReason = requestParameter.RejectReason;
                                            req.IsQueued = requestParameter.IsFromWorkProcess;
                                            SaveApproval(saveApprovalPipeline, req, bulkItem);

                                            // With a single worker the queue is empty only after
                                            // the last item, so finalisation runs once, unless the
                                            // cached master reads ReSaveBulkMaster.
                                            if (bulkQueue.Count == 0 && BulkApprovalMasterItem.Status != (int)BulkMasterStatusEnum.ReSaveBulkMaster)
                                            {
                                                int BulkMasterStatus;
                                                // Rows are reloaded so the error count includes the
                                                // outcomes saved during this run.
                                                var bulkItemsList = DBHelper.BulkApprovalDetailsDBHelper.GetBulkApprovalDetails(0, BulkApprovalMaster.Id);

                                                if (bulkItemsList.Any())
                                                {
                                                    // Example: with ApprovalsCount 5 and all 5 rows at
                                                    // ErrorBulkdDetails, the result is ErrorBulkMaster
                                                    // and Failed. With 4 errors and 1 success, the
                                                    // CountSaved test applies and gives
                                                    // SuccessWithErrorsBulkMaster and SuccessWithErrors.
                                                    if (bulkItemsList.Count(x => x.RecordStatus == (int)BulkDetailsStatusEnum.ErrorBulkdDetails) == BulkApprovalMaster.ApprovalsCount)
                                                    {
                                                        BulkApprovalMaster.Status = (int)BulkMasterStatusEnum.ErrorBulkMaster;
                                                        BulkMasterStatus = (int)BulkActionsStatusEnum.Failed;
                                                    }
                                                    else
                                                    {
                                                        // Full success needs CountSaved to equal
                                                        // ApprovalsCount exactly; any shortfall gives the
                                                        // with-errors statuses.
                                                        BulkApprovalMaster.Status = CountSaved == BulkApprovalMaster.ApprovalsCount ? (int)BulkMasterStatusEnum.SuccessBulkMaster : (int)BulkMasterStatusEnum.SuccessWithErrorsBulkMaster;
                                                        BulkMasterStatus = CountSaved == BulkApprovalMaster.ApprovalsCount ? (int)BulkActionsStatusEnum.Successed : (int)BulkActionsStatusEnum.SuccessWithErrors;
                                                    }
                                                }
                                                else
                                                {
                                                    BulkApprovalMaster.Status = CountSaved == BulkApprovalMaster.ApprovalsCount ? (int)BulkMasterStatusEnum.SuccessBulkMaster : (int)BulkMasterStatusEnum.SuccessWithErrorsBulkMaster;
                                                    BulkMasterStatus = CountSaved == BulkApprovalMaster.ApprovalsCount ? (int)BulkActionsStatusEnum.Successed : (int)BulkActionsStatusEnum.SuccessWithErrors;
                                                }
                                                BulkApprovalMaster.UpdateDate = DateTime.Now;
                                                DBHelper.BulkApprovalMasterDBHelper.SaveBulkApprovalMaster(BulkApprovalMaster);

                                                // Dropping the entry after the final save makes any
                                                // worker still looping break at its next item.
                                                if (CacheManager.Instance.BulkApprovalMasterList.Any(x => x.Id == BulkApprovalMaster.Id))
                                                {
                                                    var bulkApprovalRemove = CacheManager.Instance.BulkApprovalMasterList.FirstOrDefault(x => x.Id == BulkApprovalMaster.Id);
                                                    CacheManager.Instance.BulkApprovalMasterList.Remove(bulkApprovalRemove);
                                                }

                                                if (bulkActions != null)
                                                {
                                                    bulkActions.StatusId = BulkMasterStatus;
                                                    bulkActions.UpdatedDate = DateTime.Now;
                                                    DBHelper.BulkActionsDBHelper.SaveBulkActions(bulkActions);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                                catch (Exception e)
                                {
                                    BulkApprovalMaster.Status = (int)BulkMasterStatusEnum.ErrorInSaveBulkMaster;
                                    BulkApprovalMaster.UpdateDate = DateTime.Now;
                                    DBHelper.BulkApprovalMasterDBHelper.SaveBulkApprovalMaster(BulkApprovalMaster);
                                    if (CacheManager.Instance.BulkApprovalMasterList.Any(x => x.Id == BulkApprovalMaster.Id))
                                    {
                                        var bulkApprovalMaster = CacheManager.Instance.BulkApprovalMasterList.FirstOrDefault(x => x.Id == BulkApprovalMaster.Id);
                                        CacheManager.Instance.BulkApprovalMasterList.Remove(bulkApprovalMaster);
                                    }

                                    if (bulkActions != null)
                                    {
                                        bulkActions.StatusId = (int)BulkActionsStatusEnum.ErrorInSave;
                                        bulkActions.UpdatedDate = DateTime.Now;
                                        DBHelper.BulkActionsDBHelper.SaveBulkActions(bulkActions);
                                    }
                                    LogManager.LogException(e, 0);
                                }
                            }
                        }
                    }));
                }

                Task.WaitAll(bulkApprovalTasks.ToArray());
            });

            if (requestParameter.IsFromWorkProcess)
            {
                taskBulkApproval.Wait();
            }
            
        }

        /// <summary>
        /// Runs one approval save and records its outcome on the detail row. Success sets
        /// SuccessBulkdDetails and increments CountSaved. A failed response stores its ticket and
        /// errors, and a null response stores a connection message; both set ErrorBulkdDetails.
        /// Exceptions are caught and saved as a connection error, so one item never stops the
        /// worker loop, but that path leaves UpdateDate unset.
        /// </summary>
        private void SaveApproval(SaveApprovalPipeline saveApproval, SaveApprovalPipelineReq req, BulkApprovalDetails item)
        {
            try
            {
                SaveApprovalPipelineRes res = saveApproval.ExecuteOperation(req);

                if (res != null && res.Success == SuccessEnum.Success)
                {
                    item.InsertionMessage = "Saved Successfully.";
                    item.RecordStatus = (int)BulkDetailsStatusEnum.SuccessBulkdDetails;
                    CountSaved++;
                }
                else
                {
                    if (res != null)
                    {
                        // Example: ErrorTicket 42 with errors "A" and "B" gives "Error Ticket Id:
                        // 42 Errors: A.B". A null Errors throws here and ends up with the
                        // connection message.
                        item.InsertionMessage = "Error Ticket Id: " + res.ErrorTicket + " Errors: " + string.Join(".", res.Errors.ToArray());
                    }
                    else
                    {
                        item.InsertionMessage = "Can't connect to save Approval service.";
                    }
                    item.RecordStatus = (int)BulkDetailsStatusEnum.ErrorBulkdDetails;
                }
                item.UpdateDate = DateTime.Now;
                DBHelper.BulkApprovalDetailsDBHelper.SaveBulkApprovalDetails(item);
            }
            catch (Exception)
            {
                item.InsertionMessage = "Can't connect to save Approval service.";
                item.RecordStatus = (int)BulkDetailsStatusEnum.ErrorBulkdDetails;
                DBHelper.BulkApprovalDetailsDBHelper.SaveBulkApprovalDetails(item);
            }
        }

        private static Mutex mut = new Mutex();
        private static object _lock = new object();

    }
}
