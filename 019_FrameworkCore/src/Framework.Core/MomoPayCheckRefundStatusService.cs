using Common.Constants;
using Common.Definitions;
using Common.Interfaces;
using Common.Message.MoMoPayManagement;
using Common.Utilities;
using Framework.Definitions.Util;
using static Common.Definitions.EnumFramework;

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
