namespace Portal.Areas.BankManagement
{
    /// <summary>
    /// How a bank settles its merchants' transactions (the bank's data-transfer-file settlement type, stored as its number):
    /// by settlement file, by POS settlement, or both.
    /// </summary>
    public enum SettlementType
    {
        /// <summary>
        /// Values start at 1, so default(SettlementType) 0 names no member.
        /// </summary>
        Settlement = 1,
        Both = 2,
        POST = 3
    }
}
