namespace Portal.ViewModels
{
    /// <summary>
    /// A line of an account's payment on the receipt: a label (English/Arabic) with either a text or an amount.
    /// </summary>
    public class ServicePaymentDetails
    {
        public string Service { get; set; }
        public string ServiceAr { get; set; }
        public string ServiceInfo { get; set; }
        /// <summary>
        /// Amount is a plain decimal, so a line that carries only ServiceInfo still holds zero
        /// here.
        /// </summary>
        public decimal Amount { get; set; }
        public string Currency { get; set; }
    }
}
