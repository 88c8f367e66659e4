/*
 * Searches the transfer-after-delivery records through MomoPayTransferAfterDeliveryStatusDbHelper
 * and returns them with the total count. An export request widens the search to every match and
 * turns the result into CSV through GetExportFile.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Common.Message.TransactionMessages;
using Framework.Core;
using Framework.Definitions;
using SOLRANEX.DBHelper;

namespace SOLRANEX.TransactionManagement
{
    /// <summary>
    /// Transaction/SearchTransferAfterDeliveryTransaction: the transfers to merchants after delivery of a bank's MoMo
    /// payments, by period, URN and payer mobile number (a page, or all as a CSV file).
    /// </summary>
    public class SearchTransferAfterDeliveryTransaction : SearchTransferAfterDeliveryTransaction<SearchTransferAfterDeliveryTransactionReq, SearchTransferAfterDeliveryTransactionRes>
    {
    }

    public class SearchTransferAfterDeliveryTransaction<T, R> : TransformOperationBase<T, R>
        where T : SearchTransferAfterDeliveryTransactionReq, new()
        where R : SearchTransferAfterDeliveryTransactionRes, new()
    {
        public override string ReportFileName => "TransferAfterDeliveryReport";

        protected override void Execute(T requestParameter, R responseParameter)
        {
            if (requestParameter.IsForExport)
            {
                // An export must hold every match, not one page. It starts at the first record and
                // allows int.MaxValue of them, and this is set before the search reads these
                // values.
                requestParameter.DisplayStart = 0;
                requestParameter.DisplayLength = int.MaxValue;
            }
            responseParameter.TransferAfterDeliveryList = MomoPayTransferAfterDeliveryStatusDbHelper.SearchTransferAfterDeliveryTransaction(requestParameter);
            // Total count comes from the first record returned; it is 0 when nothing matched.
            responseParameter.TotalCount = responseParameter.TransferAfterDeliveryList.Select(t => t.TotalCount).FirstOrDefault();
            if (requestParameter.IsForExport)
            {
                CallGetAndSaveExportFile(requestParameter, responseParameter);
            }
            responseParameter.Success = SuccessEnum.Success;
        }

        public override StringBuilder GetExportFile(T requestParameter, R responseParameter)
        {
            var file = new StringBuilder();
            file.AppendLine("Transaction,URN,Mobile,Transfer date,Status,Net amount,Refund amount,Settled");
            // A null list exports only the header line.
            foreach (var t in responseParameter.TransferAfterDeliveryList ?? new List<TransferAfterDeliveryTransaction>())
            {
                // Transfer dates are written as yyyy-MM-dd HH:mm:ss with a 24-hour clock; the
                // other values use their default ToString.
                file.AppendLine(string.Join(",", t.TransactionId, t.URN, t.MobileNumber, t.TransferDateTime.ToString("yyyy-MM-dd HH:mm:ss"),
                    t.Status, t.NetAmount, t.RefundAmount, t.IsSettled));
            }
            return file;
        }
    }
}
