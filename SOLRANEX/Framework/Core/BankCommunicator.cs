using System.Collections.Generic;

namespace Framework.Core
{
    /// <summary>
    /// A bank as the router sees it: the host ids to try, in order, for its e-commerce and its POS transactions.
    /// </summary>
    public class BankCommunicator
    {
        public long BankId { get; set; }

        /// <summary>
        /// Host ids in routing order; BankFactory always sets both lists, possibly empty.
        /// </summary>
        public List<int> HostsOrderEcommerce { get; set; }

        public List<int> HostsOrderPOS { get; set; }
    }
}
