/*
 * One change to a paper roll stock entry, linked by Inventory_PaperRoll_Id: its time, user id,
 * quantity, transaction type and reason.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class InventoryItemsPaperRollHistory
    {
        public virtual long Id { get; set; }

        public virtual DateTime ActionDate { get; set; }

        public virtual long UserId { get; set; }

        public virtual int Qty { get; set; }

        public virtual string TrxType { get; set; }

        public virtual string Reason { get; set; }

        public virtual long Inventory_PaperRoll_Id { get; set; }
    }
}
