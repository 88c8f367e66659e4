/*
 * Pure data contract with no logic, answering FetchBillerServicesReq; its Services and Payments
 * lists are not initialized, so a response filled without them carries null lists rather than
 * empty ones.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Framework.Definitions.Cube;

namespace Common.Message.CubeMessages.InvoiceCloudMessages
{
    /// <summary>
    /// The biller's services with their fields, its payment methods and the flow the POS follows.
    /// </summary>
    [DataContract]
    public class FetchBillerServicesRes : CubeResponseBase
    {
        [DataMember]
        public string BillerName { get; set; }

        [DataMember]
        public string CategoryName { get; set; }

        [DataMember]
        public string FlowMask { get; set; }

        [DataMember]
        public string AccountFieldId { get; set; }

        [DataMember]
        public int Version { get; set; }

        /// <summary>
        /// Text here, though the request's GetCashOutServices is a bool, so readers compare
        /// strings.
        /// </summary>
        [DataMember]
        public string IsCashOutServices { get; set; }

        [DataMember]
        public List<ServiceData> Services { get; set; }

        [DataMember]
        public List<PayemntMethodData> Payments { get; set; }
    }
}
