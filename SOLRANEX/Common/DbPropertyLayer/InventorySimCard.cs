/*
 * A SIM card in stock: its serial number and operator, optional purchase and deploy dates, status,
 * terminal node and bank, and a deleted flag.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class InventorySimCard
    {
        public virtual long Id { get; set; }

        public virtual string SerialNumber { get; set; }

        public virtual DateTime? PurchasedDate { get; set; }

        public virtual DateTime? DeployDate { get; set; }

        public virtual int? StatusId { get; set; }

        public virtual bool IsDeleted { get; set; }

        public virtual int? TerminalNodeId { get; set; }

        public virtual string Operator { get; set; }

        public virtual long? BankId { get; set; }
    }
}
