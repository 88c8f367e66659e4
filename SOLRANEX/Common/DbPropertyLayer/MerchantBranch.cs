/*
 * Holds one branch of a merchant: code, name, address, insertion, update and deletion dates, a
 * soft-delete flag, an optional refund flag and an optional state city id.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class MerchantBranch
    {
        public virtual long Id { get; set; }

        public virtual string Code { get; set; }

        public virtual string Name { get; set; }

        public virtual string Address { get; set; }

        public virtual DateTime InsertionDate { get; set; }

        public virtual DateTime? UpdateDate { get; set; }

        public virtual long MerchantRefId { get; set; }

        public virtual bool IsDeleted { get; set; }

        public virtual bool? CanRefund { get; set; }

        public virtual DateTime? DeletionDate { get; set; }

        public virtual long? StateCityId { get; set; }
    }
}
