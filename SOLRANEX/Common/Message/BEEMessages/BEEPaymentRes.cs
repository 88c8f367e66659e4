using System.Runtime.Serialization;

namespace Common.Message.BEEMessages
{
    /// <summary>
    /// The BEE server's answer to a bill payment (status "0" is success) with its own transaction number.
    /// </summary>
    [DataContract]
    public class BEEPaymentRes : BEEServicesListRes
    {
        /// <summary>
        /// status and statusText come from the base class BEEServicesListRes.
        /// </summary>
        [DataMember]
        public string BEETransactionNo { get; set; }
        [DataMember]
        public string ApprovalCode { get; set; }
    }
}
