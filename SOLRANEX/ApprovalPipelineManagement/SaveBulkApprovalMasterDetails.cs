/*
 * Registers a bulk approval request in two phases that must run in order: BeforeExecute checks the
 * request and builds a list of distinct approval ids, and Execute saves a master record and then
 * writes one detail record per id using parallel worker tasks. The notValidRequest flag and
 * ApprovalsList are instance state that BeforeExecute fills and Execute reads. Execute does
 * nothing when any check failed, so the failure already written to the response is returned. For
 * approval actions, Execute also records a pending bulk action and marks every selected pipeline
 * as Saving before any detail is written. A detail that fails to save marks the master
 * StoppedWithErrors, and the other ids are still processed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Common.DbPropertyLayer;
using Common.Message.ApprovalPipelineMessages;
using Framework.Core;
using SOLRANEX.MerchantManagement;
using Common.Exceptions;
using Framework.Definitions;
using System.Threading.Tasks;
using Common.Constants;
using System.IO;
using Framework.Manager;
using Common.Message;
using SOLRANEX.DBHelper;
using System.Collections.Concurrent;
using System.Threading;

namespace SOLRANEX.ApprovalPipelineManagement
{
    public class SaveBulkApprovalMasterDetails : SaveBulkApprovalMasterDetails<SaveBulkApprovalMasterDetailsReq, SaveBulkApprovalMasterDetailsRes>
    {
    }

    public class SaveBulkApprovalMasterDetails<T, R> : TransformOperationBase<T, R>
             where T : SaveBulkApprovalMasterDetailsReq, new()
             where R : SaveBulkApprovalMasterDetailsRes, new()
    {
        /// <summary>
        /// Static, so one mutex is shared by every instance of this operation and every worker
        /// task; it wraps each dequeue in Execute.
        /// </summary>
        private static Mutex mut = new Mutex();
        private static Object _lock = new Object();
        /// <summary>
        /// Holds one entry per distinct approval id; Execute uses it for the status table and the
        /// work queue.
        /// </summary>
        private List<BulkApprovalDetails> ApprovalsList { get; set; }

        long bankId;
        private BankConfiguration bankConfiguration;
        private BulkApprovalMaster bulkApprovalMaster { get; set; }

        #region Before Execute

        /// <summary>
        /// Set by any failed check in BeforeExecute; Execute skips all work when it is true.
        /// </summary>
        bool notValidRequest = false;

        protected override void BeforeExecute(T requestParameter, R responseParameter)
        {
            #region Count Validation
            // The daily limit applies only to approvals that are not queued; rejections and queued
            // requests skip this check.
            if (!requestParameter.IsQueued && requestParameter.BulkApprovalStatus == (int)ApprovalActionType.Approval)
            {
                int ApprovedCountLimit = Convert.ToInt32(SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.DailyLimitEditMerchant, this.profile.BankId));
                int todayApprovedCount = ApprovalPipelineDBHelper.GetApprovalPipelineCount(this.profile.BankId.Value, (int)ApprovalEntityType.CreateEditDeleteMerchant, (int)ApprovalActionType.Approval, DateTime.Today);
                // Rejects when today's count plus this request would exceed the limit: with a
                // limit of 100 and 95 approved today, 5 ids pass (100 < 100 is false) but 6 fail.
                if (ApprovedCountLimit < todayApprovedCount + requestParameter.ApprovalIds.Count)
                {
                    // Checking goes on after this, so a later failed check can replace Errors with
                    // its own message.
                    notValidRequest = true;
                    responseParameter.Success = SuccessEnum.Failure;
                    responseParameter.Errors = new List<string>() { MwServerConstants.ReachedMaximumOfDailyLimitEditMerchant };
                }

            }
            #endregion Count Validation

            #region requestohere 

            try
            {
                ApprovalsList = new List<BulkApprovalDetails>();
                foreach (var approvalId in requestParameter.ApprovalIds)
                {
                    // Ids are compared as decimals against entries already added, so the same id
                    // sent twice yields one detail row.
                    if (ApprovalsList.FindIndex(s => s.ApprovalId == Convert.ToDecimal(approvalId)) == -1)
                    {
                        BulkApprovalDetails BulkApprovalDetails = new BulkApprovalDetails()
                        {
                            ApprovalId = Convert.ToDecimal(approvalId),
                            CreateDate = DateTime.Now
                        };
                        ApprovalsList.Add(BulkApprovalDetails);
                    }

                }
            }
            catch (Exception e)
            {
                // An id that cannot be converted ends here; ids converted before it stay in
                // ApprovalsList.
                notValidRequest = true;
                responseParameter.Success = SuccessEnum.Failure;
                responseParameter.Errors = new List<string>() { MwServerConstants.InvalidRequest };

            }


            // Make sure that all approval pipelines are waiting 
            DataTable MerchantIDList = new DataTable("MerchantIDList");
            // All distinct ids are passed to the database helper as one table in a single call.
            MerchantIDList.Columns.Add("ID", typeof(Int64));
            foreach (var item in ApprovalsList)
            {
                MerchantIDList.Rows.Add(item.ApprovalId);
            }
            // Fails the whole request if any selected pipeline is not waiting.
            if (ApprovalPipelineDBHelper.IsApprovalPipelineNotWaiting(MerchantIDList))
            {
                notValidRequest = true;
                responseParameter.Success = SuccessEnum.Failure;
                responseParameter.Errors = new List<string>() { MwServerConstants.OnlyWaitingApprovalPipelineCanSelect };
            }

            #endregion check for ids here 

 

    }

    #endregion Before Execute


        protected override void Execute(T requestParameter, R responseParameter)
        {
            #region Save Bulk Approval Master
            long bulkApprovalMasterId;
            if (!notValidRequest)
            {
                // The master is saved first because its id is stamped on the bulk action and on
                // every detail row.
                bulkApprovalMasterId = BulkApprovalMasterDBHelper.SaveBulkApprovalMaster(new BulkApprovalMaster()
                {
                    Status =  (int)BulkApprovalMasterStatus.AwaitingResult,
                    UserId = requestParameter.CurrentUserId.GetValueOrDefault(),
                    CreateDate = DateTime.Now,
                    ApprovalsCount = requestParameter.ApprovalCount,
                    ActionTypeId = requestParameter.BulkApprovalStatus

                });
                if (bulkApprovalMasterId > 0)
                {
                    responseParameter.BulkApprovalMasterId = bulkApprovalMasterId;
                    // The new master id is returned both as the master id and as the ticket id.
                    responseParameter.TicketId = bulkApprovalMasterId;
                    responseParameter.Success = SuccessEnum.Success;
                    // Only approvals get a bulk action record and the Saving status update; other
                    // action types go straight to saving details.
                    if (requestParameter.BulkApprovalStatus == (int)ApprovalActionType.Approval)
                    {
                        // save on spot or queued bulk Actions
                        BulkActionsDBHelper.SaveBulkActions(new BulkActions()
                        {
                            StatusId = (int)BulkActionStatus.Pending,
                            BulkApprovalMasterId = bulkApprovalMasterId,
                            CreationDate = DateTime.Now,
                            OnSpot = !requestParameter.IsQueued
                        });

                        // update each approval pipeline status one time
                        DataTable MerchantIDList = new DataTable("MerchantIDList");
                        MerchantIDList.Columns.Add("ID", typeof(Int64));
                        foreach (var item in ApprovalsList)
                        {
                            MerchantIDList.Rows.Add(item.ApprovalId);
                        }
                        // Done once for the whole set, before any detail is written.
                        ApprovalPipelineDBHelper.UpdateApprovalPipelineStatus(MerchantIDList, (int)ApprovalPipelineStatus.Saving); // Saving

                    }
                }
                else
                {
                    responseParameter.Success = SuccessEnum.Failure;
                    // A non-positive id means the master was not stored, so no details are
                    // written.
                    throw new SOLRANEXBusinessException("Bulk Approval not saved");
                }

            #endregion Save Bulk Approval Master

                #region Thread Count
                string ThreadCount = SysConfigurationManager.GetConfParameterValue(ConfParameterConstants.ThreadCountBulkApprovalSave);
                int ThreadNo = 0;
                // A missing or non-numeric setting throws after the master has already been saved.
                if (!int.TryParse(ThreadCount, out ThreadNo))
                {
                    throw new SOLRANEXBusinessException("ThreadCountBulkApprovalSave configuration is not valid.");
                }

                // Caps workers at 20; a value of 0 or less starts no tasks, so WaitAll returns at
                // once and no details are saved.
                ThreadNo = ThreadNo > 20 ? 20 : ThreadNo;

                var q = new ConcurrentQueue<BulkApprovalDetails>(ApprovalsList);
                List<Task> tasks = new List<Task>();
                for (int i = 0; i < ThreadNo; i++)
                {
                    // Staggers worker start-up by 10 ms each.
                    System.Threading.Thread.Sleep(10);
                    tasks.Add(Task.Run(() => 
                    {
                        // Each worker keeps pulling from the shared queue until it is empty, so
                        // ids are spread across workers as they free up and each id is taken once.
                        while (!q.IsEmpty)
                        {
                            mut.WaitOne();
                            // TryDequeue can return false if another worker took the last item
                            // after the IsEmpty check; the loop then just checks the queue again.
                            bool result = q.TryDequeue(out BulkApprovalDetails item);
                            mut.ReleaseMutex();
                            if (result)
                            { 
                                try
                                {
                                    item.CreateDate = DateTime.Now;
                                    item.BulkApprovalMasterId = bulkApprovalMasterId;
                                    item.RecordStatus = (int)BulkApprovalDetailsStatus.Saving;
                                    BulkApprovalDetailsDBHelper.SaveBulkApprovalDetails(item);

                                }
                                catch (Exception e)
                                {
                                    // A failed save re-reads the master, marks it
                                    // StoppedWithErrors, logs the exception and lets the worker go
                                    // on to the next id.
                                    bulkApprovalMaster = BulkApprovalMasterDBHelper.GetBulkApprovalMaster(bulkApprovalMasterId);
                                    bulkApprovalMaster.Status = (int)BulkApprovalMasterStatus.StoppedWithErrors;
                                    bulkApprovalMaster.UpdateDate = DateTime.Now;
                                    BulkApprovalMasterDBHelper.SaveBulkApprovalMaster(bulkApprovalMaster);
                                    LogManager.LogException(e, 0);
                                }
                                // The worker that sees the queue empty re-reads the master; if it
                                // is missing the exception surfaces through WaitAll as an
                                // AggregateException.
                                if (q.Count == 0)
                                {
                                    bulkApprovalMaster = BulkApprovalMasterDBHelper.GetBulkApprovalMaster(bulkApprovalMasterId);
                                    if (bulkApprovalMaster == null)
                                    {
                                        throw new SOLRANEXBusinessException("Could Not Find Bulk Approval Master File");
                                    }
                                }

                            }
                        }
                    })
                    );
                }
               
                // Blocks until every worker finishes, so the operation returns only after all
                // details have been attempted.
                Task.WaitAll(tasks.ToArray());
                #endregion Thread Count
            }
             
        }
     
    }
}
