/*
 * Request for creating an MPGS checkout session. It also declares CheckoutSessionOrder, which the
 * authenticate-payer and initiate-authentication requests reuse, and Interaction, which holds the
 * operation and returnUrl.
 */
namespace Common.Message.IntegrationMessages.MPGS
{
    public class MPGSCheckoutSessionReq : ExternalRequestBase
    {
        public string apiOperation { get; set; }
        public CheckoutSessionOrder order { get; set; }
        public Interaction interaction { get; set; }
        public Transaction transaction { get; set; }
    }

    /// <summary>
    /// Three request types share this order shape, so adding a field changes all of their payloads.
    /// </summary>
    public class CheckoutSessionOrder
    {
        public string id { get; set; }
        public string currency { get; set; }
        /// <summary>
        /// amount is a nullable decimal, so an order can be built with no amount, and null stays
        /// distinct from an explicit 0.
        /// </summary>
        public decimal? amount { get; set; }
        public string reference { get; set; }
        public MPGSOrderSubMerchant subMerchant { get; set; }
    }

    public class Interaction
    {
        public string operation { get; set; }
        public string returnUrl { get; set; }
    }
}
