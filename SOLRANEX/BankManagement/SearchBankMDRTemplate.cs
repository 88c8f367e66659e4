/*
 * Searches bank MDR templates with the request's criteria and reports the result rows with a total
 * count.
 */
using Common.Message.BankMessages;
using Framework.Core;
using Framework.Definitions;
using Framework.Definitions.Transform;
using SOLRANEX.DBHelper;
using System.Linq;

namespace SOLRANEX.BankManagement
{
    public class SearchBankMDRTemplate : SearchBankMDRTemplate<SearchBankMDRTemplateReq, SearchBankMDRTemplateRes>
    {
    }
    public class SearchBankMDRTemplate<T, R> : TransformOperationBase<T, R> where T : SearchBankMDRTemplateReq, new() where R : SearchBankMDRTemplateRes, new()

    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            var totalCount = 0;
            responseParameter.BankMDRTemplates = BankMDRTemplateDBHelper.SearchBankMDRTemplate(requestParameter);
            // The total count comes from the first returned row's TotalCount. With no rows it
            // stays 0, for example when a search matches nothing.
            if (responseParameter.BankMDRTemplates.Count > 0)
                totalCount = responseParameter.BankMDRTemplates.First().TotalCount;
            responseParameter.TotalCount = totalCount;
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
