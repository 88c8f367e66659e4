/*
 * Plain class with no serializer attributes. The amounts are decimals, with DecimalPlace given
 * beside them. TrxnAction, MethodId and TransactionType are plain ints with no enum type, and
 * BankId is nullable.
 */
namespace Common.Message.Framework.core
{
    /// <summary>
    /// A transaction's effect on a merchant's shadow balance.
    /// </summary>
    public class ShadowBalanceReq
    {
        public long MerchantRefId { get; set; }
        public decimal TrxnAmount { get; set; }
        public int TrxnAction { get; set; }
        public int MethodId { get; set; }
        public decimal TrxnNetAmount { get; set; }
        public bool CheckBalanceWithWithdrawal { get; set; }
        public bool ExcludeBalanceLimit { get; set; }
        public int TransactionType { get; set; }
        public decimal OriginalTrxnAmount { get; set; }
        public int DecimalPlace { get; set; }
        public long? BankId { get; set; }
    }
}
