namespace Common.DbPropertyLayer
{
    /// <summary>
    /// A transaction as read back from the database with the ISO code of its currency.
    /// </summary>
    public class TransactionData : Transaction
    {
        /// <summary>
        /// Adds only Currency to Transaction, so every Transaction field comes along unchanged.
        /// </summary>
        public virtual string Currency { get; set; }
    }
}
