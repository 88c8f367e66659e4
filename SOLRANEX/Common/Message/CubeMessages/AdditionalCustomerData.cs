using System.Runtime.Serialization;

namespace Common.Message.CubeMessages
{
    /// <summary>
    /// Customer data a merchant sends with a payment and receives back in its notification.
    /// </summary>
    [DataContract]
    public class AdditionalCustomerData
    {
        /// <summary>
        /// Nullable, so fees that are left out stay null rather than 0.
        /// </summary>
        [DataMember]
        public decimal? AdditionalFees { get; set; }

        [DataMember]
        public string CurrencyTwo { get; set; }

        /// <summary>
        /// The second currency's value is text, unlike AdditionalFees.
        /// </summary>
        [DataMember]
        public string CurrencyTwoValue { get; set; }

        [DataMember]
        public string CustomerMobile { get; set; }

        [DataMember]
        public string MerchantCustomerId { get; set; }

        [DataMember]
        public string MessageCustomer { get; set; }
    }
}
