/*
 * Asks to delete an exchange rate, carrying the whole ExchangeRate record rather than only its id.
 */
using System.Runtime.Serialization;
using Common.DbPropertyLayer;
using Framework.Definitions.Transform;

namespace Common.Message.ExchangeRatesMessages
{
    [DataContract]
    public class DeleteExchangeRateReq : TransformRequestBase
    {
        [DataMember]
        public ExchangeRate ExRate { get; set; }
    }
}
