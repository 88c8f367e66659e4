/*
 * Request to unregister a mobile number within a bank; it also names a TahweelSchemeId, which is
 * held as a string.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.SysPrefrencesMessages
{
    [DataContract]
    public class UnregisterMobileReq : TransformRequestBase
    {
        [DataMember]
        public long BankId { get; set; }

        [DataMember]
        public string MobileNumber { get; set; }

        [DataMember]
        public string TahweelSchemeId { get; set; }
    }
}
