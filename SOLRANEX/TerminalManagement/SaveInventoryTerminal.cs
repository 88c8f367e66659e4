/*
 * Adds, edits or deletes an inventory terminal and writes a history row describing what was done.
 * Validation requires serial number, terminal type and bank, and checks the serial number against
 * other terminals unless the record is being deleted. Execute loads the stored record before
 * saving, so an edit's history note can compare the old values with the new ones.
 */
using System;
using System.Collections.Generic;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.TerminalMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.TerminalManagement
{
    public class SaveInventoryTerminal : SaveInventoryTerminal<SaveInventoryTerminalReq, SaveInventoryTerminalRes>
    {
    }

    /// <summary>
    /// Terminal/SaveInventoryTerminal: adds, edits or (IsDeleted) deletes an inventory terminal and writes what was done
    /// to its history. Its serial number, terminal type and bank are required, and the serial number is its own.
    /// </summary>
    public class SaveInventoryTerminal<T, R> : TransformOperationBase<T, R>
        where T : SaveInventoryTerminalReq, new()
        where R : SaveInventoryTerminalRes, new()
    {
        protected override void ValidateRequest(T requestParameter)
        {
            var terminal = requestParameter.InventoryTerminal;
            if (terminal == null)
                throw new SOLRANEXBusinessException(BusinessExceptionConstants.InvalidRequest);
            // Missing fields are gathered first so that one error names them all, e.g.
            // "<required-fields text>: Terminal type, Bank".
            var missing = new List<string>();
            if (string.IsNullOrWhiteSpace(terminal.SerialNumber))
                missing.Add("Serial number");
            if (terminal.TerminalTypeId.GetValueOrDefault() <= 0)
                missing.Add("Terminal type");
            if (terminal.BankId.GetValueOrDefault() <= 0)
                missing.Add("Bank");
            if (missing.Count > 0)
                throw new SOLRANEXBusinessException(MwServerConstants.RequestFieldsRequiredError + ": " + string.Join(", ", missing));
            // The trimmed serial number is checked together with the record's own Id. Deletions
            // skip the check.
            if (!terminal.IsDeleted && InventoryTerminalDBHelper.CheckInventoryTerminalExist(terminal.Id, terminal.SerialNumber.Trim()))
                throw new SOLRANEXBusinessException(MwServerConstants.SerialNumberAlreadyExist);
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            var terminal = requestParameter.InventoryTerminal;
            InventoryTerminal saved = null;
            // For an edit, the stored copy must be read before the save overwrites it; an unknown
            // Id fails with DataNotFoundException and nothing is saved.
            if (terminal.Id > 0)
            {
                saved = InventoryTerminalDBHelper.GetInventoryTerminal(terminal.Id);
                if (saved == null)
                    throw new DataNotFoundException();
            }
            var id = InventoryTerminalDBHelper.SaveInventoryTerminal(terminal);
            // Action is "Add" when nothing was loaded (Id 0 or below), "Delete" for a deletion,
            // and "Edit" otherwise. The user falls back from UserId to CurrentUserId, then to 0.
            InventoryTerminalHistoryDBHelper.SaveInventoryTerminal_History(new InventoryTerminalHistory
            {
                Action = saved == null ? "Add" : terminal.IsDeleted ? "Delete" : "Edit",
                ActionDate = DateTime.Now,
                UserId = requestParameter.UserId > 0 ? requestParameter.UserId : requestParameter.CurrentUserId.GetValueOrDefault(),
                Notes = saved == null ? "Serial number " + terminal.SerialNumber.Trim() : terminal.IsDeleted ? null : Changes(saved, terminal),
                TerminalStatusId = terminal.StatusId,
                InventoryId = id
            });
            responseParameter.Success = SuccessEnum.Success;
        }

        /// <summary>What an edit changed, in words.</summary>
        private static string Changes(InventoryTerminal saved, InventoryTerminal terminal)
        {
            var changes = new List<string>();
            if (!string.Equals(saved.SerialNumber, terminal.SerialNumber.Trim()))
                changes.Add(string.Format("serial number {0} to {1}", saved.SerialNumber, terminal.SerialNumber.Trim()));
            if (saved.StatusId != terminal.StatusId)
                changes.Add("status");
            if (saved.TerminalTypeId != terminal.TerminalTypeId)
                changes.Add("terminal type");
            // A null model and model 0 count as the same.
            if (saved.TerminalModelId.GetValueOrDefault() != terminal.TerminalModelId.GetValueOrDefault())
                changes.Add("terminal model");
            if (saved.BankId != terminal.BankId)
                changes.Add("bank");
            // A date added or removed counts as a change. When both dates are set, only the
            // calendar day is compared, so a different time of day on the same day is no change.
            if (saved.PurchasedDate.HasValue != terminal.PurchasedDate.HasValue
                || saved.PurchasedDate.HasValue && saved.PurchasedDate.Value.Date != terminal.PurchasedDate.Value.Date)
                changes.Add("purchase date");
            return changes.Count == 0 ? "Nothing changed" : "Changed " + string.Join(", ", changes);
        }
    }
}
