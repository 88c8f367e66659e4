using System.Runtime.Serialization;
using Framework.Definitions.Cube;

namespace Common.Message.CubeMessages.InvoiceCloudMessages
{
    /// <summary>
    /// Searches the invoice payments made on the terminal, a page at a time.
    /// </summary>
    [DataContract]
    public class InvoicePaymentsSearchReq : CubeRequestBase
    {
        [DataMember]
        public string AccountName { get; set; }

        [DataMember]
        public string AccountNumber { get; set; }

        /// <summary>
        /// DateFrom and DateTo are text, so the type checks no date format.
        /// </summary>
        [DataMember]
        public string DateFrom { get; set; }

        [DataMember]
        public string DateTo { get; set; }

        /// <summary>
        /// DisplayStart and DisplayLength choose the page. Both read 0 when not sent.
        /// </summary>
        [DataMember]
        public int DisplayStart { get; set; }

        [DataMember]
        public int DisplayLength { get; set; }
    }
}
