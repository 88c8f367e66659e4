/*
 * Maps one audit detail row: who acted, from which IP address and when, the action's name and
 * value, and the bank, with a total count.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class SearchAuditDetailsLog
    {
        public virtual int AuditLogId { get; set; }

        public virtual int AuditId { get; set; }

        public virtual DateTime? ActionDate { get; set; }

        public virtual string UserName { get; set; }

        public virtual string IPAddress { get; set; }

        public virtual string ActionName { get; set; }

        public virtual string ActionValue { get; set; }

        /// <summary>
        /// ActionType and OperationType are nullable ints, and nothing in this class gives their
        /// values a meaning.
        /// </summary>
        public virtual int? ActionType { get; set; }

        public virtual int? OperationType { get; set; }

        public virtual long? BankId { get; set; }

        /// <summary>
        /// OldDataUpdateSerialized stays a plain string, and nothing here parses it.
        /// </summary>
        public virtual string OldDataUpdateSerialized { get; set; }

        public virtual int TotalCount { get; set; }
    }
}
