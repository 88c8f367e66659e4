/*
 * Has the fields of OrderMagneticRes plus a ChargebackVoidRes chargeback, and adds nothing else.
 */
namespace Common.Message.IntegrationMessages.MPGS
{
    public class OrderVoidRes : OrderMagneticRes
    {
        public ChargebackVoidRes chargeback { get; set; }
    }
}
