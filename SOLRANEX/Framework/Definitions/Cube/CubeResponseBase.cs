using System.Runtime.Serialization;

namespace Framework.Definitions.Cube
{
    /// <summary>
    /// Base of the messages the Cube answers a POS terminal with: the middleware action code and the message to show.
    /// </summary>
    [DataContract]
    public class CubeResponseBase
    {
        /// <summary>
        /// This class does not derive from ResponseBase, so it has no Errors or ErrorTicket.
        /// </summary>
        [DataMember]
        public string MWActionCode { get; set; }

        [DataMember]
        public string MWMessage { get; set; }
    }
}
