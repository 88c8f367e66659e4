/*
 * Records one action taken on an inventory terminal: what was done, when, by which user, with
 * notes and an optional terminal status id.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class InventoryTerminalHistory
    {
        public virtual long Id { get; set; }

        public virtual string Action { get; set; }

        public virtual DateTime ActionDate { get; set; }

        public virtual long UserId { get; set; }

        public virtual string Notes { get; set; }

        public virtual int? TerminalStatusId { get; set; }

        public virtual int InventoryId { get; set; }
    }
}
