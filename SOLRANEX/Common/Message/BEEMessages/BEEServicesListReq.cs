using Framework.Definitions.Cube;
using System.Runtime.Serialization;

namespace Common.Message.BEEMessages
{
    /// <summary>
    /// Request of a terminal for the current list of the BEE (bill payment) services.
    /// </summary>
    [DataContract]
    public class BEEServicesListReq : CubeRequestBase
    {
        /// <summary>
        /// Both fields are strings, so their codes keep any leading zeros.
        /// </summary>
        [DataMember]
        public string MessageTypeID { get; set; }

        [DataMember]
        public string ProcessingCode { get; set; }
    }
}
