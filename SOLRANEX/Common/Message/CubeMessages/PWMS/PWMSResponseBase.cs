using Framework.Definitions.Cube;
using System.Runtime.Serialization;

namespace Common.Message.CubeMessages.PWMS
{
    /// <summary>
    /// Base of the wallet (PWMS) answers to a terminal.
    /// </summary>
    [DataContract]
    public class PWMSResponseBase : CubeResponseBase
    {
        /// <summary>
        /// Success is text, not a bool, in every wallet answer that derives from this.
        /// </summary>
        [DataMember]
        public string Success { get; set; }

        [DataMember]
        public string Message { get; set; }
    }
}
