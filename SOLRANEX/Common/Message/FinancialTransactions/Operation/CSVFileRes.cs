/*
 * Returns the operations order transaction rows that match a CSVFileReq filter as one full,
 * unpaged list.
 */
using Common.Message.CubeMessages.PayLink;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Common.Message.FinancialTransactions.Operation
{
    public class CSVFileRes : PayLinkResponseBase
    {
        [DataMember]
        public List<OrderTransactionsDTO> OrderTransactionsRes { get; set; }
    }
}
