/*
 * Returns the matches as SearchExchangeRate rows, a type of its own rather than the ExchangeRate
 * records the fetch answers carry.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.ExchangeRatesMessages
{
    [DataContract]
    public class SearchExchangeRateRes : TransformResponseBase
    {
        [DataMember]
        public List<SearchExchangeRate> ExchangeRates { get; set; }
    }
}
