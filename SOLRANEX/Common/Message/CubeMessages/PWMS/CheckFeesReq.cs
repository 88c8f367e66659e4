using System.Runtime.Serialization;

namespace Common.Message.CubeMessages.PWMS
{
    /// <summary>
    /// Fees inquiry of a wallet payment; Amount in piasters.
    /// </summary>
    [DataContract]
    public class CheckFeesReq : PWMSRequestBase
    {
        /// <summary>
        /// A long in piasters, e.g. 1500 for 15 pounds.
        /// </summary>
        [DataMember]
        public long Amount { get; set; }

        [DataMember]
        public string MobileNumber { get; set; }

        [DataMember]
        public string PIN { get; set; }
    }
}
