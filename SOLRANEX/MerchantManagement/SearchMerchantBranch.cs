/*
 * Searches merchant branches and, for an export request, writes the results as a CSV report named
 * MerchantBranchesReport. The total comes from the first returned row, and GetExportFile builds
 * one line per branch from the page already on the response.
 */
using System.Linq;
using System.Text;
using Common.Message.MerchantMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;
using SOLRANEX.Utilities;

namespace SOLRANEX.MerchantManagement
{
    /// <summary>Merchant/SearchMerchantBranch: a page of the merchants' branches the request names, or all of them as a CSV export.</summary>
    public class SearchMerchantBranch : SearchMerchantBranch<SearchMerchantBranchReq, SearchMerchantBranchRes>
    {
    }

    public class SearchMerchantBranch<T, R> : TransformOperationBase<T, R>
        where T : SearchMerchantBranchReq, new()
        where R : SearchMerchantBranchRes, new()
    {
        public override string ReportFileName => "MerchantBranchesReport";

        protected override void Execute(T requestParameter, R responseParameter)
        {
            responseParameter.MerchantBranches = MerchantBranchDBHelper.SearchMerchantBranches(requestParameter);
            // An empty result gives zero.
            responseParameter.TotalCount = responseParameter.MerchantBranches.Count > 0 ? responseParameter.MerchantBranches.First().TotalCount : 0;
            if (requestParameter.IsForExport)
            {
                CallGetAndSaveExportFile(requestParameter, responseParameter);
            }
            responseParameter.Success = SuccessEnum.Success;
        }

        public override StringBuilder GetExportFile(T requestParameter, R responseParameter)
        {
            var exportFile = new StringBuilder();
            // Text fields go through UnicodeSpecialCharacters; the deleted flag and the two dates
            // use their default text.
            exportFile.AppendLine("Code,Name,Merchant,Address,Deleted,Create Date,Update Date");
            foreach (var b in responseParameter.MerchantBranches)
            {
                exportFile.AppendLine(string.Join(",", b.Code.UnicodeSpecialCharacters(), b.Name.UnicodeSpecialCharacters(),
                    b.MerchantName.UnicodeSpecialCharacters(), b.Address.UnicodeSpecialCharacters(), b.IsDeleted, b.InsertionDate, b.UpdateDate));
            }
            return exportFile;
        }
    }
}
