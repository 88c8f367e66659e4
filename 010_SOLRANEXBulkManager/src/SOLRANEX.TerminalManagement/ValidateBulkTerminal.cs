using System;
using System.Collections.Generic;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.TerminalMessages;
using Framework.Core;
using Framework.Definitions;
using Newtonsoft.Json;
using SOLRANEX.DBHelper;

namespace SOLRANEX.TerminalManagement
{
    public class ValidateBulkTerminal : ValidateBulkTerminal<ValidateBulkTerminalReq, ValidateBulkTerminalRes>
    {
    }

    /// <summary>
    /// From the portal: records an uploaded bulk terminal file and its rows, and queues it for the bulk worker.
    /// From the bulk worker (BulkTerminalMasterId): validates each row not saved yet and writes its validation message.
    /// </summary>
    public class ValidateBulkTerminal<T, R> : TransformOperationBase<T, R>
        where T : ValidateBulkTerminalReq, new()
        where R : ValidateBulkTerminalRes, new()
    {
        protected override void ValidateRequest(T requestParameter)
        {
            if (requestParameter.IsFromPortal ? string.IsNullOrWhiteSpace(requestParameter.Terminals) || requestParameter.BankId <= 0
                                              : !requestParameter.BulkTerminalMasterId.HasValue)
            {
                throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest);
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            responseParameter.BulkTerminalMasterId = requestParameter.IsFromPortal
                ? RecordFile(requestParameter)
                : ValidateFile(requestParameter.BulkTerminalMasterId.Value);
            responseParameter.Success = SuccessEnum.Success;
        }

        private static long RecordFile(T requestParameter)
        {
            var rows = BulkTerminalRow.Parse(requestParameter.Terminals);
            var master = new BulkTerminalMaster
            {
                FileName = requestParameter.FileName,
                FilePath = requestParameter.FilePath,
                Status = (int)BulkApprovalMasterStatus.AwaitingResult,
                CreateDate = DateTime.Now,
                UserId = requestParameter.CurrentUserId.GetValueOrDefault(),
                BankId = requestParameter.BankId,
                TerminalCount = rows.Count
            };
            master.Id = BulkTerminalMasterDBHelper.SaveBulkTerminalMaster(master);
            for (int i = 0; i < rows.Count; i++)
            {
                BulkTerminalDetailsDBHelper.SaveBulkTerminalDetails(new BulkTerminalDetails
                {
                    BulkTerminalMasterId = master.Id,
                    TerminalObj = rows[i].ToString(Formatting.None),
                    RecordStatus = (int)BulkApprovalDetailsStatus.Saving,
                    CreateDate = DateTime.Now,
                    RowNum = i + 1
                });
            }
            BulkActionsDBHelper.SaveBulkActions(new BulkActions
            {
                BulkTerminalMasterId = master.Id,
                CreationDate = DateTime.Now,
                StatusId = (int)BulkActionStatus.Pending,
                OnSpot = false
            });
            return master.Id;
        }

        private static long ValidateFile(long bulkTerminalMasterId)
        {
            var master = BulkTerminalMasterDBHelper.GetBulkTerminalMaster(bulkTerminalMasterId);
            if (master == null)
            {
                throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest);
            }
            var namesInFile = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var detail in BulkTerminalDetailsDBHelper.GetBulkTerminalDetails(null, bulkTerminalMasterId))
            {
                if (detail.RecordStatus == (int)BulkApprovalDetailsStatus.Saved)
                {
                    continue;
                }
                detail.ValidationMessage = ValidateRow(detail.TerminalObj, master.BankId.GetValueOrDefault(), namesInFile);
                detail.RecordStatus = detail.ValidationMessage == null ? (int)BulkApprovalDetailsStatus.Saving : (int)BulkApprovalDetailsStatus.Error;
                detail.UpdateDate = DateTime.Now;
                BulkTerminalDetailsDBHelper.SaveBulkTerminalDetails(detail);
            }
            return master.Id;
        }

        /// <summary>The reasons the row can't be saved, or null when it can.</summary>
        private static string ValidateRow(string terminalObj, long bankId, HashSet<string> namesInFile)
        {
            Terminal terminal;
            try
            {
                terminal = BulkTerminalRow.ToTerminal(terminalObj);
            }
            catch (Exception)
            {
                return "Invalid data format.";
            }
            var errors = new List<string>();
            if (string.IsNullOrWhiteSpace(terminal.Name))
            {
                errors.Add("Terminal name is required.");
            }
            else if (!namesInFile.Add(terminal.Name.Trim()) || TerminalDBHelper.IsExistTerminalByTerminalName(terminal.Name.Trim(), bankId))
            {
                errors.Add("Terminal name already exists.");
            }
            if (!terminal.TerminalTypeId.HasValue || TerminalTypeDBHelper.GetTerminalType(terminal.TerminalTypeId.Value, null) == null)
            {
                errors.Add("Terminal type is not valid.");
            }
            if (terminal.TerminalId > 0 && TerminalDBHelper.IsExistTerminalByTerminalId(terminal.TerminalId))
            {
                errors.Add("Terminal Id already exists.");
            }
            return errors.Count == 0 ? null : string.Join(" ", errors);
        }
    }
}
