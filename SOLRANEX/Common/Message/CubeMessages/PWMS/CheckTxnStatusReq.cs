using System.Runtime.Serialization;

namespace Common.Message.CubeMessages.PWMS
{
    /// <summary>
    /// Status inquiry of a QR transaction.
    /// </summary>
    [DataContract]
    public class CheckTxnStatusReq : PWMSRequestBase
    {
        /// <summary>
        /// An int here, while PWMS GenerateQRRes returns TxnId as a string.
        /// </summary>
        [DataMember]
        public int TxnId { get; set; }
    }
}
