using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Common.Message.MerchantMessages;
using Framework.Core;
using Framework.Definitions;
using Newtonsoft.Json;
using SOLRANEX.DBHelper;
using SOLRANEX.Utilities;

namespace SOLRANEX.MerchantManagement
{
    /// <summary>
    /// Merchant/GetParentChildWallet: a page of the merchants whose code tags the request names (a merchant, with its
    /// sub-merchants when WithChild; a bank; a terminal; a creation period), as a JSON list of their code tags.
    /// </summary>
    public class GetParentChildWallet : GetParentChildWallet<GetParentChildWalletReq, GetParentChildWalletRes>
    {
        /// <summary>The code tags of the merchants the request names (all of them: paging is the caller's).</summary>
        internal static List<object> CodeTags(GetParentChildWalletReq request, out int totalCount)
        {
            var merchants = MerchantDBHelper.SearchMerchants(new SearchMerchantReq
            {
                BankId = request.BankId.GetValueOrDefault(),
                TerminalNodeId = request.NodeId,
                CreationDateFrom = request.MerchantCreationDateFrom,
                CreationDateTo = request.MerchantCreationDateTo,
                IsDeleted = false,
                DisplayLength = int.MaxValue
            }).Select(m => MerchantDBHelper.GetMerchant(m.MerchantRefId))
              .Where(m => m != null && (!(request.MerchantRefId > 0) || m.MerchantRefId == request.MerchantRefId
                  || (request.WithChild && (m.MerchantParentId == request.MerchantRefId || m.AggregatorId == request.MerchantRefId))))
              .ToList();
            totalCount = merchants.Count;
            return merchants.Select(m =>
            {
                var mVisaAccountId = GetBraroNiaCode.MVisaAccountId(m);
                return (object)new
                {
                    m.MerchantRefId,
                    MerchantId = m.MerchantId.ToString("0", CultureInfo.InvariantCulture),
                    m.MerchantName,
                    m.WalletAccountId,
                    m.mVisaAccountId,
                    mVisaMerchantId = mVisaAccountId,
                    ISOQR = GetBraroNiaCode.ComposeStaticQR(m, mVisaAccountId)
                };
            }).ToList();
        }
    }

    public class GetParentChildWallet<T, R> : TransformOperationBase<T, R>
        where T : GetParentChildWalletReq, new()
        where R : GetParentChildWalletRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            int totalCount;
            var codeTags = GetParentChildWallet.CodeTags(requestParameter, out totalCount)
                .Skip(System.Math.Max(requestParameter.DisplayStart, 0))
                .Take(requestParameter.DisplayLength > 0 ? requestParameter.DisplayLength : int.MaxValue);
            responseParameter.ListWallets = JsonConvert.SerializeObject(codeTags);
            responseParameter.TotalCount = totalCount;
            responseParameter.CodeTagQRHeight = responseParameter.CodeTagQRWidth = GetBraroNiaCode.CodeTagQRSize;
            responseParameter.Success = SuccessEnum.Success;
        }
    }

    /// <summary>Merchant/GetAllBraroNiaCode: the CSV export of all the code tags GetParentChildWallet would list.</summary>
    public class GetAllBraroNiaCode : GetAllBraroNiaCode<GetParentChildWalletReq, GetAllBraroNiaCodeRes>
    {
    }

    public class GetAllBraroNiaCode<T, R> : TransformOperationBase<T, R>
        where T : GetParentChildWalletReq, new()
        where R : GetAllBraroNiaCodeRes, new()
    {
        private List<object> codeTags;

        public override string ReportFileName => "CodeTagsReport";

        protected override void Execute(T requestParameter, R responseParameter)
        {
            int totalCount;
            codeTags = GetParentChildWallet.CodeTags(requestParameter, out totalCount);
            responseParameter.TotalCount = totalCount;
            CallGetAndSaveExportFile(requestParameter, responseParameter);
            responseParameter.Success = SuccessEnum.Success;
        }

        public override StringBuilder GetExportFile(T requestParameter, R responseParameter)
        {
            var exportFile = new StringBuilder();
            exportFile.AppendLine("Merchant ID,Merchant Name,mVisa Account,QR");
            foreach (dynamic tag in codeTags)
            {
                exportFile.AppendLine(string.Join(",", (string)tag.MerchantId, ((string)tag.MerchantName).UnicodeSpecialCharacters(),
                    (string)tag.mVisaMerchantId, ((string)tag.ISOQR).UnicodeSpecialCharacters()));
            }
            return exportFile;
        }
    }
}
