/*
 * Inherits every order field from OrderMagneticRes and adds only chargeback data.
 */
namespace Common.Message.IntegrationMessages.MPGS
{
    public class OrderEmvAuthRes : OrderMagneticRes
    {
        public ChargebackEmvAuthRes chargeback { get; set; }
    }
}
