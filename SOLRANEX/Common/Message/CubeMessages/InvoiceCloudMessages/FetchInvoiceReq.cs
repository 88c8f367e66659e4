using System.Collections.Generic;
using System.Runtime.Serialization;
using Framework.Definitions.Cube;

namespace Common.Message.CubeMessages.InvoiceCloudMessages
{
    /// <summary>
    /// Asks for the invoices of one customer of a biller service, found by the service's fields, a page at a time.
    /// </summary>
    [DataContract]
    public class FetchInvoiceReq : CubeRequestBase
    {
        [DataMember]
        public long ServiceId { get; set; }

        /// <summary>
        /// Null, not empty, unless set. The service's fields find the customer.
        /// </summary>
        [DataMember]
        public List<FieldData> Fields { get; set; }

        /// <summary>
        /// DisplayStart and DisplayLength choose the page. Both read 0 when not sent.
        /// </summary>
        [DataMember]
        public int DisplayStart { get; set; }

        [DataMember]
        public int DisplayLength { get; set; }
    }
}
