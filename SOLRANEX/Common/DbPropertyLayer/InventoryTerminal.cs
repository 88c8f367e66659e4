/*
 * Holds one inventory terminal as plain properties: its serial number, optional purchase and
 * deploy dates, a deleted flag and optional ids for status, node, type, model and bank.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class InventoryTerminal
    {
        public virtual int Id { get; set; }

        public virtual string SerialNumber { get; set; }

        public virtual DateTime? PurchasedDate { get; set; }

        public virtual DateTime? DeployDate { get; set; }

        public virtual int? StatusId { get; set; }

        public virtual bool IsDeleted { get; set; }

        public virtual int? TerminalNodeId { get; set; }

        public virtual int? TerminalTypeId { get; set; }

        public virtual int? TerminalModelId { get; set; }

        public virtual long? BankId { get; set; }
    }
}
