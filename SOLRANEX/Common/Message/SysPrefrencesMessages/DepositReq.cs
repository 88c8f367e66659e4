/*
 * Deposit request with a decimal Amount and the sender's and receiver's mobile numbers, kept as
 * strings so leading zeros and plus signs survive.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.SysPrefrencesMessages
{
    [DataContract]
    public class DepositReq : TransformRequestBase
    {
        [DataMember]
        public decimal Amount { get; set; }

        [DataMember]
        public string ReceiverMobileNumber { get; set; }

        [DataMember]
        public string SenderMobileNumber { get; set; }
    }
}
