/*
 * Stops a bulk approval that is still saving, but only for the user who created it.
 * ValidateRequest loads the master and rejects bad ids, missing records, other users and masters
 * in any status but Saving, and keeps the loaded master for Execute. Execute then treats the
 * cached master list as the record of what is still running. It marks the master Stopped in the
 * database and in that cache, or reports that it was already stopped.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.ApprovalPipelineMessages;
using Framework.Core;
using Framework.Definitions;
using Framework.Definitions.Transform;
using Framework.Manager;
using SOLRANEX.DBHelper;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLRANEX.ApprovalPipelineManagement
{
    public class StopSaveBulkApproval : StopSaveBulkApproval<StopSaveBulkApprovalReq, StopSaveBulkApprovalRes>
    {
    }

    public class StopSaveBulkApproval<T, R> : TransformOperationBase<T, R>
          where T : StopSaveBulkApprovalReq, new()
          where R : StopSaveBulkApprovalRes, new()
    {
        /// <summary>
        /// Set by ValidateRequest and reused by Execute, so validation must run first.
        /// </summary>
        BulkApprovalMaster BulkApprovalMaster { get; set; }
        protected override void ValidateRequest(T requestParameter)
        {
            // Zero or negative ids are rejected before any database read.
            if (requestParameter.BulkApprovalMasterId <= 0)
            {
                throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest);
            }
            this.BulkApprovalMaster = BulkApprovalMasterDBHelper.GetBulkApprovalMaster(requestParameter.BulkApprovalMasterId);
            if (this.BulkApprovalMaster == null)
            {
                throw new SOLRANEXSystemException("Bulk Approval Master File not Found");
            }
            // Only the user who created the master may stop it.
            if (this.BulkApprovalMaster != null && this.BulkApprovalMaster.UserId != profile.UserId)
            {
                throw new SOLRANEXSystemException("User unAuthorized to save this bulk Approval file");
            }
            // Stopping is allowed only while the master is Saving; a master with no status also
            // passes.
            if (this.BulkApprovalMaster != null && (this.BulkApprovalMaster.Status != (int)BulkApprovalMasterStatus.Saving) && this.BulkApprovalMaster.Status.HasValue)
            {
                throw new SOLRANEXSystemException("This file is not enabled to stop execution, Current status " + ((BulkApprovalMasterStatus)this.BulkApprovalMaster.Status.Value).ToString());
            }

        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            // If the master is no longer in the cached list, it is treated as already stopped and
            // nothing is changed.
            if (!Framework.Manager.CacheManager.Instance.BulkApprovalMasterList.Any(x => x.Id == this.BulkApprovalMaster.Id))
            {
                responseParameter.Errors = new List<string>();
                responseParameter.Errors.Add($"This file execution already stopped before");
                responseParameter.Success = SuccessEnum.Failure;
            }
            else
            {
                // The stored master is marked Stopped first, and the cache is updated only after
                // that save.
                this.BulkApprovalMaster.Status = (int)BulkApprovalMasterStatus.Stopped;
                this.BulkApprovalMaster.UpdateDate = DateTime.Now;
                BulkApprovalMasterDBHelper.SaveBulkApprovalMaster(this.BulkApprovalMaster);
                var removedOne = CacheManager.Instance.BulkApprovalMasterList.FirstOrDefault(x => x.Id == this.BulkApprovalMaster.Id);
                // The cached entry is replaced with this updated object, so the master stays in
                // the cache but now shows Stopped.
                CacheManager.Instance.BulkApprovalMasterList.Remove(removedOne);
                CacheManager.Instance.BulkApprovalMasterList.Add(this.BulkApprovalMaster);
                responseParameter.Success = SuccessEnum.Success;
            }
        }
    }
}
