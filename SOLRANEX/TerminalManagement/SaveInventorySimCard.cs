/*
 * Adds, edits or deletes a SIM card inventory record after checking its required fields and that
 * no other card has the same serial number. Validation collects every missing field into one
 * message before the duplicate check runs. Execute saves the record and treats a non-positive
 * returned ID as not found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Constants;
using Common.Exceptions;
using Common.Message.TerminalMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.TerminalManagement
{
    public class SaveInventorySimCard : SaveInventorySimCard<SaveInventorySimCardReq, SaveInventorySimCardRes>
    {
    }

    /// <summary>
    /// Terminal/SaveInventorySimCard: adds, edits or (IsDeleted) deletes a SIM card. Its serial number and bank are
    /// required, and the serial number is its own.
    /// </summary>
    public class SaveInventorySimCard<T, R> : TransformOperationBase<T, R>
        where T : SaveInventorySimCardReq, new()
        where R : SaveInventorySimCardRes, new()
    {
        protected override void ValidateRequest(T requestParameter)
        {
            var simCard = requestParameter.InventSimCard;
            if (simCard == null)
                throw new SOLRANEXBusinessException(BusinessExceptionConstants.InvalidRequest);
            // Every missing field is named in a single message, e.g. "<required-fields text>:
            // Serial number, Bank".
            var missing = new List<string>();
            if (string.IsNullOrWhiteSpace(simCard.SerialNumber))
                missing.Add("Serial number");
            if (simCard.BankId.GetValueOrDefault() <= 0)
                missing.Add("Bank");
            if (missing.Count > 0)
                throw new SOLRANEXBusinessException(MwServerConstants.RequestFieldsRequiredError + ": " + string.Join(", ", missing));
            // A deletion skips the uniqueness check. Otherwise every card is loaded and compared,
            // ignoring case, with the trimmed serial number. The card's own Id is excluded, so an
            // edit that keeps its number passes.
            if (!simCard.IsDeleted && InventorySIMCardDBHelper.GetAllInventorySIMCards().Any(c => c.Id != simCard.Id
                    && string.Equals(c.SerialNumber, simCard.SerialNumber.Trim(), StringComparison.OrdinalIgnoreCase)))
                throw new SOLRANEXBusinessException(MwServerConstants.SerialNumberAlreadyExist);
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            // A returned ID of 0 or below is reported as DataNotFoundException.
            if (InventorySIMCardDBHelper.SaveInventorySIMCard(requestParameter.InventSimCard) <= 0)
                throw new DataNotFoundException();
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
