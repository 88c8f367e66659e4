/*
 * Lists the ways an order may be paid; aliases such as OnlyIPG share Card's value, so only the
 * stored number decides the method.
 */
namespace INVCHost
{
    /// <summary>The ways a payment order may be paid (InvoiceOrder.PaymentMethod).</summary>
    public enum InvoiceHostPaymentMethod
    {
        None = 0,
        Card = 1,
        OnlyIPG = Card,
        Tahweel = 2,
        OnlyWallet = Tahweel,
        TahweelOrCard = 3,
        Both = TahweelOrCard,
        IpgAndWallet = TahweelOrCard,
        Cash = 4,
        PayOnDelivery = 5,
        COD = PayOnDelivery,
        TahweelAndMVisa = 6,
        TahweelMVisaAndCard = 7,
        TahweelOrMVisa = 8
    }
}
