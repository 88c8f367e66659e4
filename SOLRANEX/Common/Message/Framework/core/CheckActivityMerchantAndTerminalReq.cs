using Common.Constants;
using Common.DbPropertyLayer;
using Framework.Definitions;

namespace Common.Message.Framework.core
{
    /// <summary>
    /// A merchant and terminal to check as active for a channel.
    /// </summary>
    public class CheckActivityMerchantAndTerminalReq : RequestBase
    {
        public Merchant CurrentMerchant { get; set; }

        public Terminal CurrentTerminal { get; set; }

        /// <summary>
        /// The channel the merchant and terminal must be active for.
        /// </summary>
        public TransactionChannel CheckForChannel { get; set; }
    }
}
