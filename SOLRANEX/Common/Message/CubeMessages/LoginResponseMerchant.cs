using System.Runtime.Serialization;

namespace Common.Message.CubeMessages
{
    /// <summary>
    /// A merchant the terminal works for, as sent to the terminal at sign-in and keep-alive.
    /// </summary>
    [DataContract]
    public class LoginResponseMerchant
    {
        [DataMember]
        public string TerminalId { get; set; }

        [DataMember]
        public string MerchantId { get; set; }

        [DataMember]
        public string MerchantName { get; set; }

        /// <summary>
        /// IsPM, IsWE and IsIC are strings, not bools, so they are read by comparing text.
        /// </summary>
        [DataMember]
        public string IsPM { get; set; }

        [DataMember]
        public string IsWE { get; set; }

        [DataMember]
        public string IsIC { get; set; }

        /// <summary>
        /// BatchID, BatchStatus and LastStan are all sent as text.
        /// </summary>
        [DataMember]
        public string BatchID { get; set; }

        [DataMember]
        public string BatchStatus { get; set; }

        [DataMember]
        public string LastStan { get; set; }
    }
}
