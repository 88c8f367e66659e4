using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.CubeMessages
{
    /// <summary>Asks the Cube to reload its cached set-up: the middleware server records and/or the configuration parameters.</summary>
    [DataContract]
    public class ReloadCachinRequest : TransformRequestBase
    {
        /// <summary>
        /// The two flags are independent; either or both may be set.
        /// </summary>
        [DataMember]
        public bool LoadMWServer { get; set; }

        [DataMember]
        public bool LoadConfParam { get; set; }
    }
}
