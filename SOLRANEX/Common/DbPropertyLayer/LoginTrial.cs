/*
 * Keeps, per user, a count of login trials and the date of the last login.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class LoginTrial
    {
        public virtual long Id { get; set; }

        public virtual long UserId { get; set; }

        public virtual DateTime LastLoginDate { get; set; }

        public virtual int TrialCount { get; set; }
    }
}
