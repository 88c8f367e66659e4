/*
 * Builds one ZIP of code-tag PDFs for every terminal the parent/child wallet search returns,
 * writes it to the export folder and returns only its file name. Each search row is turned into a
 * code-tag response by CodeTag.Fill, rendered by CodeTag.Pdf and streamed into its own archive
 * entry.
 */
using System;
using System.IO;
using System.IO.Compression;
using Common.Exceptions;
using Common.Message.MerchantMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.MerchantManagement
{
    /// <summary>
    /// The code tags of all the terminals GetParentChildWallet lists (Merchant/GetAllBraroNiaCode): one PDF each,
    /// {merchant id}_{terminal id}.pdf, in a ZIP file of the export folder (ExportFileUrl); unthemed without the bank's logo.
    /// </summary>
    public class GetAllBraroNiaCode : GetAllBraroNiaCode<GetParentChildWalletReq, GetAllBraroNiaCodeRes>
    {
    }

    public class GetAllBraroNiaCode<T, R> : TransformOperationBase<T, R>
        where T : GetParentChildWalletReq, new()
        where R : GetAllBraroNiaCodeRes, new()
    {
        protected override void Execute(T requestParameter, R responseParameter)
        {
            // The caller's paging values are replaced with zeros before the search, so whatever
            // page the grid sent does not shape the rows read here.
            requestParameter.DisplayStart = 0;
            requestParameter.DisplayLength = 0;
            var wallets = CodeTagDBHelper.GetParentChildWallet(requestParameter);
            // An empty result ends the call before any archive is created, so no empty ZIP is left
            // in the export folder.
            if (wallets.Count == 0)
            {
                throw new DataNotFoundException("No terminals found");
            }

            // The name holds the user id, or 0 when CurrentUserId is null, and the local time to
            // the millisecond; for example, user 12 gives CodeTags_12_ followed by the
            // yyyyMMddHHmmssfff stamp and .zip.
            string fileName = string.Format("CodeTags_{0}_{1:yyyyMMddHHmmssfff}.zip", requestParameter.CurrentUserId.GetValueOrDefault(), DateTime.Now);
            // The archive's central directory is written when the using block disposes it, so the
            // file is a readable ZIP only after the loop ends.
            using (var zip = ZipFile.Open(Path.Combine(ExportFolder(), fileName), ZipArchiveMode.Create))
            {
                foreach (var wallet in wallets)
                {
                    var code = new GetBraroNiaCodeRes();
                    CodeTag.Fill(code, wallet);
                    // The entry name is the filled MerchantId, an underscore and the terminal id
                    // without decimals; for example, merchant 1001 and terminal 55 give
                    // 1001_55.pdf.
                    var entry = zip.CreateEntry(code.MerchantId + "_" + wallet.TerminalId.ToString("0") + ".pdf");
                    using (var stream = entry.Open())
                    {
                        // A null IsUnThemedEnabled counts as false, so the themed PDF is the
                        // default.
                        var pdf = CodeTag.Pdf(code, wallet.TerminalId, requestParameter.IsUnThemedEnabled.GetValueOrDefault());
                        stream.Write(pdf, 0, pdf.Length);
                    }
                }
            }
            // Only the bare file name is returned, not the path it was written to.
            responseParameter.ExportFileUrl = fileName;
            // The count is the number of PDFs placed in the archive.
            responseParameter.TotalCount = wallets.Count;
            responseParameter.Success = SuccessEnum.Success;
        }
    }
}
