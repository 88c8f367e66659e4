/*
 * Returns withdrawal history as a single string in TransactionlList, not a typed list, with a
 * DecimalFraction beside it.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.TransactionMessages
{
    [DataContract]
    public class SearchWithdrawalHistoryRes : TransformResponseBase
    {
        [DataMember]
        public int DecimalFraction { get; set; }

        [DataMember]
        public string TransactionlList { get; set; }
    }
}
