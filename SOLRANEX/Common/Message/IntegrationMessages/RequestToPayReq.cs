namespace Common.Message.IntegrationMessages
{
    /// <summary>
    /// Order PayMob asks a wallet holder (wallet_notification: his mobile number) to pay.
    /// </summary>
    public class RequestToPayReq : PayMobRequestBase
    {
        /// <summary>
        /// The amount is whole cents as a long, so 100.00 is sent as 10000.
        /// </summary>
        public long amount_cents { get; set; }

        public string currency { get; set; }

        public string merchant_id { get; set; }

        public string merchant_order_id { get; set; }

        public string wallet_notification { get; set; }
    }
}
