/*
 * Validates bulk terminal files in two passes that share ValidateRow. ValidateRow checks one JSON
 * row against the bank's terminals, merchants, stock and terminal types, and joins every error
 * found into one message. RecordFile, for the portal call, saves a master and one detail per row,
 * then queues a Pending bulk action unless no row passed. ValidateFile, for the worker call,
 * rechecks only the rows still marked Saving while the master is AwaitingResult, so a row that now
 * clashes with data saved since upload turns NotSaved.
 */
using System;
using System.Collections.Generic;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.TerminalMessages;
using Framework.Core;
using Framework.Definitions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SOLRANEX.BulkManager;
using SOLRANEX.DBHelper;

namespace SOLRANEX.TerminalManagement
{
    public class ValidateBulkTerminal : ValidateBulkTerminal<ValidateBulkTerminalReq, ValidateBulkTerminalRes>
    {
        /// <summary>
        /// The reasons a row of a bulk terminal file can't be deployed, or null when it can. A row deploys the terminal
        /// TerminalName to the bank's merchant CYDARELMerchantID (whose acquirer id, when given, is MerchantAcquiringID),
        /// with the acquirer's terminal id TerminalAcquiringID, from the bank's stock item TerminalSerial, of the type
        /// TerminalTypeId (or the stock item's).
        /// </summary>
        internal static string ValidateRow(JObject row, long bankId, HashSet<string> namesInFile, out Merchant merchant, out InventoryTerminal item)
        {
            // Every check runs even after one fails, so the message lists all of the row's
            // problems. Both out parameters must be assigned on every path, and they start null.
            var errors = new List<string>();
            merchant = null;
            item = null;
            var name = BulkFileRow.Cell(row, "TerminalName");
            // namesInFile.Add runs first and returns false for a name already met in this file,
            // using the caller's comparer. The database check runs only for a name new to the
            // file. A failing row still adds its name, so a later row with the same name also
            // fails.
            if (name == null)
                errors.Add("Terminal name is required.");
            else if (!namesInFile.Add(name) || TerminalDBHelper.IsExistTerminalByTerminalName(name, bankId))
                errors.Add("Terminal name already exists.");

            decimal merchantId;
            var merchantCell = BulkFileRow.Cell(row, "CYDARELMerchantID");
            if (merchantCell == null)
                errors.Add("Merchant ID is required.");
            else if (!decimal.TryParse(merchantCell, out merchantId) || (merchant = MerchantDBHelper.GetMerchantByMerchantId(merchantId)) == null || merchant.BankId != bankId)
                errors.Add("Merchant ID is not a merchant of the bank.");
            var acquiring = BulkFileRow.Cell(row, "MerchantAcquiringID");
            // This check runs only when a merchant was found and the cell is given, and the
            // comparison ignores case.
            if (merchant != null && acquiring != null && !string.Equals(acquiring, merchant.AcquirerId, StringComparison.OrdinalIgnoreCase))
                errors.Add("Merchant acquiring ID is not the merchant's.");

            var serial = BulkFileRow.Cell(row, "TerminalSerial");
            if (serial != null)
            {
                item = InventoryTerminalDBHelper.GetInventoryTerminalBySerialNumber(serial);
                // The stock item must exist, belong to the bank and not yet be linked to a
                // terminal node. Otherwise item is reset to null, so a failing serial returns no
                // item.
                if (item == null || item.BankId != bankId || item.TerminalNodeId.HasValue)
                {
                    errors.Add("Terminal serial is not in the bank's stock.");
                    item = null;
                }
            }
            int typeId;
            var typeCell = BulkFileRow.Cell(row, "TerminalTypeId");
            // The type may be left out only when a valid stock item was found. A given type must
            // parse and exist even when an item is present. Example: no type cell with a bad
            // serial gives both the serial error and the type error.
            if (typeCell == null && item == null)
                errors.Add("Terminal type is required.");
            else if (typeCell != null && (!int.TryParse(typeCell, out typeId) || TerminalTypeDBHelper.GetTerminalType(typeId, null) == null))
                errors.Add("Terminal type is not valid.");

            var acquirerTerminalId = BulkFileRow.Cell(row, "TerminalAcquiringID");
            // This matches only against terminals already saved in the bank.
            if (acquirerTerminalId != null && TerminalDBHelper.GetTerminalByAcquirerTerminalId(acquirerTerminalId, bankId) != null)
                errors.Add("Terminal acquiring ID already exists.");
            // A null result means the row is valid. Example: a row with no name and no merchant id
            // gives "Terminal name is required. Merchant ID is required."
            return errors.Count == 0 ? null : string.Join(" ", errors);
        }
    }

    /// <summary>
    /// From the portal: records an uploaded bulk terminal file and its rows, each validated, and queues the file for the
    /// bulk worker. From the bulk worker (BulkTerminalMasterId): validates again each row of a valid file not saved yet.
    /// </summary>
    public class ValidateBulkTerminal<T, R> : TransformOperationBase<T, R>
        where T : ValidateBulkTerminalReq, new()
        where R : ValidateBulkTerminalRes, new()
    {
        protected override void ValidateRequest(T requestParameter)
        {
            // A portal call needs the terminals text and a positive bank id; a worker call needs
            // only the master id.
            if (requestParameter.IsFromPortal ? string.IsNullOrWhiteSpace(requestParameter.Terminals) || requestParameter.BankId <= 0
                                              : !requestParameter.BulkTerminalMasterId.HasValue)
            {
                throw new SOLRANEXSystemException(MwServerConstants.InvalidRequest);
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            // The flag picks the pass, and both passes return the master's id.
            responseParameter.BulkTerminalMasterId = requestParameter.IsFromPortal
                ? RecordFile(requestParameter)
                : ValidateFile(requestParameter.BulkTerminalMasterId.Value);
            responseParameter.Success = SuccessEnum.Success;
        }

        private static long RecordFile(T requestParameter)
        {
            // TerminalCount counts every parsed row, including those that fail validation.
            var rows = BulkFileRow.Parse(requestParameter.Terminals);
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
            // The master is saved first to obtain the Id that every detail row references.
            master.Id = BulkTerminalMasterDBHelper.SaveBulkTerminalMaster(master);
            // One set serves the whole file so repeated names across rows are caught. It ignores
            // case, so T1 and t1 clash.
            var namesInFile = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var valid = 0;
            for (int i = 0; i < rows.Count; i++)
            {
                Merchant merchant;
                InventoryTerminal item;
                var message = ValidateBulkTerminal.ValidateRow(rows[i], requestParameter.BankId, namesInFile, out merchant, out item);
                // The valid count decides below whether the file is queued at all.
                valid += message == null ? 1 : 0;
                // Valid rows are stored as Saving with a null message, and failing rows as
                // NotSaved with theirs. RowNum is the 1-based position in the file, and
                // TerminalObj is the row as compact JSON, which ValidateFile later parses back.
                BulkTerminalDetailsDBHelper.SaveBulkTerminalDetails(new BulkTerminalDetails
                {
                    BulkTerminalMasterId = master.Id,
                    TerminalObj = rows[i].ToString(Formatting.None),
                    ValidationMessage = message,
                    RecordStatus = (int)(message == null ? TerminalStatus.Saving : TerminalStatus.NotSaved),
                    CreateDate = DateTime.Now,
                    RowNum = i + 1
                });
            }
            // When no row passed, the master is set to Error and no bulk action is created for it.
            if (valid == 0)
            {
                master.Status = (int)BulkApprovalMasterStatus.Error;
                BulkTerminalMasterDBHelper.SaveBulkTerminalMaster(master);
                return master.Id;
            }
            // Otherwise the master stays AwaitingResult and gets a Pending bulk action. That is
            // the action StopSaveBulkTerminal looks up and fails.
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
            // Any status other than AwaitingResult returns the id without work, so a repeated
            // worker call on a file already handled changes nothing.
            if (master.Status != (int)BulkApprovalMasterStatus.AwaitingResult)
            {
                return master.Id;
            }
            // A fresh name set is built here, filled only by the rows rechecked below. Of two rows
            // sharing a name, the first one met keeps it.
            var namesInFile = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var detail in BulkTerminalDetailsDBHelper.GetBulkTerminalDetails(null, bulkTerminalMasterId))
            {
                // Rows already NotSaved from upload are skipped, keep their message, and never
                // enter namesInFile.
                if (detail.RecordStatus != (int)TerminalStatus.Saving)
                {
                    continue;
                }
                Merchant merchant;
                InventoryTerminal item;
                // A null BankId on the master becomes 0 through GetValueOrDefault.
                detail.ValidationMessage = ValidateBulkTerminal.ValidateRow(JObject.Parse(detail.TerminalObj), master.BankId.GetValueOrDefault(), namesInFile, out merchant, out item);
                // A row that now fails turns NotSaved. A row still valid stays Saving and its
                // message is cleared to null.
                detail.RecordStatus = (int)(detail.ValidationMessage == null ? TerminalStatus.Saving : TerminalStatus.NotSaved);
                detail.UpdateDate = DateTime.Now;
                BulkTerminalDetailsDBHelper.SaveBulkTerminalDetails(detail);
            }
            return master.Id;
        }
    }
}
