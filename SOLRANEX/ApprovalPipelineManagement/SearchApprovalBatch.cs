/*
 * Searches approval batches for a grid or a CSV export. Execute does the work on a pool task: it
 * chooses the decimal places for amounts, loads the matching batches with their total count, and,
 * when no status filter was given, also loads the IDs of all waiting batches. Export requests then
 * pass the response to CallGetAndSaveExportFile without being awaited, while grid requests block
 * until the task ends. GetExportFile writes one CSV line per batch already on the response.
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

namespace SOLRANEX.ApprovalPipelineManagement
{
    /// <summary>
    /// Binds the generic search to the batch search request and response messages so callers need
    /// no type arguments.
    /// </summary>
    public class SearchApprovalBatch : SearchApprovalBatch<CommonMessageTransTypes.SearchApprovalBatchReq, CommonMessageTransTypes.SearchApprovalBatchRes>
    {
    }

    public class SearchApprovalBatch<T, R> : TransformOperationBase<T, R>
        where T : CommonMessageTransTypes.SearchApprovalBatchReq, new()
        where R : CommonMessageTransTypes.SearchApprovalBatchRes, new()
    {
        public override string ReportFileName => "ApprovalBatchReport";
        
        protected override void Execute(T requestParameter, R responseParameter)
        {
            Task task = Task.Run(() =>
            {
                // Two places are used unless the profile carries a merchant reference; then the
                // merchant's settlement currency decides it via
                // CurrencyManagement.GetDecimalFraction.
                int decimalFraction = 2;
                if (profile.MerchantRefId != null)
                {
                    decimalFraction = CurrencyManagement.GetDecimalFraction(
                        Convert.ToInt32(DBHelper.MerchantSettlementDBHelper.GetMerchantSettlement(
                            DBHelper.MerchantDBHelper.GetMerchant(Convert.ToInt64(profile.MerchantRefId), false)
                                .SettlementId.Value).SettCurrency));
                }

                int totalCount = 0;
                // The total is read from the first row's TotalCount and stays 0 when nothing is
                // found.
                responseParameter.ApprovalBatch = DBHelper.ApprovalBatchDBHelper.SearchApprovalBatch(requestParameter);
                if (responseParameter.ApprovalBatch != null && responseParameter.ApprovalBatch.Any())
                {
                    totalCount = responseParameter.ApprovalBatch.First().TotalCount;
                }

                // With no status filter (null or 0) the request is rewritten in place to offset 0,
                // no length limit and status Waiting to load all waiting IDs; this follows the
                // main search, so its page is unaffected, but the export call receives the
                // rewritten request.
                if (requestParameter.StatusId == null || requestParameter.StatusId.Value == 0)
                {
                    requestParameter.DisplayStart = 0;
                    requestParameter.DisplayLength = Int32.MaxValue;
                    requestParameter.StatusId = (int)CommonConstants.ApprovalBatchStatus.Waiting;
                    responseParameter.ApprovalBatchWaitingIds = DBHelper.ApprovalBatchDBHelper.SearchApprovalBatchIds(requestParameter);
                }

                responseParameter.TotalCount = totalCount;
                responseParameter.DecimalFraction = decimalFraction;
                if (requestParameter.IsForExport)
                {
                    CallGetAndSaveExportFile(requestParameter, responseParameter);
                }

            });
            // Grid requests wait so the response is full before Success is set; export requests
            // get Success at once while the task runs on.
            if (!requestParameter.IsForExport)
            {
                task.Wait();
            }

            responseParameter.Success = SuccessEnum.Success;
        }

        public override StringBuilder GetExportFile(T requestParameter, R responseParameter)
        {
            // IsSettle shows as Settle or Suspect, statuses other than the four named give an
            // empty cell, reject reasons show only for rejected batches, and the long dates
            // contain commas, so they are quoted to stay one CSV field.
            var csvData = responseParameter.ApprovalBatch.Select(b => new
            {
                ID = b.ID,
                BatchNo = b.BatchNo,
                IsSettle = b.IsSettle ? "Settle" : "Suspect",
                Maker = b.MakerName.UnicodeSpecialCharacters(),
                Checker = b.CheckerName != null ? b.CheckerName : string.Empty,
                CreationDate = !(string.IsNullOrEmpty((b.CreateDate).ToString())) ? "\"" + ((DateTime)b.CreateDate).ToString("dddd, MMMM d,yyyy h:mm:ss tt") + "\"" : string.Empty,
                CheckingDate = b.UpdateDate.HasValue ? "\"" + ((DateTime)b.UpdateDate).ToString("dddd, MMMM d,yyyy h:mm:ss tt") + "\"" : string.Empty,
                Status = b.Status == (int)CommonConstants.ApprovalBatchStatus.Approved ? "Approved" : b.Status == (int)CommonConstants.ApprovalBatchStatus.Rejected ? "Rejected" : b.Status == (int)CommonConstants.ApprovalBatchStatus.Waiting ? "Waiting" : b.Status == (int)CommonConstants.ApprovalBatchStatus.NotValid ? "Not Valid" : string.Empty,
                RejectReason = b.Status == (int)CommonConstants.ApprovalBatchStatus.Rejected && !string.IsNullOrWhiteSpace(b.RejectReason) ? b.RejectReason.UnicodeSpecialCharacters() : string.Empty,
                ErrorMessage = !string.IsNullOrWhiteSpace(b.MessageError) ? b.MessageError.UnicodeSpecialCharacters() : string.Empty,
            });
            var csvExport = new StringBuilder();
            csvExport.AppendLine("Pipline ID,Batch No,Action,Maker,Checker User,Creation_Date,CheckingDate,Status,Reject_Reason,Errors");

            // With no batches only the header line is returned.
            if (csvData.Any() && csvData.ToList().Count > 0)
            {
                foreach (var s in csvData)
                {
                    csvExport.AppendLine(string.Format("{0},{1},{2},{3},{4},{5},{6},{7},{8},{9}",
                        s.ID,
                        s.BatchNo,
                        s.IsSettle,
                        s.Maker,
                        s.Checker,
                        s.CreationDate,
                        s.CheckingDate,
                        s.Status,
                        s.RejectReason,
                        s.ErrorMessage
                    ));
                }
            }
            return csvExport;
        }
    }
}
