/*
 * Searches approval pipeline entries for a grid or a CSV export. Execute runs on a pool task: it
 * loads entries through the export or the grid query, reads the total count from the first row,
 * and, for MCE or HQ users who gave no status filter, loads the IDs of every waiting entry. Export
 * requests continue into CallGetAndSaveExportFile without being awaited, while grid requests block
 * until the task ends. GetExportFile writes one CSV line per entry already on the response.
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
    /// Binds the generic search to the pipeline search request and response messages so it can be
    /// used without type arguments.
    /// </summary>
    public class SearchApprovalPipeline : SearchApprovalPipeline<CommonMessageTransTypes.SearchApprovalPipelineReq, CommonMessageTransTypes.SearchApprovalPipelineRes>
    {
    }

    public class SearchApprovalPipeline<T, R> : TransformOperationBase<T, R>
        where T : CommonMessageTransTypes.SearchApprovalPipelineReq, new()
        where R : CommonMessageTransTypes.SearchApprovalPipelineRes, new()
    {
        public override string ReportFileName => "ApprovalPipelineReport";

        protected override void Execute(T requestParameter, R responseParameter)
        {
            Task task = Task.Run(() =>
            {
                int totalCount = 0;
                // Export and grid requests use different queries; both feed the same TotalCount
                // step below, which gives 0 when no rows come back.
                if (requestParameter.IsForExport)
                {
                    responseParameter.ApprovalPipelines = DBHelper.ApprovalPipelineDBHelper.SearchApprovalPipelines(requestParameter);
                }
                else
                {
                    responseParameter.ApprovalPipelines = DBHelper.ApprovalPipelineDBHelper.SearchApprovalPipelinesGrid(requestParameter);
                }

                if (responseParameter.ApprovalPipelines != null && responseParameter.ApprovalPipelines.Any())
                {
                    totalCount = responseParameter.ApprovalPipelines.First().TotalCount;
                }

                // Waiting IDs are fetched only when the status filter is null or 0, a profile is
                // present and its UserType matches MCEUser or HQUser by name; the request is then
                // rewritten in place to offset 0, no length limit and status Waiting, after the
                // main search has run, so the export call sees the rewritten request.
                if (requestParameter.StatusId == null || requestParameter.StatusId.Value == 0)
                {
                    if (profile != null)
                    {
                        if (profile.UserType == CommonConstants.SystemUserType.MCEUser.ToString() || profile.UserType == CommonConstants.SystemUserType.HQUser.ToString())
                        {
                            requestParameter.DisplayStart = 0;
                            requestParameter.DisplayLength = Int32.MaxValue;
                            requestParameter.StatusId = (int)CommonConstants.ApprovalPipelineStatus.Waiting;
                            responseParameter.ApprovalPipelinesWaitingIds = DBHelper.ApprovalPipelineDBHelper.SearchApprovalPipelinesIds(requestParameter);
                        }
                    }
                }
                responseParameter.TotalCount = totalCount;
                if (requestParameter.IsForExport)
                {
                    CallGetAndSaveExportFile(requestParameter, responseParameter);
                }

            });
            // Grid requests wait so the response is complete before Success is set; export
            // requests get Success at once while the task continues.
            if (!requestParameter.IsForExport)
            {
                task.Wait();
            }

            responseParameter.Success = SuccessEnum.Success;
        }

        public override StringBuilder GetExportFile(T requestParameter, R responseParameter)
        {
            // Statuses other than Approved, Rejected and Waiting, and operation types other than
            // merchant or user management, give empty cells; reject reasons show only for rejected
            // entries, and the comma-bearing long dates are quoted to stay one CSV field.
            var csvData = responseParameter.ApprovalPipelines.Select(b => new
            {
                ID = b.Id,
                Maker = b.MakerName.UnicodeSpecialCharacters(),
                Checker = b.CheckerName != null ? b.CheckerName.UnicodeSpecialCharacters() : string.Empty,
                CreationDate = !(string.IsNullOrEmpty((b.CreationDate).ToString())) ? "\"" + ((DateTime)b.CreationDate).ToString("dddd, MMMM d,yyyy h:mm:ss tt") + "\"" : string.Empty,
                CheckingDate = b.CheckingDate.HasValue ? "\"" + ((DateTime)b.CheckingDate).ToString("dddd, MMMM d,yyyy h:mm:ss tt") + "\"" : string.Empty,
                Status = b.Status == (int)CommonConstants.ApprovalPipelineStatus.Approved? "Approved" : b.Status == (int)CommonConstants.ApprovalPipelineStatus.Rejected ? "Rejected" : b.Status == (int)CommonConstants.ApprovalPipelineStatus.Waiting ? "Waiting" : string.Empty,
                OperationType = b.OperationType == (int)CommonConstants.FunctionOrOperationTypes.Merchant_Management ? "Merchant Management" : b.OperationType == (int)CommonConstants.FunctionOrOperationTypes.User_Management ? "User Management" : string.Empty,
                DestinationName = !string.IsNullOrWhiteSpace(b.DestinationName) ? b.DestinationName.UnicodeSpecialCharacters() : string.Empty,
                RejectReason = b.Status == (int)CommonConstants.ApprovalPipelineStatus.Rejected && !string.IsNullOrWhiteSpace(b.RejectReason) ? b.RejectReason.UnicodeSpecialCharacters() : string.Empty,
                ErrorMessage = !string.IsNullOrWhiteSpace(b.MessageError) ? b.MessageError.UnicodeSpecialCharacters() : string.Empty,
            });
            var csvExport = new StringBuilder();
            // The header has ten columns in the same order as the format string below.
            csvExport.AppendLine("Pipline ID,Maker,Checker User,Creation_Date,CheckingDate,Status,Operation_Type,Destination_Name,Reject_Reason,Errors");

            // With no entries only the header line is returned.
            if (csvData.Any() && csvData.ToList().Count > 0)
            {
                foreach (var s in csvData)
                {
                    csvExport.AppendLine(string.Format("{0},{1},{2},{3},{4},{5},{6},{7},{8},{9}",
                        s.ID,
                        s.Maker,
                        s.Checker,
                        s.CreationDate,
                        s.CheckingDate,
                        s.Status,
                        s.OperationType,
                        s.DestinationName,
                        s.RejectReason,
                        s.ErrorMessage
                    ));
                }
            }
            return csvExport;
        }
    }
}
