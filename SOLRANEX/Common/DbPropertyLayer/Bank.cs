/*
 * A bank: code, name, a logo and a mono logo as bytes, an active flag, and optional insertion and
 * update dates.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class Bank
    {
        public virtual long Id { get; set; }

        public virtual string Code { get; set; }

        public virtual string Name { get; set; }

        public virtual byte[] Logo { get; set; }

        public virtual byte[] MonoLogo { get; set; }

        public virtual bool IsActive { get; set; }

        public virtual DateTime? InsertionDate { get; set; }

        public virtual DateTime? UpdateDate { get; set; }
    }
}
