/*
 * Asks for the dashboard's active terminal values of a bank, carrying a SystemPrefrence record as
 * RequestPref along with BankId.
 */
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.DasboardMessages
{
    [DataContract]
    public class FetchActiveTerminalsReq : TransformRequestBase
    {
        [DataMember]
        public SystemPrefrence RequestPref { get; set; }

        [DataMember]
        public long BankId { get; set; }
    }
}
