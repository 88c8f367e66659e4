using System.Runtime.Serialization;

namespace Common.Message.CubeMessages.PWMS
{
    /// <summary>
    /// The wallet transfer started.
    /// </summary>
    [DataContract]
    public class StartOTPTransferRes : PWMSResponseBase
    {
        /// <summary>
        /// TxnId is text here, but ConfirmOTPTransferReq sends it back as a long.
        /// </summary>
        [DataMember]
        public string TxnId { get; set; }
    }
}
