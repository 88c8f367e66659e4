namespace PayInterface.Models
{
    /// <summary>Customer data a merchant's light box sends with the payment.</summary>
    public class AdditionalCustomerDataReq
    {
        public string CustomerEmail { get; set; }
        public bool ShowCustomerEmail { get; set; }
        public string CustomerMobile { get; set; }
        public bool ShowCustomerMobile { get; set; }
        public string MerchantCustomerId { get; set; }
        public string MessageCustomer { get; set; }
        public string CurrencyTwo { get; set; }
        public string CurrencyTwoValue { get; set; }
        public decimal? AdditionalFees { get; set; }
        public string TokenCustomerId { get; set; }
        public string TokenCustomerSession { get; set; }
        /// <summary>The payer enters the amount (dynamic QR).</summary>
        public bool? ConsumerEnterAmount { get; set; }
    }
}
