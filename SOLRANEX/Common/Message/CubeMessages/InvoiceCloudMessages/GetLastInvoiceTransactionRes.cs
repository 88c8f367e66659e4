using System.Runtime.Serialization;
using Framework.Definitions.Cube;

namespace Common.Message.CubeMessages.InvoiceCloudMessages
{
    /// <summary>
    /// The text of the last invoice payment, for the POS to print again.
    /// </summary>
    [DataContract]
    public class GetLastInvoiceTransactionRes : CubeResponseBase
    {
        /// <summary>
        /// The POS prints this text again as given.
        /// </summary>
        [DataMember]
        public string DisplayData { get; set; }
    }
}
