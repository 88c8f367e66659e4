using Framework.Definitions.Cube;
using System.Runtime.Serialization;

namespace Common.Message.CubeMessages
{
    /// <summary>
    /// Sign-in of a POS user on a terminal (node), with the configuration and application versions the terminal holds.
    /// </summary>
    [DataContract]
    public class TerminalLoginModel : CubeRequestBase
    {
        /// <summary>
        /// The terminal node the user signs in on.
        /// </summary>
        [DataMember]
        public string nodeID { get; set; }

        [DataMember]
        public string UserId { get; set; }

        /// <summary>
        /// Plain text on the wire; it should not be logged.
        /// </summary>
        [DataMember]
        public string Password { get; set; }

        /// <summary>
        /// Count of failed attempts so far, sent by the terminal.
        /// </summary>
        [DataMember]
        public int LoginTrials { get; set; }

        /// <summary>
        /// Versions the terminal holds, which the host compares with its own.
        /// </summary>
        [DataMember]
        public string ConfigVer { get; set; }

        [DataMember]
        public string ApplicationVer { get; set; }
    }
}
