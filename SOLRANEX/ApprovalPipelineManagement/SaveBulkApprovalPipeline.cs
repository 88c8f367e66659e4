using Common.Message.ApprovalPipelineMessages;

namespace SOLRANEX.ApprovalPipelineManagement
{
    /// <summary>
    /// Approves or rejects the pipelines of a saved bulk approval file (run by the bulk worker process).
    /// </summary>
    public class SaveBulkApprovalPipeline : SaveBulkApprovalPipeline<SaveBulkApprovalReq, SaveBulkApprovalRes>
    {
    }
}
