/*
 * The balance is sent as a long, not a decimal, with a DecimalFraction integer beside it.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.TransactionMessages
{
    [DataContract]
    public class FetchMerchantBalanceRes : TransformResponseBase
    {
        [DataMember]
        public int DecimalFraction { get; set; }

        [DataMember]
        public long MerchantBalance { get; set; }
    }
}
