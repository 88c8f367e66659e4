/*
 * Aggregator variant of TransactionMDR, adding no members of its own.
 */
namespace Common.DbPropertyLayer
{
    public class AggTransactionMDR : TransactionMDR
    {
    }
}
