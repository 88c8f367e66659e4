/*
 * Pins the names, the refund check and the signed net totals that TransactionTypeUtility computes
 * from a transaction's type and processing code.
 */
using SOLRANEX.Utilities;
using Xunit;

namespace SOLRANEX.Tests
{
    public class TransactionTypeUtilityTests
    {
        [Theory]
        [InlineData(200, 0, false, "Sale")]
        [InlineData(200, 20000, false, "Void Sale")]
        [InlineData(200, 200000, false, "Refund")]
        [InlineData(400, 0, false, "Reversal")]
        public void WrapTransactionType_names_card_transactions(int type, int processingCode, bool offline, string expected)
        {
            Assert.Equal(expected, TransactionTypeUtility.WrapTransactionType(type, processingCode, offline));
        }

        [Fact]
        public void TransactionIsRefund_tells_refunds_from_sales_and_voids()
        {
            Assert.True(TransactionTypeUtility.TransactionIsRefund(200, 200000));
            Assert.False(TransactionTypeUtility.TransactionIsRefund(200, 0));
            Assert.False(TransactionTypeUtility.TransactionIsRefund(200, 20000));
        }

        [Fact]
        public void SumTotalNet_adds_fee_and_tip_and_turns_refunds_negative()
        {
            // 100 + 10 + 2.5 gives 112.5; the refund flag negates it, and a fifth argument of 5
            // instead of 0 makes the total 0.
            Assert.Equal(112.5m, TransactionTypeUtility.SumTotalNet(100m, 10m, 2.5m, 1, 0, false));
            Assert.Equal(-112.5m, TransactionTypeUtility.SumTotalNet(100m, 10m, 2.5m, 1, 0, true));
            Assert.Equal(0m, TransactionTypeUtility.SumTotalNet(100m, 10m, 2.5m, 1, 5, false));
        }

        [Fact]
        public void SumTotalNetCardTransactions_signs_by_type_and_ignores_other_types()
        {
            // With a null third amount, 100 + 1 gives 101; type 2 negates it, and an unlisted type
            // such as 99 contributes 0.
            Assert.Equal(101m, TransactionTypeUtility.SumTotalNetCardTransactions(100m, 1m, null, 1));
            Assert.Equal(-101m, TransactionTypeUtility.SumTotalNetCardTransactions(100m, 1m, null, 2));
            Assert.Equal(0m, TransactionTypeUtility.SumTotalNetCardTransactions(100m, 1m, null, 99));
            Assert.True(TransactionTypeUtility.CountCardTransactions(23));
            Assert.False(TransactionTypeUtility.CountCardTransactions(99));
        }
    }
}
