/*
 * Entity for a communication log row: nullable links to a transaction log, message type and
 * format, batch, merchant and terminal, plus timestamps and file data.
 */
using System;

namespace SOLRANEX.EntityDBHelper
{
    public class CommunicationLog
    {
        public long Id { get; set; }
        public long? TransactionLogId { get; set; }
        public int? MessageTypeId { get; set; }
        public int? MessageFormatId { get; set; }
        public int? BatchId { get; set; }
        public DateTime? InsertionDate { get; set; }
        public DateTime? LastUpdateDate { get; set; }
        /// <summary>
        /// RequestDateTime is held as a string, unlike the two DateTime? columns.
        /// </summary>
        public string RequestDateTime { get; set; }
        public string ServiceName { get; set; }
        public int? MerchantRefId { get; set; }
        public int? TerminalNodeId { get; set; }
        public int? FileIndex { get; set; }
        public string FilePrefix { get; set; }
    }
}
