using Framework.Definitions.Cube;
using System.Runtime.Serialization;

namespace Common.Message.BEEMessages
{
    /// <summary>
    /// The BEE services list version and status (status "0" is success).
    /// </summary>
    [DataContract]
    public class BEEServicesListRes : CubeResponseBase
    {
        [DataMember]
        public string ActionCode { get; set; }

        /// <summary>
        /// The lowercase names are also the wire names; renaming status or statusText changes the
        /// contract.
        /// </summary>
        [DataMember]
        public string status { get; set; }

        [DataMember]
        public string statusText { get; set; }

        [DataMember]
        public string ListVersion { get; set; }
    }
}
