using System.Runtime.Serialization;
using Framework.Definitions;

namespace Common.Message.CubeMessages.InvoiceCloudMessages
{
    /// <summary>
    /// Asks for the terminal's last payment order still open (HMAC: secure hash over TerminalId and TxnDateTime).
    /// </summary>
    [DataContract]
    public class GetLastOrderReq : RequestBase
    {
        [DataMember]
        public string TerminalId { get; set; }

        [DataMember]
        public string TxnDateTime { get; set; }

        /// <summary>
        /// The hash covers TerminalId and TxnDateTime. Changing either after signing makes it no
        /// longer match.
        /// </summary>
        [DataMember]
        public string HMAC { get; set; }
    }
}
