/*
 * Resolves a bank MDR template id, either from the request or from the first merchant with the
 * given settlement id. It then loads that template's MDR rules and exceptional MDRs, and narrows
 * both to one channel when a terminal type is given.
 */
using System.Linq;
using Common.Message.MerchantMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.MerchantManagement
{
    /// <summary>
    /// Merchant/FetchMerchantMDRTemplate: the rules (one a channel) and exceptional MDRs of a bank MDR template, named by
    /// its id or by the merchant of the settlement id; of one terminal type when TerminalTypeId is given.
    /// </summary>
    public class FetchMerchantMDRTemplate : FetchMerchantMDRTemplate<FetchMerchantMDRTemplateReq, FetchMerchantMDRTemplateRes>
    {
    }

    public class FetchMerchantMDRTemplate<T, R> : TransformOperationBase<T, R>
        where T : FetchMerchantMDRTemplateReq, new()
        where R : FetchMerchantMDRTemplateRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            // A null template id counts as 0.
            var templateId = requestParameter.BankMDRTemplateId.GetValueOrDefault();
            // The settlement fallback is used only when no positive template id is given; if no
            // merchant or template is found, the id stays 0.
            if (templateId <= 0 && requestParameter.MerchantSettlementId > 0)
            {
                var merchant = MerchantDBHelper.GetAllMerchants().FirstOrDefault(m => m.SettlementId == requestParameter.MerchantSettlementId);
                templateId = merchant == null ? 0 : merchant.BankMDRTemplateId.GetValueOrDefault();
            }
            // Both lists are read with the resolved id even when it is 0.
            responseParameter.MerchantMDRExpTemplate = MDRTemplateDBHelper.GetMerchantMDRTemplateByBankMDRTemplateId(templateId);
            responseParameter.MerchantMDRExceptional = BankMDRExceptionalDBHelper.GetMerchantMDRExceptionalByBankMDRTemplateId(templateId);
            // Both lists are narrowed to the entries whose ChanelId equals the requested terminal
            // type.
            if (requestParameter.TerminalTypeId > 0)
            {
                responseParameter.MerchantMDRExpTemplate = responseParameter.MerchantMDRExpTemplate.Where(t => t.ChanelId == requestParameter.TerminalTypeId).ToList();
                responseParameter.MerchantMDRExceptional = responseParameter.MerchantMDRExceptional.Where(e => e.ChanelId == requestParameter.TerminalTypeId).ToList();
            }
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
