/*
 * One message on a merchant request: its text, date, the user id and the MerchantRequestId it
 * belongs to.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class MerchantRequestMessage
    {
        public virtual long Id { get; set; }

        public virtual string MessageDetails { get; set; }

        public virtual DateTime MessageDate { get; set; }

        public virtual int UserId { get; set; }

        public virtual long MerchantRequestId { get; set; }
    }
}
