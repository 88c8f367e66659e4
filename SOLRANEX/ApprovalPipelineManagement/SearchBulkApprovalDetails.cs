/*
 * Binds SearchBulkApprovalDetails to the bulk approval details request and response messages, so
 * callers need no type arguments.
 */
using Common.Message;
using CommonMessageTransTypes = Common.Message.ApprovalPipelineMessages;

namespace SOLRANEX.ApprovalPipelineManagement
{
    public class SearchBulkApprovalDetails : SearchBulkApprovalDetails<CommonMessageTransTypes.SearchBulkApprovalDetailsReq, CommonMessageTransTypes.SearchBulkApprovalDetailsRes>
    {
    }    
}
