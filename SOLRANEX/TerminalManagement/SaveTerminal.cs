/*
 * Updates an existing deployed terminal from the edit page and, unless it is deleted, saves the
 * merchants it serves. Validation loads the stored terminal by NodeId and refuses an acquirer
 * terminal ID already used by another terminal of the same bank. Execute copies the editable
 * fields onto that stored record and saves it. Fields not copied keep their stored values.
 */
using Common.Constants;
using Common.Exceptions;
using Common.Message.TerminalMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.TerminalManagement
{
    public class SaveTerminal : SaveTerminal<SaveTerminalReq, SaveTerminalRes>
    {
    }

    /// <summary>
    /// Saves what the edit page changes of a deployed terminal (or deletes it), and the merchants it serves. Its ID,
    /// bank, type, template, configuration and update state stay as they are.
    /// </summary>
    public class SaveTerminal<T, R> : TransformOperationBase<T, R>
        where T : SaveTerminalReq, new()
        where R : SaveTerminalRes, new()
    {
        /// <summary>
        /// Loaded in ValidateRequest and updated by Execute; the save always writes this stored
        /// record, never the posted object.
        /// </summary>
        private Common.DbPropertyLayer.Terminal stored;

        protected override void ValidateRequest(T requestParameter)
        {
            if (requestParameter.Terminal == null || requestParameter.Terminal.NodeId <= 0)
                throw new SOLRANEXBusinessException(BusinessExceptionConstants.InvalidRequest);
            stored = TerminalDBHelper.GetTerminal(requestParameter.Terminal.NodeId);
            if (stored == null)
                throw new SOLRANEXBusinessException("The terminal does not exist");
            var acquirerTerminalId = requestParameter.Terminal.AcquirerTerminalId;
            if (!requestParameter.Terminal.IsDeleted && !string.IsNullOrWhiteSpace(acquirerTerminalId))
            {
                // The lookup is scoped to the stored terminal's bank (0 when it has none). A match
                // on the terminal itself is allowed.
                var other = TerminalDBHelper.GetTerminalByAcquirerTerminalId(acquirerTerminalId, stored.BankId.GetValueOrDefault());
                if (other != null && other.NodeId != stored.NodeId)
                    throw new SOLRANEXBusinessException(TerminalConfiguration.AcquirerTerminalIdExists);
            }
        }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            var edited = requestParameter.Terminal;
            stored.Name = edited.Name;
            // A status of 0 or below leaves the stored status unchanged; all the other copied
            // fields take the posted value even when it is empty.
            stored.Status = edited.Status > 0 ? edited.Status : stored.Status;
            stored.AcquirerTerminalId = edited.AcquirerTerminalId;
            stored.TerminalEmail = edited.TerminalEmail;
            stored.IsCard = edited.IsCard;
            stored.IsTahweel = edited.IsTahweel;
            stored.IsMVisa = edited.IsMVisa;
            stored.SuspendmVisa = edited.SuspendmVisa;
            stored.SuspendTahweel = edited.SuspendTahweel;
            stored.DigQRNodeId = edited.DigQRNodeId;
            stored.mVisaAccountId = edited.mVisaAccountId;
            stored.WT_Domain = edited.WT_Domain;
            stored.WT_PublicKey = edited.WT_PublicKey;
            stored.WT_HostRefId = edited.WT_HostRefId;
            stored.AllowRefund = edited.AllowRefund;
            stored.EnableMoto = edited.EnableMoto;
            stored.TerminalGroup = edited.TerminalGroup;
            stored.Lang = edited.Lang;
            stored.Lat = edited.Lat;
            stored.IsDeleted = edited.IsDeleted;
            TerminalDBHelper.SaveTerminal(stored);
            // Merchants are saved only for a terminal that is not deleted and has a positive
            // primary merchant reference; otherwise its merchant links are not changed.
            if (!stored.IsDeleted && requestParameter.PrimaryMerchantRefId > 0)
            {
                TerminalConfiguration.SaveMerchants(stored.NodeId, requestParameter.PrimaryMerchantRefId, requestParameter.AllowedMerchants,
                    requestParameter.MerchantsBranch);
            }
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
