using System.Collections.Generic;
using System.Runtime.Serialization;
using Framework.Definitions.Cube;

namespace Common.Message.CubeMessages.InvoiceCloudMessages
{
    /// <summary>
    /// The customer's name and a page of the customer's invoices (TotalCount: all invoices found).
    /// </summary>
    [DataContract]
    public class FetchInvoiceRes : CubeResponseBase
    {
        [DataMember]
        public string AccountName { get; set; }

        [DataMember]
        public List<InvoiceData> Invoices { get; set; }

        /// <summary>
        /// Counts every invoice found, not only this page, so it can exceed Invoices.Count. It is
        /// text.
        /// </summary>
        [DataMember]
        public string TotalCount { get; set; }
    }
}
