/*
 * Data contract with no base class, pairing an int merchant ref id with a decimal amount.
 */
using System.Runtime.Serialization;

namespace Common.Message.MoMoPayManagement
{
    [DataContract]
    public class RefundMerchant
    {
        [DataMember]
        public int MerchantRefId { get; set; }

        [DataMember]
        public decimal Amount { get; set; }
    }
}
