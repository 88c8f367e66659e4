/*
 * Request that names the bank, by BankId, whose SystemPrefrence settings are to be fetched.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.SysPrefrencesMessages
{
    [DataContract]
    public class FetchSysPrefrenceReq : TransformRequestBase
    {
        [DataMember]
        public long BankId { get; set; }
    }
}
