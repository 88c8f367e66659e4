/*
 * Logs one login trial of a user with its date and time, IP address and notes.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class LoginTrialsDetails
    {
        public virtual long Id { get; set; }

        public virtual long UserId { get; set; }

        public virtual DateTime DateTime { get; set; }

        public virtual string IpAddress { get; set; }

        public virtual string Notes { get; set; }
    }
}
