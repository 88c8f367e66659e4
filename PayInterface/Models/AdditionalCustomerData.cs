namespace PayInterface.Models
{
    /// <summary>The merchant's extra customer data carried with the card form (CardPaymentModel.AdditionalCustomerData, as JSON).</summary>
    public class AdditionalCustomerData
    {
        public string CustomerMobile { get; set; }
        public string MerchantCustomerId { get; set; }
        public string MessageCustomer { get; set; }
        public string CurrencyTwo { get; set; }
        public string CurrencyTwoValue { get; set; }
        public decimal? AdditionalFees { get; set; }
        public string TokenCustomerId { get; set; }
        public string TokenCustomerSession { get; set; }
    }
}
