// The Cube's Transaction operations as the portal calls them: each posts its request to the CubeServer dispatcher.
using CTMS.Constants;

namespace CommunicationHelper
{
    /// <summary>Calls the Cube's Transaction service (POST {CubeServerUrl}/Transaction/{Action}).</summary>
    public partial class ApprovalPipelineManagementHelper : CubeHelperBase
    {
        /// <summary>
        /// Created once, when the class is first used, and shared by all requests; the helper keeps
        /// no state of its own.
        /// </summary>
        private static readonly ApprovalPipelineManagementHelper instance = new ApprovalPipelineManagementHelper();

        /// <summary>
        /// ApprovalPipelineController reaches the Cube only through this instance, passing its
        /// methods to SecureExecute.
        /// </summary>
        public static ApprovalPipelineManagementHelper Instance => instance;

        /// <summary>
        /// This is the only method here that posts to Services.Transaction with a
        /// TransactionMessages request; the others post to Services.ApprovalPipeline.
        /// </summary>
        public Common.Message.TransactionMessages.SaveApprovalBatchRes SaveApprovalBatch(Common.Message.TransactionMessages.SaveApprovalBatchReq request)
        {
            return Post<Common.Message.TransactionMessages.SaveApprovalBatchRes>(Services.Transaction, TransactionServiceActions.SaveApprovalBatch, request);
        }

        /// <summary>
        /// Used by ApprovalPipelineController.Index, which sets BankId, the filters, DisplayStart
        /// and DisplayLength. The reply carries ApprovalPipelines and TotalCount.
        /// </summary>
        public Common.Message.ApprovalPipelineMessages.SearchApprovalPipelineRes SearchApprovalPipeline(Common.Message.ApprovalPipelineMessages.SearchApprovalPipelineReq request)
        {
            return Post<Common.Message.ApprovalPipelineMessages.SearchApprovalPipelineRes>(Services.ApprovalPipeline, ApprovalPipelineServiceActions.Search, request);
        }

        /// <summary>
        /// Used by the GET Details. The reply supplies the pipeline, its DataAuditList,
        /// MakerFullName, ChildId, IsLockForPipelineApproval and Destination.
        /// </summary>
        public Common.Message.ApprovalPipelineMessages.FetchApprovalPipelineRes FetchApprovalPipeline(Common.Message.ApprovalPipelineMessages.FetchApprovalPipelineReq request)
        {
            return Post<Common.Message.ApprovalPipelineMessages.FetchApprovalPipelineRes>(Services.ApprovalPipeline, ApprovalPipelineServiceActions.Fetch, request);
        }

        /// <summary>
        /// Used by the POST Details. Any Success other than SuccessEnum.Success makes the
        /// controller show the request again instead of redirecting.
        /// </summary>
        public Common.Message.ApprovalPipelineMessages.SaveApprovalPipelineRes SaveApprovalPipeline(Common.Message.ApprovalPipelineMessages.SaveApprovalPipelineReq request)
        {
            return Post<Common.Message.ApprovalPipelineMessages.SaveApprovalPipelineRes>(Services.ApprovalPipeline, ApprovalPipelineServiceActions.Save, request);
        }

        public Common.Message.ApprovalPipelineMessages.SearchApprovalBatchRes SearchApprovalBatch(Common.Message.ApprovalPipelineMessages.SearchApprovalBatchReq request)
        {
            return Post<Common.Message.ApprovalPipelineMessages.SearchApprovalBatchRes>(Services.ApprovalPipeline, ApprovalPipelineServiceActions.SearchApprovalBatch, request);
        }

        public Common.Message.ApprovalPipelineMessages.SearchApprovalBatchDetailRes SearchApprovalBatchDetail(Common.Message.ApprovalPipelineMessages.SearchApprovalBatchDetailReq request)
        {
            return Post<Common.Message.ApprovalPipelineMessages.SearchApprovalBatchDetailRes>(Services.ApprovalPipeline, ApprovalPipelineServiceActions.SearchApprovalBatchDetail, request);
        }

        /// <summary>
        /// The method name differs from its action: it posts to SearchBulkBatchDetails with the
        /// bulk batch messages.
        /// </summary>
        public Common.Message.ApprovalPipelineMessages.SearchBulkBatchDetailsRes SearchBatchDetails(Common.Message.ApprovalPipelineMessages.SearchBulkBatchDetailsReq request)
        {
            return Post<Common.Message.ApprovalPipelineMessages.SearchBulkBatchDetailsRes>(Services.ApprovalPipeline, ApprovalPipelineServiceActions.SearchBulkBatchDetails, request);
        }
    }
}
