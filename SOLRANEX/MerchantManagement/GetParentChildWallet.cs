/*
 * Returns one page of parent/child wallet rows as a JSON string, the total row count, and the
 * bank's configured QR width and height for code tags. It can also save a CSV of the same page.
 * The export reads the rows back from the response's JSON rather than from a field, so
 * GetExportFile works only after Execute has set ListWallets.
 */
using System.Linq;
using System.Text;
using Common.Constants;
using Common.Message.MerchantMessages;
using Framework.Core;
using Framework.Definitions;
using Newtonsoft.Json;
using SOLRANEX.DBHelper;

namespace SOLRANEX.MerchantManagement
{
    /// <summary>
    /// The terminals whose code tags a merchant, its sub-merchants or a bank's merchants print, a page at a time
    /// (Merchant/GetParentChildWallet): ListWallets is the JSON of their ParentChildWallet rows.
    /// </summary>
    public class GetParentChildWallet : GetParentChildWallet<GetParentChildWalletReq, GetParentChildWalletRes>
    {
    }

    public class GetParentChildWallet<T, R> : TransformOperationBase<T, R>
        where T : GetParentChildWalletReq, new()
        where R : GetParentChildWalletRes, new()
    {
        public override string ReportFileName => "CodeTagsReport";

        protected override void Execute(T requestParameter, R responseParameter)
        {
            // The request's paging is used as sent, unlike the ZIP export, which clears it.
            var wallets = CodeTagDBHelper.GetParentChildWallet(requestParameter);
            responseParameter.ListWallets = JsonConvert.SerializeObject(wallets);
            // The total is read from the first row's TotalCount; an empty page gives 0.
            responseParameter.TotalCount = wallets.Count > 0 ? wallets.First().TotalCount : 0;
            responseParameter.CodeTagQRWidth = CodeTag.QRSize(ConfParameterConstants.CodeTagQRWidth, requestParameter.BankId);
            responseParameter.CodeTagQRHeight = CodeTag.QRSize(ConfParameterConstants.CodeTagQRHeight, requestParameter.BankId);
            // The CSV holds only the rows of this page, because it is built from ListWallets.
            if (requestParameter.IsForExport)
            {
                CallGetAndSaveExportFile(requestParameter, responseParameter);
            }
            responseParameter.Success = SuccessEnum.Success;
        }

        public override StringBuilder GetExportFile(T requestParameter, R responseParameter)
        {
            var file = new StringBuilder();
            file.AppendLine("Merchant ID,Merchant,Terminal ID,Tahweel wallet,mVisa account");
            // Deserialising restores the rows that Execute serialised just before.
            foreach (var wallet in JsonConvert.DeserializeObject<System.Collections.Generic.List<Common.DbPropertyLayer.ParentChildWallet>>(responseParameter.ListWallets))
            {
                // Only the merchant name is quoted, with inner quotes doubled: Ali "A" Shop
                // becomes "Ali ""A"" Shop", and a null name becomes an empty quoted field. A null
                // wallet or mVisa id is written as an empty field.
                file.AppendLine(string.Join(",", wallet.MerchantId.ToString("0"), "\"" + (wallet.MerchantName ?? "").Replace("\"", "\"\"") + "\"",
                    wallet.TerminalId.ToString("0"), wallet.WalletAccountId, wallet.mVisaAccountId));
            }
            return file;
        }
    }
}
