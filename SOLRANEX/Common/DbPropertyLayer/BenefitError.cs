/*
 * Records an error text against a string PaymentId, with a Guid Id.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class BenefitError
    {
        public virtual Guid Id { get; set; }

        public virtual string PaymentId { get; set; }

        public virtual string Error { get; set; }
    }
}
