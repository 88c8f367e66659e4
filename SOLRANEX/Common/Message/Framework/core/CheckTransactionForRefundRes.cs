using Framework.Definitions;

namespace Common.Message.Framework.core
{
    /// <summary>
    /// Answer of CheckTransactionForRefund: whether the refund may be made.
    /// </summary>
    public class CheckTransactionForRefundRes : ResponseBase
    {
        /// <summary>
        /// True when the refund may be made.
        /// </summary>
        public bool IsValid { get; set; }
    }
}
