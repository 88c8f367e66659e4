/*
 * Holds one verification code for a user, with its message, its date and time kept in two fields,
 * and its expiry time.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class LoginVerification
    {
        public virtual long Id { get; set; }

        public virtual int UserId { get; set; }

        public virtual string Message { get; set; }

        public virtual string VerifactionCode { get; set; }

        public virtual DateTime Date { get; set; }

        public virtual TimeSpan Time { get; set; }

        public virtual DateTime ExpiryTime { get; set; }
    }
}
