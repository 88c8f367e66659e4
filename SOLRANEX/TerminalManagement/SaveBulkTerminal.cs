/*
 * Saves the rows of an uploaded bulk terminal file as deployed terminals. The operation checks
 * that the file's master record may be saved, marks it Saving and then runs SaveRows, inline for a
 * background task and as a queued Hangfire job otherwise. SaveRows works through the rows,
 * re-reading the master before each row so that a stop takes effect between rows. Each row is
 * validated again and deployed through DeployTerminal, and its status and message are written
 * back. The file's final status, and that of its bulk action, come from how many rows ended up
 * Saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.TerminalMessages;
using Framework.Core;
using Framework.Definitions;
using Framework.Manager;
using Hangfire;
using Newtonsoft.Json.Linq;
using SOLRANEX.DBHelper;

namespace SOLRANEX.TerminalManagement
{
    public class SaveBulkTerminal : SaveBulkTerminal<SaveBulkTerminalReq, SaveBulkTerminalRes>
    {
        /// <summary>
        /// Deploys the terminal of each valid row not saved yet, while the file is being processed (a stop ends it), then
        /// writes the file's and its queued bulk action's final status.
        /// </summary>
        public static void SaveRows(long bulkTerminalMasterId, int? userId)
        {
            // The master is loaded once here and written back at the end. Only the per-row stop
            // check re-reads it.
            var master = BulkTerminalMasterDBHelper.GetBulkTerminalMaster(bulkTerminalMasterId);
            // All of the file's rows are loaded, including ones already saved or rejected by
            // validation. The final counts below are taken over this whole list.
            var details = BulkTerminalDetailsDBHelper.GetBulkTerminalDetails(null, master.Id);
            try
            {
                // Only rows still marked Saving that carry no validation message are attempted. On
                // a second run after a stop, rows already Saved or NotSaved are not tried again.
                foreach (var detail in details.Where(d => d.RecordStatus == (int)TerminalStatus.Saving && d.ValidationMessage == null))
                {
                    // The master is re-read from the database, so a status set elsewhere (for
                    // example Stopped) is seen before the next row. Returning here skips the final
                    // status write below, which leaves the master's status as the stop set it.
                    if (BulkTerminalMasterDBHelper.GetBulkTerminalMaster(master.Id).Status != (int)BulkApprovalMasterStatus.Saving)
                    {
                        return;
                    }
                    // SaveRow updates the detail object held in this list, so the Saved count
                    // below includes rows saved in this run.
                    SaveRow(detail, master, userId);
                }
                // The outcome depends on how many rows are Saved: 10 rows with 10 saved gives
                // Success/Successed; 10 rows with 7 saved gives SuccessWithErrors; 0 saved gives
                // ErrorInSave/Failed. Rows rejected at validation count against the total.
                var saved = details.Count(d => d.RecordStatus == (int)TerminalStatus.Saved);
                master.Status = (int)(saved == details.Count ? BulkApprovalMasterStatus.Success
                    : saved > 0 ? BulkApprovalMasterStatus.SuccessWithErrors : BulkApprovalMasterStatus.ErrorInSave);
                CloseBulkAction(master.Id, saved == details.Count ? BulkActionStatus.Successed : saved > 0 ? BulkActionStatus.SuccessWithErrors : BulkActionStatus.Failed);
            }
            catch (Exception ex)
            {
                // Any exception from a row aborts the remaining rows. It is logged, and both the
                // file and its bulk action are marked ErrorInSave.
                LogManager.LogException(ex, 0);
                master.Status = (int)BulkApprovalMasterStatus.ErrorInSave;
                CloseBulkAction(master.Id, BulkActionStatus.ErrorInSave);
            }
            // Reached after a full run or after an exception, but not after a stop.
            master.UpdateDate = DateTime.Now;
            BulkTerminalMasterDBHelper.SaveBulkTerminalMaster(master);
        }

        /// <summary>
        /// Re-validates a row from its stored JSON. If it is valid, the row is deployed as a new
        /// terminal; either way the row's status and insertion message are saved.
        /// </summary>
        private static void SaveRow(BulkTerminalDetails detail, BulkTerminalMaster master, int? userId)
        {
            var bankId = master.BankId.GetValueOrDefault();
            var row = JObject.Parse(detail.TerminalObj);
            Merchant merchant;
            InventoryTerminal item;
            // A new empty set is passed for each row. The out parameters give the row's merchant
            // and its inventory terminal, which may be null.
            var message = ValidateBulkTerminal.ValidateRow(row, bankId, new HashSet<string>(), out merchant, out item);
            if (message == null)
            {
                // A TerminalTypeId cell in the row wins; without one, the type is taken from the
                // inventory item.
                var typeCell = BulkManager.BulkFileRow.Cell(row, "TerminalTypeId");
                // TerminalId is one more than the current maximum, read just before the deploy,
                // e.g. max 5000 gives 5001.
                var terminal = new Terminal
                {
                    TerminalId = TerminalDBHelper.GetMaxTerminalId() + 1,
                    Name = BulkManager.BulkFileRow.Cell(row, "TerminalName"),
                    BankId = bankId,
                    TerminalTypeId = typeCell != null ? int.Parse(typeCell) : item.TerminalTypeId,
                    AcquirerTerminalId = BulkManager.BulkFileRow.Cell(row, "TerminalAcquiringID"),
                    BulkTerminalMasterId = master.Id,
                    IsCard = true
                };
                // Deployed as a background task with anonymous access, and on behalf of the user
                // who started the save. InventoryId is 0 when the row has no inventory item.
                var deployed = new DeployTerminal { IsBackgroundTask = true, AllowAnonymous = true }.ExecuteOperation(new DeployTerminalReq
                {
                    Terminal = terminal,
                    PrimaryMerchantRefId = merchant.MerchantRefId,
                    InventoryId = item == null ? 0 : item.Id,
                    CurrentUserId = userId
                });
                if (deployed.Success == SuccessEnum.Success)
                {
                    // Only a successful deploy records the new terminal's ID on the row.
                    detail.TerminalID = terminal.TerminalId;
                }
                else
                {
                    // The first error returned by the deploy becomes the row's message; a fixed
                    // text is used when the deploy returns no errors.
                    message = deployed.Errors != null && deployed.Errors.Count > 0 ? deployed.Errors[0] : "The terminal could not be saved.";
                }
            }
            // A row is Saved exactly when no validation or deploy message was produced. Its
            // insertion message is that message, or "Saved successfully.".
            detail.RecordStatus = (int)(message == null ? TerminalStatus.Saved : TerminalStatus.NotSaved);
            detail.InsertionMessage = message ?? "Saved successfully.";
            detail.UpdateDate = DateTime.Now;
            BulkTerminalDetailsDBHelper.SaveBulkTerminalDetails(detail);
        }

        /// <summary>
        /// Looks up the bulk action tied to this master and sets its status and update date.
        /// Nothing happens if no such action is found.
        /// </summary>
        private static void CloseBulkAction(long bulkTerminalMasterId, BulkActionStatus status)
        {
            var bulkAction = BulkActionsDBHelper.GetBulkActions(null, null, bulkTerminalMasterId, null);
            if (bulkAction != null)
            {
                bulkAction.StatusId = (int)status;
                bulkAction.UpdatedDate = DateTime.Now;
                BulkActionsDBHelper.SaveBulkActions(bulkAction);
            }
        }
    }

    /// <summary>
    /// Saves a valid (or stopped) bulk terminal file: from the portal its rows are saved by a background job, from the bulk
    /// worker at once.
    /// </summary>
    public class SaveBulkTerminal<T, R> : TransformOperationBase<T, R>
        where T : SaveBulkTerminalReq, new()
        where R : SaveBulkTerminalRes, new()
    {
        /// <summary>
        /// Set by ValidateRequest and used by Execute, so Execute depends on validation having run
        /// first for the same request.
        /// </summary>
        private BulkTerminalMaster master;

        protected override void ValidateRequest(T requestParameter)
        {
            // An ID of 0 or below is treated like an unknown file and gives InvalidRequest without
            // a database lookup.
            master = requestParameter.BulkTerminalMasterId > 0 ? BulkTerminalMasterDBHelper.GetBulkTerminalMaster(requestParameter.BulkTerminalMasterId) : null;
            if (master == null)
            {
                throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest);
            }
            // Only a file awaiting its result or one that was stopped can be saved. Any other
            // status is reported by name in the message.
            if (master.Status != (int)BulkApprovalMasterStatus.AwaitingResult && master.Status != (int)BulkApprovalMasterStatus.Stopped)
            {
                throw new SOLRANEXBusinessException("This file is not enabled to save, Current status " + (CTMS.Constants.BulkTerminalStatus)master.Status);
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            // Saving is written before the rows are processed, because SaveRows stops as soon as
            // it reads any other status.
            master.Status = (int)BulkApprovalMasterStatus.Saving;
            master.UpdateDate = DateTime.Now;
            BulkTerminalMasterDBHelper.SaveBulkTerminalMaster(master);
            if (IsBackgroundTask)
            {
                // Inline: the call returns only after every row has been handled.
                SaveBulkTerminal.SaveRows(master.Id, requestParameter.CurrentUserId);
            }
            else
            {
                // Only the ID and user ID are captured in locals, so the enqueued expression holds
                // plain values that Hangfire stores as the job's arguments.
                long id = master.Id;
                var userId = requestParameter.CurrentUserId;
                BackgroundJob.Enqueue(() => SaveBulkTerminal.SaveRows(id, userId));
            }
            // In the queued case, success means the job was enqueued, not that any row was saved.
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
