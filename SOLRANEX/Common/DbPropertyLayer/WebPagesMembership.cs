/*
 * Holds a user's membership state: creation and confirmation, the password with its salt and
 * change date, a failure counter with the last failure time, and a verification token with its
 * expiry.
 */
using System;
namespace Common.DbPropertyLayer
{
    public class WebPagesMembership
    {

        public virtual int UserId { get; set; }
     
        public virtual DateTime? CreateDate { get; set; }
      
        public virtual string ConfirmationToken { get; set; }
      
        public virtual bool? IsConfirmed { get; set; }
      
        public virtual DateTime? LastPasswordFailureDate { get; set; }
     
        /// <summary>
        /// Non-nullable, so a new record starts at 0 failures.
        /// </summary>
        public virtual int PasswordFailuresSinceLastSuccess { get; set; }
      
        public virtual string Password { get; set; }

      
        public virtual DateTime? PasswordChangedDate { get; set; }
      
        public virtual string PasswordSalt { get; set; }

      
        public virtual string PasswordVerificationToken { get; set; }

      
        public virtual DateTime? PasswordVerificationTokenExpirationDate { get; set; }
    
    }
}
