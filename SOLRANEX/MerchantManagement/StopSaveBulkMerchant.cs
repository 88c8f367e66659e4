/*
 * Stops a bulk merchant file mid-save by moving its master record from Processing to
 * ExcecutionStop. ValidateRequest loads the master into a field and checks its status, and Execute
 * writes the new status back. Only the master record is changed here.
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
    public class StopSaveBulkMerchant : StopSaveBulkMerchant<StopSaveBulkMerchantReq, StopSaveBulkMerchantRes>
    {
    }

    /// <summary>Stops the save of a bulk merchant file being processed (the merchants saved stay); the file can be saved again.</summary>
    public class StopSaveBulkMerchant<T, R> : TransformOperationBase<T, R>
        where T : StopSaveBulkMerchantReq, new()
        where R : StopSaveBulkMerchantRes, new()
    {
        private BulkMerchantMaster master;

        protected override void ValidateRequest(T requestParameter)
        {
            // A null or non-positive id skips the lookup and is reported as not found, as a system
            // exception rather than a business one.
            master = requestParameter.BulkMerchantMasterId > 0 ? BulkMerchantMasterDBHelper.GetBulkMerchantMaster(requestParameter.BulkMerchantMasterId.Value) : null;
            if (master == null)
            {
                throw new SOLRANEXSystemException("Bulk merchant file not found");
            }
            // Only a file that is currently Processing can be stopped; the error names the status
            // the file is in.
            if (master.Status != (int)BulkMerchantMasterStatusEnum.Processing)
            {
                throw new SOLRANEXBusinessException("This file is not enabled to stop execution, Current status " + (BulkMerchantMasterStatusEnum)master.Status);
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            // The same object loaded in ValidateRequest is changed, stamped and saved back, so its
            // id is kept.
            master.Status = (int)BulkMerchantMasterStatusEnum.ExcecutionStop;
            master.UpdateDate = DateTime.Now;
            BulkMerchantMasterDBHelper.SaveBulkMerchantMaster(master);
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
