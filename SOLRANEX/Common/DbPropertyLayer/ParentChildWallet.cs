namespace Common.DbPropertyLayer
{
    /// <summary>
    /// A terminal whose code tag (static QR) a merchant prints: its merchant (a parent or child merchant), branch and
    /// wallet and mVisa accounts (GetParentChildWalletRes.ListWallets holds the JSON of these rows).
    /// </summary>
    public class ParentChildWallet
    {
        public virtual int MerchantRefId { get; set; }
        /// <summary>
        /// MerchantId and TerminalId are decimals, while NodeId is an int.
        /// </summary>
        public virtual decimal MerchantId { get; set; }
        public virtual string MerchantName { get; set; }
        public virtual string Address { get; set; }
        public virtual long? BankId { get; set; }
        public virtual long? MerchantBranchId { get; set; }
        public virtual int NodeId { get; set; }
        public virtual decimal TerminalId { get; set; }
        public virtual string TerminalName { get; set; }
        /// <summary>
        /// The two flags pair with the nullable WalletAccountId and mVisaAccountId below.
        /// </summary>
        public virtual bool IsTahweel { get; set; }
        public virtual bool IsMVisa { get; set; }
        public virtual long? WalletAccountId { get; set; }
        public virtual long? mVisaAccountId { get; set; }
        public virtual int TotalCount { get; set; }
    }
}
