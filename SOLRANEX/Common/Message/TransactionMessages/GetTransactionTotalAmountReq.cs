using System;

namespace Common.Message.TransactionMessages
{
    /// <summary>
    /// Filter of the billing report's subscription fees query.
    /// </summary>
    public class GetTransactionTotalAmountReq
    {
        public long? BankId { get; set; }
        public bool IsSystem { get; set; }
        /// <summary>
        /// Not nullable, so a filter left unset starts at DateTime.MinValue.
        /// </summary>
        public DateTime StartDate { get; set; }
    }
}
