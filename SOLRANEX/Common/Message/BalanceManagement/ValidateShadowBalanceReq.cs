using Common.DbPropertyLayer;

namespace Common.Message.BalanceManagement
{
    /// <summary>
    /// A movement of a merchant's shadow balance for a transaction: its amount (TxnAmount, minor units), MDR and net amount.
    /// </summary>
    public class ValidateShadowBalanceReq
    {
        public int? CurrencyId { get; set; }

        public Merchant CurrentMerchant { get; set; }

        public string TerminalId { get; set; }

        public long TrxnId { get; set; }

        public int TxnTypeId { get; set; }

        /// <summary>
        /// A string, while MDRValue and NetAmount are decimals, so it must be parsed before it is
        /// used with them.
        /// </summary>
        public string TxnAmount { get; set; }

        public decimal MDRValue { get; set; }

        public decimal NetAmount { get; set; }

        public bool IsSetNetAmount { get; set; }

        public Transaction Transaction { get; set; }
    }
}
