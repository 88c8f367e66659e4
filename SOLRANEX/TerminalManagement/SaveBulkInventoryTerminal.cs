/*
 * Imports inventory terminals from CSV text one row at a time. Each row is mapped onto an
 * InventoryTerminal, forced onto the request's bank, and passed to the SaveInventoryTerminal
 * operation, which does the per-row validation and saving. A bad row does not stop the import, so
 * good rows stay saved even when others fail.
 */
using System;
using System.Collections.Generic;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.TerminalMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.BulkManager;

namespace SOLRANEX.TerminalManagement
{
    public class SaveBulkInventoryTerminal : SaveBulkInventoryTerminal<SaveBulkInventoryTerminalReq, SaveBulkInventoryTerminalRes>
    {
    }

    /// <summary>
    /// Terminal/SaveBulkInventoryTerminal: adds to the bank's stock the inventory terminal of each row of a CSV file whose
    /// columns are named as the inventory terminal's fields (SerialNumber and TerminalTypeId required; TerminalModelId,
    /// StatusId, stock by default, and PurchasedDate). The good rows are saved; the message names each wrong row.
    /// </summary>
    public class SaveBulkInventoryTerminal<T, R> : TransformOperationBase<T, R>
        where T : SaveBulkInventoryTerminalReq, new()
        where R : SaveBulkInventoryTerminalRes, new()
    {
        protected override void ValidateRequest(T requestParameter)
        {
            // Only the bank and a non-blank file are checked up front; column and value checks
            // happen per row.
            if (requestParameter.BankId <= 0 || string.IsNullOrWhiteSpace(requestParameter.FileContent))
            {
                throw new SOLRANEXBusinessException(BusinessExceptionConstants.InvalidRequest);
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            var errors = new List<string>();
            var rows = BulkFileRow.FromCsv(requestParameter.FileContent);
            for (var i = 0; i < rows.Count; i++)
            {
                string error;
                try
                {
                    var terminal = BulkFileRow.ToObject<InventoryTerminal>(rows[i]);
                    // Id 0 and a null TerminalNodeId make every row a new, undeployed item,
                    // whatever the file says.
                    terminal.Id = 0;
                    terminal.BankId = requestParameter.BankId;
                    terminal.StatusId = terminal.StatusId ?? 1;
                    terminal.TerminalNodeId = null;
                    // Each row goes through the same operation as a single save, flagged as a
                    // background task with anonymous access allowed.
                    var saved = new SaveInventoryTerminal { IsBackgroundTask = true, AllowAnonymous = true }.ExecuteOperation(new SaveInventoryTerminalReq
                    {
                        InventoryTerminal = terminal,
                        CurrentUserId = requestParameter.CurrentUserId
                    });
                    // The errors of a failed save are joined into one message for that row.
                    error = saved.Success == SuccessEnum.Success ? null : string.Join(" ", saved.Errors ?? new List<string>());
                }
                catch (Exception)
                {
                    // Any exception, whether from mapping or from saving, is reported with this
                    // one generic message.
                    error = "Invalid data format.";
                }
                if (error != null)
                {
                    // Row numbers count parsed rows from 1; for example, the third parsed row is
                    // reported as "Row 3".
                    errors.Add(string.Format("Row {0}: {1}", i + 1, error));
                }
            }
            // A file that parses to no rows is a failure, not a silent success.
            if (rows.Count == 0)
            {
                errors.Add("No data in file to save.");
            }
            // All messages are joined into one string in a one-element list, and Errors is null on
            // success. Failure is reported even when some rows were saved.
            responseParameter.Errors = errors.Count > 0 ? new List<string> { string.Join(" ", errors) } : null;
            responseParameter.Success = errors.Count > 0 ? SuccessEnum.Failure : SuccessEnum.Success;
        }
    }
}
