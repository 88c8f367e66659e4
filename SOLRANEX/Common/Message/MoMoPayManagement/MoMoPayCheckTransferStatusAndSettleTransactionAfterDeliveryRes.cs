using Framework.Definitions.Transform;

namespace Common.Message.MoMoPayManagement
{
    /// <summary>
    /// Answer of the check of a transfer after delivery (ChkTransferStatusAfterDelivery).
    /// </summary>
    public class MoMoPayCheckTransferStatusAndSettleTransactionAfterDeliveryRes : TransformResponseBase
    {
    }
}
