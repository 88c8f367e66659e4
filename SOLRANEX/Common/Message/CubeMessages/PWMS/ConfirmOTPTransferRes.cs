/*
 * Answers ConfirmOTPTransferReq. TxnId and TxnDate are both text, and Success and Message are
 * inherited.
 */
using System.Runtime.Serialization;

namespace Common.Message.CubeMessages.PWMS
{
    /// <summary>
    /// The wallet transfer confirmed.
    /// </summary>
    [DataContract]
    public class ConfirmOTPTransferRes : PWMSResponseBase
    {
        [DataMember]
        public string TxnId { get; set; }

        [DataMember]
        public string TxnDate { get; set; }
    }
}
