namespace Common.DbPropertyLayer
{
    /// <summary>
    /// A transaction type of the lookup (solranex_GetTransactionTypes): its id, name, channel and whether it refunds.
    /// </summary>
    public class LookupTransactionType
    {
        public virtual int TransactionTypeId { get; set; }

        public virtual string TransactionTypeName { get; set; }

        /// <summary>
        /// The channel is an int code, and IsRefund marks refund types apart from the name.
        /// </summary>
        public virtual int TransactionChannel { get; set; }

        public virtual bool IsRefund { get; set; }
    }
}
