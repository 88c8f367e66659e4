using System.Runtime.Serialization;

namespace Framework.Definitions.Cube
{
    /// <summary>
    /// Base of the messages a POS terminal sends to the Cube: the merchant and terminal ids, the terminal's local time
    /// and the secure hash over them (RequestLanguage comes from RequestBase).
    /// </summary>
    [DataContract]
    public class CubeRequestBase : RequestBase
    {
        [DataMember]
        public string CardAcceptorIDcode { get; set; }

        [DataMember]
        public string CardAcceptorTerminalID { get; set; }

        /// <summary>
        /// This is a string in the terminal's own format and is not parsed here.
        /// </summary>
        [DataMember]
        public string DateTimeLocalTrxn { get; set; }

        /// <summary>
        /// The terminal sends this with the fields; this class neither computes nor checks it.
        /// </summary>
        [DataMember]
        public string SecureHash { get; set; }
    }
}
