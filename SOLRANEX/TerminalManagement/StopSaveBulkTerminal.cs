/*
 * ValidateRequest loads the bulk file into the master field and refuses it unless its status is
 * Saving. Execute reuses that field, so the two calls must run in that order on the same instance.
 * Execute marks the file Stopped and saves it, then marks the file's bulk action Failed when that
 * action is still Pending.
 */
using System;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.TerminalMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.TerminalManagement
{
    public class StopSaveBulkTerminal : StopSaveBulkTerminal<StopSaveBulkTerminalReq, StopSaveBulkTerminalRes>
    {
    }

    /// <summary>
    /// Stops the save of a bulk terminal file being processed (the rows saved stay saved) and takes it out of the bulk
    /// worker's queue; the file can be saved again.
    /// </summary>
    public class StopSaveBulkTerminal<T, R> : TransformOperationBase<T, R>
        where T : StopSaveBulkTerminalReq, new()
        where R : StopSaveBulkTerminalRes, new()
    {
        /// <summary>
        /// This field is set by ValidateRequest and read by Execute. It is state shared between the
        /// two calls on one instance.
        /// </summary>
        private BulkTerminalMaster master;

        protected override void ValidateRequest(T requestParameter)
        {
            // A null or non-positive id skips the lookup and leaves master null, so it gets the
            // same not-found error as an unknown id.
            master = requestParameter.BulkTerminalMasterId > 0 ? BulkTerminalMasterDBHelper.GetBulkTerminalMaster(requestParameter.BulkTerminalMasterId.Value) : null;
            if (master == null)
            {
                throw new SOLRANEXSystemException("Bulk terminal file not found");
            }
            // Only a file in Saving can be stopped. The message casts the status to the CTMS
            // BulkTerminalStatus enum to show its name.
            if (master.Status != (int)BulkApprovalMasterStatus.Saving)
            {
                throw new SOLRANEXBusinessException("This file is not enabled to stop execution, Current status " + (CTMS.Constants.BulkTerminalStatus)master.Status);
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            master.Status = (int)BulkApprovalMasterStatus.Stopped;
            master.UpdateDate = DateTime.Now;
            // The master is saved before the action lookup, so the file is already Stopped if the
            // later steps fail.
            BulkTerminalMasterDBHelper.SaveBulkTerminalMaster(master);
            var bulkAction = BulkActionsDBHelper.GetBulkActions(null, null, master.Id, null);
            // Only a Pending action is set to Failed. An action in any other status, or none at
            // all, is left untouched.
            if (bulkAction != null && bulkAction.StatusId == (int)BulkActionStatus.Pending)
            {
                bulkAction.StatusId = (int)BulkActionStatus.Failed;
                bulkAction.UpdatedDate = DateTime.Now;
                BulkActionsDBHelper.SaveBulkActions(bulkAction);
            }
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
