/*
 * Account summary totals for wallet, POS and e-commerce, each a decimal, with DecimalFraction sent
 * beside them as a plain integer.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.DasboardMessages
{
    [DataContract]
    public class FetchAccountSummaryRes : TransformResponseBase
    {
        [DataMember]
        public int DecimalFraction { get; set; }

        [DataMember]
        public decimal WalletTotal { get; set; }

        [DataMember]
        public decimal POSTotal { get; set; }

        [DataMember]
        public decimal EcommerceTotal { get; set; }
    }
}
