using Framework.Definitions.Transform;

namespace Common.Message.Framework.core
{
    /// <summary>
    /// Answer of AddMomoPayMasterTransactions.
    /// </summary>
    public class AddMomoPayMasterTransactionsServiceRes : TransformResponseBase
    {
    }
}
