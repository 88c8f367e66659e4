/*
 * Returns a success flag, a message and the reference id as a string.
 */
using Framework.Definitions;

namespace Common.Message.MoMoPayManagement
{
    public class MoMoPayAuthorizeMerchantForRefundRes : ResponseBase
    {
        public bool Sucess { get; set; }

        public string Message { get; set; }

        public string ReferenceId { get; set; }
    }
}
