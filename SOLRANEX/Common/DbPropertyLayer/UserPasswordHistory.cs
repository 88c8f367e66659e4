/*
 * Records one password change for a user: when it happened and the stored password value.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class UserPasswordHistory
    {
        public virtual long Id { get; set; }
        public virtual int UserId { get; set; }
        public virtual DateTime ChangeDate { get; set; }
        public virtual string UserPassword { get; set; }
    }
}
