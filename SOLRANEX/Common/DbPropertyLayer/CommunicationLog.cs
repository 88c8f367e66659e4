/*
 * Logs one message exchange: the transaction log, message type and format, batch, merchant and
 * terminal it relates to, all nullable, with insertion and update times and a file index and
 * prefix.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class CommunicationLog
    {
        public virtual long Id { get; set; }

        public virtual long? TransactionLogId { get; set; }

        public virtual int? MessageTypeId { get; set; }

        public virtual int? MessageFormatId { get; set; }

        public virtual int? BatchId { get; set; }

        public virtual DateTime? InsertionDate { get; set; }

        public virtual DateTime? LastUpdateDate { get; set; }

        /// <summary>
        /// Kept as a string, unlike the DateTime fields above it.
        /// </summary>
        public virtual string RequestDateTime { get; set; }

        public virtual string ServiceName { get; set; }

        public virtual int? MerchantRefId { get; set; }

        public virtual int? TerminalNodeId { get; set; }

        public virtual int? FileIndex { get; set; }

        public virtual string FilePrefix { get; set; }
    }
}
