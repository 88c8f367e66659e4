/*
 * Response carrying two account ids as strings and a BankNotmVisaBin flag that is false unless
 * set.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.MerchantMessages
{
    [DataContract]
    public class mVisaAccountRes : TransformResponseBase
    {
        [DataMember]
        public string AccountId { get; set; }

        [DataMember]
        public bool BankNotmVisaBin { get; set; }

        [DataMember]
        public string MerchantAccountId { get; set; }
    }
}
