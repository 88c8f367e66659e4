/*
 * Looks up one page of bulk approval detail rows for a master, along with the master record and
 * the overall row count, and can write those rows out as a CSV export. The queries run on a
 * background task. For a normal search Execute waits for that task. For an export it returns at
 * once, and the task goes on to CallGetAndSaveExportFile after the data is loaded.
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
    public class SearchBulkApprovalDetails<T,R> : TransformOperationBase<T,R>
           where T : SearchBulkApprovalDetailsReq, new()
           where R : SearchBulkApprovalDetailsRes, new()
    {
        public override string ReportFileName
        {
            get
            {
                // Name used for the exported report.
                return "BulkApprovalStatusDetailsReport";
            }
        }
        protected override void Execute(T requestParameter, R responseParameter)
        {
            Task executeTask = Task.Run(() =>
            {
                Int64 totalCount = 0;

                // The request carries the master id and the paging and filter values passed to the
                // search.
                responseParameter.BulkApprovalDetails = BulkApprovalDetailsDBHelper.SearchBulkApprovalDetails(requestParameter);

                responseParameter.BulkApprovalMaster = BulkApprovalMasterDBHelper.GetBulkApprovalMaster(requestParameter.BulkApprovalMasterId);
                // Every row carries the same overall TotalCount, so the first row is read; an
                // empty result keeps 0.
                if (responseParameter.BulkApprovalDetails.Count > 0)
                {
                    totalCount = responseParameter.BulkApprovalDetails.First().TotalCount;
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
                from b in responseParameter.BulkApprovalDetails
                select new
                {
                    ApproverID=b.ApprovalId,
                    Creation_Date=b.CreateDate.HasValue ? "\"" + b.CreateDate.Value.ToString("dddd, MMMM d,yyyy h:mm:ss tt") + "\"" : string.Empty,
                    Status=(b.RecordStatus == 3) ? "Saved" : (b.RecordStatus == (int)BulkApprovalDetailsStatus.Saving) ? "Saving" : (b.RecordStatus == (int)BulkApprovalDetailsStatus.Error) ? "Error" : ((BulkApprovalDetailsStatus)b.RecordStatus).ToString(),
                    Message= (!string.IsNullOrWhiteSpace(b.InsertionMessage)) ? b.InsertionMessage : string.Empty,

                };
           

            var sb = new StringBuilder();
            // Header order matches the field order written for each row below.
            sb.AppendLine("Pipline ID,Creation Date,Status,Message");

            if (fetched.Any() && fetched.ToList().Count > 0)
            {
                int index = 0;
                foreach (var detail in fetched)
                {

                    index++;
                    // One CSV line per detail row, in the order the search returned them.
                    sb.AppendLine($"{detail.ApproverID},{detail.Creation_Date},{detail.Status},{detail.Message}");

                }
            }

            return sb;
        }
    }
}
