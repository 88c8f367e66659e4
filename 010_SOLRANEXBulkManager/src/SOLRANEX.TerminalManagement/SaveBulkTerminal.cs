using System;
using System.Linq;
using Common.Constants;
using Common.Exceptions;
using Common.Message.TerminalMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.TerminalManagement
{
    public class SaveBulkTerminal : SaveBulkTerminal<SaveBulkTerminalReq, SaveBulkTerminalRes>
    {
    }

    /// <summary>
    /// Creates the terminals of the valid rows of a bulk terminal file, writes each row's outcome and the file's and
    /// its queued bulk action's final status.
    /// </summary>
    public class SaveBulkTerminal<T, R> : TransformOperationBase<T, R>
        where T : SaveBulkTerminalReq, new()
        where R : SaveBulkTerminalRes, new()
    {
        protected override void ValidateRequest(T requestParameter)
        {
            if (requestParameter.BulkTerminalMasterId <= 0)
            {
                throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest);
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            var master = BulkTerminalMasterDBHelper.GetBulkTerminalMaster(requestParameter.BulkTerminalMasterId);
            if (master == null)
            {
                throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest);
            }
            master.Status = (int)BulkApprovalMasterStatus.Saving;
            master.UpdateDate = DateTime.Now;
            BulkTerminalMasterDBHelper.SaveBulkTerminalMaster(master);

            var details = BulkTerminalDetailsDBHelper.GetBulkTerminalDetails(null, master.Id);
            foreach (var detail in details.Where(d => d.RecordStatus == (int)BulkApprovalDetailsStatus.Saving && string.IsNullOrWhiteSpace(d.ValidationMessage)))
            {
                try
                {
                    var terminal = BulkTerminalRow.ToTerminal(detail.TerminalObj);
                    terminal.NodeId = 0;
                    terminal.BankId = master.BankId;
                    terminal.BulkTerminalMasterId = master.Id;
                    terminal.IsDeleted = false;
                    if (terminal.TerminalId <= 0)
                    {
                        terminal.TerminalId = TerminalDBHelper.GetMaxTerminalId() + 1;
                    }
                    if (TerminalDBHelper.SaveTerminal(terminal) > 0)
                    {
                        detail.RecordStatus = (int)BulkApprovalDetailsStatus.Saved;
                        detail.TerminalID = terminal.TerminalId;
                        detail.InsertionMessage = "Saved successfully.";
                    }
                    else
                    {
                        detail.RecordStatus = (int)BulkApprovalDetailsStatus.Error;
                        detail.InsertionMessage = "The terminal could not be saved.";
                    }
                }
                catch (Exception ex)
                {
                    detail.RecordStatus = (int)BulkApprovalDetailsStatus.Error;
                    detail.InsertionMessage = ex.Message;
                }
                detail.UpdateDate = DateTime.Now;
                BulkTerminalDetailsDBHelper.SaveBulkTerminalDetails(detail);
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
            BulkTerminalMasterDBHelper.SaveBulkTerminalMaster(master);

            var bulkAction = BulkActionsDBHelper.GetBulkActions(null, null, master.Id, null);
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
