using System.Collections.Generic;
using System.Runtime.Serialization;
using Framework.Definitions.Cube;

namespace Common.Message.CubeMessages.InvoiceCloudMessages
{
    /// <summary>
    /// A page of invoice payments (TotalCount: all payments found).
    /// </summary>
    [DataContract]
    public class InvoicePaymentsSearchRes : CubeResponseBase
    {
        [DataMember]
        public List<InvoicePaymentsSearchModel> Transactions { get; set; }

        /// <summary>
        /// Counts every payment found, not only this page. It is text.
        /// </summary>
        [DataMember]
        public string TotalCount { get; set; }
    }
}
