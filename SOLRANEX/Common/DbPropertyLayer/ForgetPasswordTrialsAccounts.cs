/*
 * One forgot-password attempt: user name, mobile number, creation time and OtpCode.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class ForgetPasswordTrialsAccounts
    {
        public virtual long Id { get; set; }

        public virtual string UserName { get; set; }

        public virtual DateTime DateTimeCreated { get; set; }

        public virtual string UserMobileNumber { get; set; }

        /// <summary>
        /// An int holds no leading zeros.
        /// </summary>
        public virtual int OtpCode { get; set; }
    }
}
