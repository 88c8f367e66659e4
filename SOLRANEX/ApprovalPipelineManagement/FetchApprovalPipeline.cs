/*
 * Binds the generic fetch operation to the FetchApprovalPipelineReq request and
 * FetchApprovalPipelineRes response types and adds no members.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message.ApprovalPipelineMessages;
using Framework.Manager;

namespace SOLRANEX.ApprovalPipelineManagement
{
    public class FetchApprovalPipeline : FetchApprovalPipeline<FetchApprovalPipelineReq, FetchApprovalPipelineRes>
    {
    }
}
