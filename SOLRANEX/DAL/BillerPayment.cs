/*
 * Join entity pairing one biller with one payment method through both ids and navigations.
 */
namespace DAL
{
    public class BillerPayment
    {
        public int Id { get; set; }
        public int BillerId { get; set; }
        public int PaymentMethodId { get; set; }

        public virtual Biller Biller { get; set; }
        public virtual PaymentMethod PaymentMethod { get; set; }
    }
}
