using System.Runtime.Serialization;

namespace Common.Message.CubeMessages.PayLink
{
    /// <summary>
    /// An invoice that the invoice cloud keeps (Cube action GetLocalInvoice), by its id and its biller's id.
    /// </summary>
    [DataContract]
    public class GetLocalInvoiceReq : PayLinkRequestBase
    {
        /// <summary>
        /// Both ids are longs, and it is the pair, not InvoiceId alone, that names the invoice.
        /// </summary>
        [DataMember]
        public long InvoiceId { get; set; }

        [DataMember]
        public long BillerId { get; set; }
    }
}
