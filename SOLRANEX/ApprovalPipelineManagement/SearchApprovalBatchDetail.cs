/*
 * Loads one approval batch and a page of its transaction details for a grid or a CSV export.
 * Execute works on a pool task: it reads the batch header, the detail rows and their total count,
 * and, for an approved batch, also builds a JSON list of the transactions that the batch settled
 * or marked suspect. Export requests pass the response to CallGetAndSaveExportFile without being
 * awaited, while grid requests wait. GetExportFile formats the detail rows' amounts with the
 * decimalFraction field.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using SOLRANEX.Utilities;
using ComDB = Common.DbPropertyLayer;
using CommonConstants = Common.Constants;
using CommonMessages = Common.Message;
using CommonMessageTransTypes = Common.Message.ApprovalPipelineMessages;
using DBHelper = SOLRANEX.DBHelper;
using ExceptionMessages = Common.Exceptions;
using Framework.Core;
using Framework.Definitions;
using Framework.Definitions.Transform;
using Hangfire;
using Newtonsoft.Json;

namespace SOLRANEX.ApprovalPipelineManagement
{
    public class SearchApprovalBatchDetail<T, R> : TransformOperationBase<T, R>
        where T : CommonMessageTransTypes.SearchApprovalBatchDetailReq, new()
        where R : CommonMessageTransTypes.SearchApprovalBatchDetailRes, new()
    {
        /// <summary>
        /// Shared by Execute, which copies it into the response, and GetExportFile, which uses it
        /// to scale and format amounts; it holds 2 here.
        /// </summary>
        private int decimalFraction = 2;

        public override string ReportFileName => "ApprovalBatchDetailReport";       

        protected override void Execute(T requestParameter, R responseParameter)
        {
            Task task = Task.Run(() =>
            {
                int totalCount = 0;
                responseParameter.ApprovalBatch = DBHelper.ApprovalBatchDBHelper.GetApprovalBatch(requestParameter.BatchId);
                responseParameter.ApprovalBatchDetail = DBHelper.ApprovalBatchDetailDBHelper.SearchApprovalBatchDetail(requestParameter);                
                if (responseParameter.ApprovalBatchDetail != null && responseParameter.ApprovalBatchDetail.Any())
                {
                    totalCount = responseParameter.ApprovalBatchDetail.First().TotalCount;

                    // For an approved batch the detail search is repeated from offset 0 with no
                    // length limit, and rows are kept when they are settled in a settle batch or
                    // suspect in a non-settle batch; TxnIdsList becomes a JSON array of TxnId and
                    // IsWithdrawal pairs. The first search already ran, so the paged
                    // ApprovalBatchDetail keeps the caller's page.
                    if (responseParameter.ApprovalBatch.Status == (int)CommonConstants.ApprovalBatchStatus.Approved)
                    {
                        requestParameter.DisplayLength = Int32.MaxValue;
                        requestParameter.DisplayStart = 0;
                        responseParameter.TxnIdsList = JsonConvert
                            .SerializeObject(DBHelper.ApprovalBatchDetailDBHelper.SearchApprovalBatchDetail(requestParameter)
                            .Where(s => (s.IsSettled && responseParameter.ApprovalBatch.IsSettle) || (s.IsSuspect && !responseParameter.ApprovalBatch.IsSettle))
                            .Select(s => new
                            {
                                TxnId = s.TxnId,
                                IsWithdrawal = s.IsWithdrawal
                            }));
                    }
                }

                responseParameter.TotalCount = totalCount;
                responseParameter.DecimalFraction = decimalFraction;
                if (requestParameter.IsForExport)
                {
                    CallGetAndSaveExportFile(requestParameter, responseParameter);
                }
            });
            // Only grid requests wait; export requests return with Success while the task still
            // runs.
            if (!requestParameter.IsForExport)
            {
                task.Wait();
            }
            responseParameter.Success = SuccessEnum.Success;
        }
        public override StringBuilder GetExportFile(T requestParameter, R responseParameter)
        {
            // With decimalFraction 2 the format is N2, so a converted amount of 1234.5 prints as
            // 1,234.50 under a culture that groups with commas; each amount is quoted because of
            // such separators.
            string numberFormat = "N" + decimalFraction.ToString();

            var csvData = responseParameter.ApprovalBatchDetail.Select(b => new
            {
                TxnId = b.TxnId,
                Merchant = b.MerchantId + " " + b.MerchantName,
                Terminal = b.TerminalId,
                NetAmount = "\"" + string.Format("{0:" + numberFormat + "}", AmountConverter.ConvertFromPiaster(b.NetAmount, decimalFraction)) + "\"",
                MDRCalcValue = "\"" + string.Format("{0:" + numberFormat + "}", AmountConverter.ConvertFromPiaster(b.MDRCalcValue, decimalFraction)) + "\"",
                ConsumerAmount = "\"" + string.Format("{0:" + numberFormat + "}", AmountConverter.ConvertFromPiaster(b.ConsumerAmount, decimalFraction)) + "\"",
            });
            var csvExport = new StringBuilder();
            csvExport.AppendLine("TxnId,Merchant,Terminal,NetAmount,MDRCalcValue,ConsumerAmount");

            if (csvData.Any() && csvData.ToList().Count > 0)
            {
                foreach (var s in csvData)
                {
                    csvExport.AppendLine(string.Format("{0},{1},{2},{3},{4},{5}",
                        s.TxnId,
                        s.Merchant,
                        s.Terminal,
                        s.NetAmount,
                        s.MDRCalcValue,
                        s.ConsumerAmount
                    ));
                }
            }
            return csvExport;
        }
    }


}
