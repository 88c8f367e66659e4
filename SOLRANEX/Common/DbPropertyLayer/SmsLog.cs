/*
 * Records one sent SMS: the recipient number, message text, time, status text, the API value and
 * an optional bank.
 */
using System;
namespace Common.DbPropertyLayer
{

    public class SmsLog
    {

        public virtual long Id { get; set; }
        public virtual string ToMobileNumber { get; set; }
        public virtual string SMS { get; set; }
        public virtual DateTime DateTime { get; set; }
        public virtual string Status { get; set; }
        public virtual string API { get; set; }
        public virtual long? BankId { get; set; }

    }
}
