/*
 * Carries a PaymentMethod choice, the MomoPaySubMerchantsData model and decimal totals for
 * commission, logistic fees and discounts.
 */
using PayInterface.Enums;
using PayInterface.Messages.Cube.Base;
using System.Runtime.Serialization;

namespace PayInterface.Messages.Cube
{
    [DataContract]
    public class CheckPaymentMethodRequest : PayLinkRequestBase
    {
        /// <summary>
        /// Nullable, so an unspecified method stays null instead of taking the enum's zero value.
        /// </summary>
        [DataMember]
        public PaymentMethod? PaymentMethod { get; set; }

        [DataMember]
        public PayInterface.Models.MomoPaySubMerchantsData MomoPaySubMerchantsData { get; set; }

        [DataMember]
        public decimal TotalCommissionAmount { get; set; }

        [DataMember]
        public decimal TotalLogisticFees { get; set; }

        [DataMember]
        public decimal TotalDiscounts { get; set; }
    }
}
