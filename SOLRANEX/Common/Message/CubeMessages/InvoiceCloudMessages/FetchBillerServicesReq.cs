using System.Runtime.Serialization;
using Framework.Definitions.Cube;

namespace Common.Message.CubeMessages.InvoiceCloudMessages
{
    /// <summary>
    /// Asks for the services, fields and payment methods of the biller the POS's merchant is.
    /// </summary>
    [DataContract]
    public class FetchBillerServicesReq : CubeRequestBase
    {
        /// <summary>
        /// Reads 0 when not sent.
        /// </summary>
        [DataMember]
        public int Version { get; set; }

        /// <summary>
        /// False when not sent, so cash-out services are asked for only when it is set.
        /// </summary>
        [DataMember]
        public bool GetCashOutServices { get; set; }
    }
}
