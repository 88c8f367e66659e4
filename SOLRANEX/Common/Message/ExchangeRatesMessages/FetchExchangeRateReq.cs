/*
 * Asks for one exchange rate by Id or by CurrencyCode; both are sent, and nothing in this type
 * picks between them.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.ExchangeRatesMessages
{
    [DataContract]
    public class FetchExchangeRateReq : TransformRequestBase
    {
        [DataMember]
        public long Id { get; set; }

        [DataMember]
        public string CurrencyCode { get; set; }
    }
}
