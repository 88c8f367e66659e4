using System;
using System.Linq;
using Common.Constants;
using Common.Exceptions;
using Common.Message.MerchantMessages;
using Framework.Core;
using Framework.Definitions;
using Newtonsoft.Json;
using SOLRANEX.DBHelper;

namespace SOLRANEX.MerchantManagement
{
    /// <summary>
    /// Saves the merchants of the valid records of a bulk merchant file: each record holds the merchant's save request,
    /// run through SaveMerchant; each record's outcome and the file's final status are written back.
    /// </summary>
    public class SaveBulkMerchant<T, R> : TransformOperationBase<T, R>
        where T : SaveBulkMerchantReq, new()
        where R : SaveBulkMerchantRes, new()
    {
        protected override void ValidateRequest(T requestParameter)
        {
            if (requestParameter.BulkMerchantMasterId <= 0)
            {
                throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest);
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            var master = BulkMerchantMasterDBHelper.GetBulkMerchantMaster(requestParameter.BulkMerchantMasterId);
            if (master == null)
            {
                throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest);
            }
            master.Status = (int)BulkApprovalMasterStatus.Saving;
            master.UpdateDate = DateTime.Now;
            BulkMerchantMasterDBHelper.SaveBulkMerchantMaster(master);

            var details = BulkMerchantDetailsDBHelper.GetBulkMerchantDetails(null, master.Id);
            foreach (var detail in details.Where(d => d.RecordStatus != (int)BulkApprovalDetailsStatus.Saved && string.IsNullOrWhiteSpace(d.ValidationMessage)))
            {
                try
                {
                    var saveMerchantReq = JsonConvert.DeserializeObject<SaveMerchantReq>(detail.MerchantObj);
                    saveMerchantReq.BulkMerchantMasterId = master.Id;
                    saveMerchantReq.CurrentUserId = requestParameter.CurrentUserId;
                    saveMerchantReq.SessionId = requestParameter.SessionId;
                    var saveMerchant = new SaveMerchant
                    {
                        IsBackgroundTask = true,
                        AllowAnonymous = true
                    };
                    var saveMerchantRes = saveMerchant.ExecuteOperation(saveMerchantReq);
                    if (saveMerchantRes != null && saveMerchantRes.Success == SuccessEnum.Success)
                    {
                        detail.RecordStatus = (int)BulkApprovalDetailsStatus.Saved;
                        detail.InsertionMessage = "Saved successfully.";
                    }
                    else
                    {
                        detail.RecordStatus = (int)BulkApprovalDetailsStatus.Error;
                        detail.InsertionMessage = saveMerchantRes != null && saveMerchantRes.Errors != null
                            ? saveMerchantRes.Errors.FirstOrDefault()
                            : "The merchant could not be saved.";
                    }
                }
                catch (Exception ex)
                {
                    detail.RecordStatus = (int)BulkApprovalDetailsStatus.Error;
                    detail.InsertionMessage = ex.Message;
                }
                detail.UpdateDate = DateTime.Now;
                BulkMerchantDetailsDBHelper.SaveBulkMerchantDetails(detail);
            }

            int savedCount = details.Count(d => d.RecordStatus == (int)BulkApprovalDetailsStatus.Saved);
            int actionStatus;
            if (savedCount > 0 && savedCount == details.Count)
            {
                master.Status = (int)BulkApprovalMasterStatus.Success;
                actionStatus = (int)BulkActionStatus.Successed;
            }
            else if (savedCount > 0)
            {
                master.Status = (int)BulkApprovalMasterStatus.SuccessWithErrors;
                actionStatus = (int)BulkActionStatus.SuccessWithErrors;
            }
            else
            {
                master.Status = (int)BulkApprovalMasterStatus.Error;
                actionStatus = (int)BulkActionStatus.Failed;
            }
            master.UpdateDate = DateTime.Now;
            BulkMerchantMasterDBHelper.SaveBulkMerchantMaster(master);

            var bulkAction = BulkActionsDBHelper.GetBulkActions(null, master.Id, null, null);
            if (bulkAction != null)
            {
                bulkAction.StatusId = actionStatus;
                bulkAction.UpdatedDate = DateTime.Now;
                BulkActionsDBHelper.SaveBulkActions(bulkAction);
            }
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
