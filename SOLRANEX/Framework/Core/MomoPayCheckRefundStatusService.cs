/*
 * Binds the generic refund-status check service to its MoMo Pay request and response message
 * types, adding no behaviour of its own.
 */
using Common.Constants;
using Common.Message.MoMoPayManagement;

namespace Framework.Core
{
    public class MomoPayCheckRefundStatusService : MomoPayCheckRefundStatusService<MomoPayCheckRefundStatusReq, MomoPayCheckRefundStatusRes>
    {
        /// <summary>
        /// Create object
        /// </summary>
        public MomoPayCheckRefundStatusService() : base()
        {
        }
    }
}
