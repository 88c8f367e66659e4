/*
 * Loads one terminal by node id and adds display values resolved through separate lookups: bank
 * name, inventory serial, template name, application version number, the name of its digital QR
 * terminal, its status name and its primary merchant's name. Each lookup is null-tolerant, so a
 * missing related row leaves that field null instead of failing. Execute also decides whether the
 * terminal may be deleted and, when asked, attaches its merchant list.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message.TerminalMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.TerminalManagement
{
    public class FetchTerminal : FetchTerminal<FetchTerminalReq, FetchTerminalRes>
    {
    }

    /// <summary>
    /// A terminal with what its pages show of it: its bank, serial, template, application version, status and, when asked
    /// for, its merchants (the primary one named).
    /// </summary>
    public class FetchTerminal<T, R> : TransformOperationBase<T, R>
        where T : FetchTerminalReq, new()
        where R : FetchTerminalRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            var terminal = TerminalDBHelper.GetTerminal(requestParameter.NodeId);
            // Success is set before the null check, so an unknown node id gives a successful
            // response with no Terminal.
            responseParameter.Success = SuccessEnum.Success;
            if (terminal == null)
                return;

            responseParameter.Terminal = terminal;
            responseParameter.TerminalEmail = terminal.TerminalEmail;
            // The stored int is cast to the enum; a value outside the enum prints as the number.
            responseParameter.TerminalStatusName = ((TerminalStatus)terminal.Status).ToString();
            if (terminal.BankId.HasValue)
            {
                responseParameter.BankId = terminal.BankId.Value;
                responseParameter.BankName = BankDBHelper.GetBank(terminal.BankId.Value)?.Name;
            }
            responseParameter.TerminalSerial = InventoryTerminalDBHelper.GetInventoryTerminalByNodeId(terminal.NodeId)?.SerialNumber;
            if (terminal.TerminalTemplateId.HasValue)
                responseParameter.TerminalTemplateName = TerminalTemplateDBHelper.GetTerminalTemplate(terminal.TerminalTemplateId.Value)?.TemplateName;
            if (terminal.ApplicationVersionId.HasValue)
                responseParameter.AppName = ApplicationVersionsDBHelper.GetApplicationVersion(terminal.ApplicationVersionId.Value)?.VersionNo;
            if (terminal.DigQRNodeId.HasValue)
                responseParameter.DigiQRTerminalName = TerminalDBHelper.GetTerminal(terminal.DigQRNodeId.Value)?.Name;

            // A null list from the helper is replaced, so FirstOrDefault below cannot throw.
            var merchants = TerminalMerchantDBHelper.GetTerminalMerchantByNodeId(terminal.NodeId) ?? new List<TerminalMerchantDetails>();
            // If several merchants are flagged primary, the first in list order is used.
            var primary = merchants.FirstOrDefault(m => m.IsPrimary);
            var primaryMerchant = primary == null ? null : MerchantDBHelper.GetMerchant(primary.MerchantRefId);
            responseParameter.PrimaryMerchantName = primaryMerchant?.MerchantName;
            // A pay-link merchant's web terminal goes only with the merchant's pay link.
            responseParameter.CanBeDeleted = !(terminal.TerminalTypeId == (int)TerminalTypes.ECOMM_TERMINAL && primaryMerchant != null && primaryMerchant.IsPayLink);
            // Merchants are loaded in every case for the primary lookup; only returning the list
            // is optional.
            if (requestParameter.IncludeAllowedMerchants)
                responseParameter.TerminalMerchants = merchants;
        }
    }
}
