using System.Collections.Generic;
using System.Runtime.Serialization;
using Framework.Definitions.Cube;

namespace Common.Message.CubeMessages.InvoiceCloudMessages
{
    /// <summary>
    /// A page of invoices paid on the terminal and where it stands.
    /// </summary>
    [DataContract]
    public class SearchInvoiceTransactionsRes : CubeResponseBase
    {
        /// <summary>
        /// Holds one page only. Pagination.HasNextPage tells whether more follow.
        /// </summary>
        [DataMember]
        public List<TransactionDom> Transactions { get; set; }

        [DataMember]
        public Pagination Pagination { get; set; }
    }
}
