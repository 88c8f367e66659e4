/*
 * Links one integer Bin value to a bank, with a deleted flag and the time the row was inserted.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class BankOnusBin
    {
        public virtual long Id { get; set; }

        public virtual long BankId { get; set; }

        public virtual int Bin { get; set; }

        public virtual bool IsDeleted { get; set; }

        public virtual DateTime InsertionDate { get; set; }
    }
}
