using System.Runtime.Serialization;

namespace Common.Message.CubeMessages.PWMS
{
    /// <summary>
    /// Whether the QR transaction is paid.
    /// </summary>
    [DataContract]
    public class CheckTxnStatusRes : PWMSResponseBase
    {
        /// <summary>
        /// IsPaid is text, not a bool, so compare it as a string.
        /// </summary>
        [DataMember]
        public string IsPaid { get; set; }
    }
}
