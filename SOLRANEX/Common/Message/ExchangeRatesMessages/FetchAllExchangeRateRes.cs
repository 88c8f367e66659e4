/*
 * Returns every exchange rate as a list of ExchangeRate records; the list is null until it is set.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.ExchangeRatesMessages
{
    [DataContract]
    public class FetchAllExchangeRateRes : TransformResponseBase
    {
        [DataMember]
        public List<ExchangeRate> ExchangeRates { get; set; }
    }
}
