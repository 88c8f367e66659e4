/*
 * Stops the sending of a bulk request-to-pay file by moving its master from Processing to
 * StopSend. ValidateRequest loads the master into a field and checks its status, and Execute saves
 * the new status. Detail rows are not touched here.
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
    public class StopSaveBulkR2P : StopSaveBulkR2P<StopSaveBulkR2PReq, StopSaveBulkR2PRes>
    {
    }

    /// <summary>Stops the requests to pay of a bulk file being sent (the requests sent stay); the file can be sent again.</summary>
    public class StopSaveBulkR2P<T, R> : TransformOperationBase<T, R>
        where T : StopSaveBulkR2PReq, new()
        where R : StopSaveBulkR2PRes, new()
    {
        private BulkR2PMaster master;

        protected override void ValidateRequest(T requestParameter)
        {
            // A null or non-positive id skips the lookup and is reported as not found, as a system
            // exception.
            master = requestParameter.BulkR2PMasterId > 0 ? BulkR2PMasterDBHelper.GetBulkR2PMaster(requestParameter.BulkR2PMasterId.Value) : null;
            if (master == null)
            {
                throw new SOLRANEXSystemException("Bulk request-to-pay file not found");
            }
            // Any status other than Processing is refused, and the message names the current
            // status.
            if (master.Status != (int)MerchantBulkR2PMasterStatus.Processing)
            {
                throw new SOLRANEXBusinessException("This file is not enabled to stop execution, Current status " + (MerchantBulkR2PMasterStatus)master.Status);
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            // The master loaded during validation is updated and saved back, so it keeps its id.
            master.Status = (int)MerchantBulkR2PMasterStatus.StopSend;
            master.UpdateDate = DateTime.Now;
            BulkR2PMasterDBHelper.SaveBulkR2PMaster(master);
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
