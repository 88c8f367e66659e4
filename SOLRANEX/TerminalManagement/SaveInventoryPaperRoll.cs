/*
 * Adds, edits, deletes or changes the quantity of a paper-roll stock record, and then adds one
 * history row for the action. Validation rejects a missing record, reports all missing required
 * fields together and refuses a negative quantity. Execute saves the record and uses the ID it
 * gets back to link the history row.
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
    public class SaveInventoryPaperRoll : SaveInventoryPaperRoll<SaveInventoryPaperRollReq, SaveInventoryPaperRollRes>
    {
    }

    /// <summary>
    /// Terminal/SaveInventoryPaperRoll: adds, edits or (IsDeleted) deletes a paper-roll stock, or adds to or deducts from
    /// its quantity (TrxType Add / Deduct, with the quantity added or deducted and the reason), and writes that to its
    /// history. Its location and bank are required, and its quantity can't go below zero.
    /// </summary>
    public class SaveInventoryPaperRoll<T, R> : TransformOperationBase<T, R>
        where T : SaveInventoryPaperRollReq, new()
        where R : SaveInventoryPaperRollRes, new()
    {
        protected override void ValidateRequest(T requestParameter)
        {
            var paperRoll = requestParameter.InventPaperRoll;
            if (paperRoll == null)
                throw new SOLRANEXBusinessException(BusinessExceptionConstants.InvalidRequest);
            // Missing fields are collected so that one message names them all, e.g.
            // "<required-fields text>: Location, Bank".
            var missing = new List<string>();
            if (string.IsNullOrWhiteSpace(paperRoll.Location))
                missing.Add("Location");
            if (paperRoll.BankId.GetValueOrDefault() <= 0)
                missing.Add("Bank");
            if (missing.Count > 0)
                throw new SOLRANEXBusinessException(MwServerConstants.RequestFieldsRequiredError + ": " + string.Join(", ", missing));
            // Checked after the required fields, so a record with missing fields and a negative
            // quantity only reports the missing fields.
            if (paperRoll.Qty < 0)
                throw new SOLRANEXBusinessException(MwServerConstants.QuantityBelowZero);
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            var paperRoll = requestParameter.InventPaperRoll;
            // The save returns the record's ID; a result of 0 or below is reported as
            // DataNotFoundException and no history is written.
            var id = InventoryItems_PaperRollDBHelper.SaveInventoryItems_PaperRoll(paperRoll);
            if (id <= 0)
                throw new DataNotFoundException();
            // The user is the request's UserId when it is positive, otherwise CurrentUserId, and 0
            // when both are absent. Qty is the amount added or deducted, not the new stock level.
            InventoryItems_PaperRollHistoryDBHelper.SaveInventoryItems_PaperRollHistory(new InventoryItemsPaperRollHistory
            {
                ActionDate = DateTime.Now,
                UserId = requestParameter.UserId > 0 ? requestParameter.UserId : requestParameter.CurrentUserId.GetValueOrDefault(),
                Qty = requestParameter.AddedDeductedQty,
                TrxType = requestParameter.TrxType ?? (paperRoll.Id <= 0 ? "New" : paperRoll.IsDeleted ? "Delete" : "Edit"),
                Reason = requestParameter.HistoryReason,
                Inventory_PaperRoll_Id = id
            });
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
