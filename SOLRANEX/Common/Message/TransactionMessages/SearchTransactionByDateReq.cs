using System;
using System.Runtime.Serialization;

namespace Common.Message.TransactionMessages
{
    /// <summary>
    /// Transactions of a merchant (and terminal) between two dates, a page of them.
    /// </summary>
    [DataContract]
    public class SearchTransactionByDateReq : SearchRequestBase
    {
        /// <summary>
        /// Both dates are non-nullable, so a date left unset is sent as DateTime.MinValue, not
        /// null. The lowercase names are the wire names.
        /// </summary>
        [DataMember]
        public DateTime startDate { get; set; }

        [DataMember]
        public DateTime endDate { get; set; }

        [DataMember]
        public int? MerchantRefID { get; set; }

        [DataMember]
        public long? BankId { get; set; }

        [DataMember]
        public decimal? TerminalID { get; set; }
    }
}
