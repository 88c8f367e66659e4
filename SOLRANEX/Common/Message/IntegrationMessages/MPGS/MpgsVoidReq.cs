/*
 * MPGS void request made of apiOperation and a transaction naming the targetTransactionId to void.
 * ToString serializes it with Newtonsoft.
 */
using Newtonsoft.Json;

namespace Common.Message.IntegrationMessages.MPGS
{
    public class MPGSVoidReq : ExternalRequestBase
    {
        public string apiOperation { get; set; }
        public TransactionVoidReq transaction { get; set; }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class TransactionVoidReq
    {
        /// <summary>
        /// The target id is the only field carried, with no amount or currency.
        /// </summary>
        public string targetTransactionId { get; set; }
    }
}
