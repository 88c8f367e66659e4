/*
 * Holds a bank's named template for one terminal type, with a deleted flag and creation and update
 * times; all members are plain virtual auto-properties.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class BankMDRTemplate
    {
        public virtual long Id { get; set; }

        public virtual long BankId { get; set; }

        public virtual string TemplateName { get; set; }

        public virtual bool IsDeleted { get; set; }

        public virtual DateTime CreateDate { get; set; }

        public virtual DateTime? UpdateDate { get; set; }

        public virtual int TerminalTypeId { get; set; }
    }
}
