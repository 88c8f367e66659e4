using System.Runtime.Serialization;
using Framework.Definitions.Cube;

namespace Common.Message.CubeMessages.InvoiceCloudMessages
{
    /// <summary>
    /// The invoice due (Amount in the currency's minor unit), the customer's mobile and the service.
    /// </summary>
    [DataContract]
    public class GetLastInvoiceRes : CubeResponseBase
    {
        /// <summary>
        /// Amount is text in the minor unit, e.g. "1250" for 12.50 in a two-decimal currency.
        /// </summary>
        [DataMember]
        public string Amount { get; set; }

        [DataMember]
        public string InvoiceNo { get; set; }

        [DataMember]
        public string MobileNo { get; set; }

        /// <summary>
        /// Text here, while FetchInvoiceReq sends ServiceId as a long.
        /// </summary>
        [DataMember]
        public string ServiceId { get; set; }
    }
}
