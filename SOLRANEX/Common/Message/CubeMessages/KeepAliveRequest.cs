using Framework.Definitions.Cube;
using System.Runtime.Serialization;

namespace Common.Message.CubeMessages
{
    /// <summary>
    /// Heart beat of a terminal, with the configuration and application versions it holds.
    /// </summary>
    [DataContract]
    public class KeepAliveRequest : CubeRequestBase
    {
        [DataMember]
        public string NodeId { get; set; }

        /// <summary>
        /// These are the versions the terminal holds. The response's ConfigVer and
        /// ApplicationVersion are compared against them to find updates.
        /// </summary>
        [DataMember]
        public string ConfigVer { get; set; }

        [DataMember]
        public string ApplicationVer { get; set; }
    }
}
