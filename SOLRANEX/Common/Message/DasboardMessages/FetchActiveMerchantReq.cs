/*
 * Asks for the dashboard's merchant counts of the one bank given by BankId.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.DasboardMessages
{
    [DataContract]
    public class FetchActiveMerchantReq : TransformRequestBase
    {
        [DataMember]
        public long BankId { get; set; }
    }
}
