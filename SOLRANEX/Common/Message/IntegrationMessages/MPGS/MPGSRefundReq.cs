/*
 * MPGS refund request made of an apiOperation and a transaction with a decimal amount and a
 * currency. ToString returns its Newtonsoft JSON.
 */
using Newtonsoft.Json;

namespace Common.Message.IntegrationMessages.MPGS
{
    public class MPGSRefundReq : ExternalRequestBase
    {
        public string apiOperation { get; set; }

        public RefundTransaction transaction { get; set; }
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class RefundTransaction
    {
        /// <summary>
        /// decimal keeps the amount exact, and Newtonsoft writes it as a JSON number rather than a
        /// string.
        /// </summary>
        public decimal amount { get; set; }
        public string currency { get; set; }

    }
}
