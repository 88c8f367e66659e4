/*
 * Has every TransactionEmvAuthRes field plus an AcquirerMagneticRes acquirer.
 */
namespace Common.Message.IntegrationMessages.MPGS
{
    public class TransactionMagneticRes : TransactionEmvAuthRes
    {
        public AcquirerMagneticRes acquirer { get; set; }
    }
}
