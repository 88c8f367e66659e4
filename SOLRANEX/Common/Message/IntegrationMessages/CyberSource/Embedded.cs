using System.Collections.Generic;

namespace Common.Message.IntegrationMessages.CyberSource
{
    /// <summary>
    /// Embedded results of a transaction search.
    /// </summary>
    public class Embedded
    {
        /// <summary>
        /// Null unless set; check it before enumerating the summaries.
        /// </summary>
        public List<TransactionSummary> transactionSummaries { get; set; }
    }
}
