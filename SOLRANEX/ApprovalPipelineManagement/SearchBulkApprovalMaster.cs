/*
 * Looks up bulk approval master records for the search in the request, with the overall count, and
 * can write them out as a CSV export. The database query runs on a background task. For a normal
 * search Execute waits for that task before returning. For an export it returns at once, and the
 * task goes on to CallGetAndSaveExportFile once the masters are loaded. GetExportFile turns each
 * loaded master into one CSV line.
 */
using Common.Message.ApprovalPipelineMessages;
using Framework.Core;
using Framework.Definitions;
using Framework.Definitions.Transform;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Threading.Tasks;
using Common.Constants;
using Common.Exceptions;
using SOLRANEX.DBHelper;
using Framework.Manager;
using Common.DbPropertyLayer;
using SOLRANEX.UserManagement;
using Common.Message;

namespace SOLRANEX.ApprovalPipelineManagement
{
    public class SearchBulkApprovalMaster : SearchBulkApprovalMaster<SearchBulkApprovalMasterReq, SearchBulkApprovalMasterRes>
    {

    }

    public class SearchBulkApprovalMaster<T,R> : TransformOperationBase<T,R>
           where T : SearchBulkApprovalMasterReq, new()
           where R : SearchBulkApprovalMasterRes, new()
    {
        public override string ReportFileName
        {
            get
            {
                // Name used for the exported report.
                return "BulkApprovalStatusReport";
            }
        }
        protected override void Execute(T requestParameter, R responseParameter)
        {
            Task executeTask = Task.Run(() =>
            {
                Int64 totalCount = 0;

                // The request's own search values select which masters are returned.
                responseParameter.BulkApprovalMasters = BulkApprovalMasterDBHelper.SearchBulkApprovalMaster(requestParameter);
                // Every row carries the same overall TotalCount, so the first row is read; an
                // empty result keeps 0.
                if (responseParameter.BulkApprovalMasters.Count > 0)
                {
                    totalCount = responseParameter.BulkApprovalMasters.First().TotalCount;
                }

                // Narrowed from Int64 to int for the response.
                responseParameter.TotalCount = (int)totalCount;

                if (requestParameter.IsForExport)
                {
                    CallGetAndSaveExportFile(requestParameter, responseParameter);
                }
            });

            // Export requests are not awaited, so Success is set while the search and export may
            // still be running.
            if (!requestParameter.IsForExport)
            {

                executeTask.Wait();
            }


            responseParameter.Success = SuccessEnum.Success;
        }

        public override StringBuilder GetExportFile(T requestParameter, R responseParameter)
        {
            var serialList = new Dictionary<int, string>();

            IEnumerable<dynamic> fetched =
                from b in responseParameter.BulkApprovalMasters
                select new
                {
                    ApproverID = b.Id,
                    Creation_Date = b.CreateDate.HasValue ? "\"" + b.CreateDate.Value.ToString("dddd, MMMM d,yyyy h:mm:ss tt") + "\"" : string.Empty,
                    Action = b.ActionTypeId == (int)ApprovalActionType.Approval ? "Approved" : b.ActionTypeId == (int)ApprovalActionType.Rejection ? "Rejected" : b.ActionTypeId == (int)ApprovalActionType.WaitingMPPApproval ? "Waiting" : string.Empty,
                    ApprovalsCount = b.ApprovalsCount,
                    Status= ((BulkApprovalMasterStatus)b.Status.Value).ToString(),

                };
         

            var sb = new StringBuilder();
            // Header order matches the field order written for each row below.
            sb.AppendLine("Pipline ID,Creation Date,Action,Count,Status");

            if (fetched.Any() && fetched.ToList().Count > 0)
            {
                int index = 0;
                foreach (var detail in fetched)
                {

                    index++;
                    // One CSV line per master, in the order the search returned them.
                    sb.AppendLine($"{detail.ApproverID},{detail.Creation_Date},{detail.Action},{detail.ApprovalsCount},{detail.Status}");

                }
            }

            return sb;
        }
    }
}
