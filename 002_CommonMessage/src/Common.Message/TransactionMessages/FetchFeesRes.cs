using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.TransactionMessages
{
    [DataContract]
    public class FetchFeesRes : TransformResponseBase
    {
        [DataMember]
        public int DecimalFraction { get; set; }

        [DataMember]
        public decimal? ListFees { get; set; }
    }
}
