/*
 * Response with the FeesViewModel rows found and a DecimalFraction sent alongside them.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.TransactionMessages
{
    [DataContract]
    public class FetchFeesRes : TransformResponseBase
    {
        [DataMember]
        public int DecimalFraction { get; set; }

        [DataMember]
        public List<FeesViewModel> ListFees { get; set; }
    }
}
