using System.Linq;
using Common.Constants;
using Common.Message.IntegrationMessages.MOMOPay;
using Common.Message.MoMoPayManagement;

namespace Framework.Core
{
    /// <summary>
    /// The call-back MoMo posts to the Cube's MomoPayCallBackUrl when a request to pay has ended (its state, externalId
    /// the order's transaction): checks that request to pay now (MomoPayCheckStatus) instead of waiting for the poller.
    /// </summary>
    public class MomoPayCallBack : SOLRANEXOperationBase<GetR2PStatusRes, MomoPayCheckStatusRes>
    {
        protected override void Execute(GetR2PStatusRes requestParameter, MomoPayCheckStatusRes responseParameter)
        {
            long transactionId;
            // A non-numeric externalId leaves transactionId at 0, which matches only a pending
            // entry whose TransactionId is 0.
            long.TryParse(requestParameter.externalId, out transactionId);
            var pending = MoMoPayCallBackManager.PendingRequests.FirstOrDefault(p =>
                p.Value.CallBackType == (int)MomoPayCallBackType.RequestToPay && p.Value.TransactionId == transactionId);
            // When nothing matches, FirstOrDefault on the dictionary returns a default pair whose
            // Value is null. The response then keeps its defaults.
            if (pending.Value != null)
            {
                // The check runs now, on the call-back's thread, for the matched pending request.
                var checkResponse = new MomoPayCheckStatus().ExecuteOperation(new MomoPayCheckStatusReq { ReferenceId = pending.Key });
                responseParameter.Success = checkResponse.Success;
                responseParameter.Message = checkResponse.Message;
            }
        }
    }
}
