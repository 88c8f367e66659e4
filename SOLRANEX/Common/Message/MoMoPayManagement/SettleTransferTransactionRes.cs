using Framework.Definitions.Transform;

namespace Common.Message.MoMoPayManagement
{
    /// <summary>
    /// Answer of SettleTransferTransactionsService.
    /// </summary>
    public class SettleTransferTransactionRes : TransformResponseBase
    {
    }
}
