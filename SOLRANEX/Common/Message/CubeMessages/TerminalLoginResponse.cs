using System.Runtime.Serialization;

namespace Common.Message.CubeMessages
{
    /// <summary>
    /// Answer to a terminal sign-in: that of a heart beat, with the host's time and the application file port.
    /// </summary>
    [DataContract]
    public class TerminalLoginResponse : KeepAliveResponse
    {
        /// <summary>
        /// Host time, so the terminal can set its clock.
        /// </summary>
        [DataMember]
        public string CurrentDateTime { get; set; }

        /// <summary>
        /// Port to fetch the application file from, as text.
        /// </summary>
        [DataMember]
        public string ApplicationFilePort { get; set; }
    }
}
