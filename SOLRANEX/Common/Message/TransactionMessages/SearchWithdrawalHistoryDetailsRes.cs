/*
 * Returns withdrawal history detail rows as a typed list, together with a DecimalFraction sent
 * beside their amounts.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.TransactionMessages
{
    [DataContract]
    public class SearchWithdrawalHistoryDetailsRes : TransformResponseBase
    {
        [DataMember]
        public int DecimalFraction { get; set; }

        [DataMember]
        public List<Common.DbPropertyLayer.WithdrawalHistoryDetailsSearch> TransactionlList { get; set; }
    }
}
