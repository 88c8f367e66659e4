/*
 * Asks for all exchange rates; it carries no filter of its own.
 */
using System.Runtime.Serialization;
using Framework.Definitions.Transform;

namespace Common.Message.ExchangeRatesMessages
{
    [DataContract]
    public class FetchAllExchangeRateReq : TransformRequestBase
    {
    }
}
