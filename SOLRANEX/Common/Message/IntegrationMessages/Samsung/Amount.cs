namespace Common.Message.IntegrationMessages.Samsung
{
    /// <summary>
    /// Amount of a Samsung Pay transaction (in currency units).
    /// </summary>
    public class Amount
    {
        /// <summary>
        /// A decimal, so 12.50 stays 12.50 rather than 1250 as in the PayMob cents fields.
        /// </summary>
        public decimal total { get; set; }
        public string currency { get; set; }
    }
}
