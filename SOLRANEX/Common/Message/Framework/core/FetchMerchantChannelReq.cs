using Common.DbPropertyLayer;
using Framework.Definitions;

namespace Common.Message.Framework.core
{
    /// <summary>
    /// Asks for the payment channels of a merchant.
    /// </summary>
    public class FetchMerchantChannelReq : RequestBase
    {
        /// <summary>
        /// The merchant whose channels are fetched.
        /// </summary>
        public Merchant Merchant { get; set; }
    }
}
