/*
 * Stops a bulk refund file that is being sent by moving its master from Processing to
 * ExecutionStoped. ValidateRequest loads the master into a field and checks its status, and
 * Execute saves the change. Only the master record is written.
 */
using System;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.MerchantMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.MerchantManagement
{
    public class StopSaveBulkRefund : StopSaveBulkRefund<StopSaveBulkRefundReq, StopSaveBulkRefundRes>
    {
    }

    /// <summary>Stops the refunds of a bulk refund file being sent (the refunds made stay); the file can be sent again.</summary>
    public class StopSaveBulkRefund<T, R> : TransformOperationBase<T, R>
        where T : StopSaveBulkRefundReq, new()
        where R : StopSaveBulkRefundRes, new()
    {
        private BulkRefundMaster master;

        protected override void ValidateRequest(T requestParameter)
        {
            // A non-positive id skips the lookup, giving the same not-found system exception as an
            // unknown id.
            master = requestParameter.BulkRefundMasterId > 0 ? BulkRefundMasterDBHelper.GetBulkRefundMaster(requestParameter.BulkRefundMasterId) : null;
            if (master == null)
            {
                throw new SOLRANEXSystemException("Bulk refund file not found");
            }
            // Stopping is allowed only while the file is Processing; otherwise the error states
            // the status the file is in.
            if (master.Status != (int)BulkRefundStatusEnum.Processing)
            {
                throw new SOLRANEXBusinessException("This file is not enabled to stop execution, Current status " + (BulkRefundStatusEnum)master.Status);
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            // The object loaded during validation is updated in place and saved back with its id.
            master.Status = (int)BulkRefundStatusEnum.ExecutionStoped;
            master.UpdateDate = DateTime.Now;
            BulkRefundMasterDBHelper.SaveBulkRefundMaster(master);
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
