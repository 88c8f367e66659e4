/*
 * Search by currency code and by currency name, added to the members of SearchRequestBase.
 */
using System.Runtime.Serialization;

namespace Common.Message.ExchangeRatesMessages
{
    [DataContract]
    public class SearchExchangeRateReq : SearchRequestBase
    {
        [DataMember]
        public string CurrencyCode { get; set; }

        [DataMember]
        public string CurrencyName { get; set; }
    }
}
