/*
 * Entity recording one password-reset attempt: user name, mobile number, creation time and a
 * numeric OTP code.
 */
using System;

namespace SOLRANEX.EntityDBHelper
{
    public class ForgetPasswordTrial
    {
        public long Id { get; set; }
        public string UserName { get; set; }
        public DateTime DateTimeCreated { get; set; }
        public string UserMobileNumber { get; set; }
        public int OtpCode { get; set; }
    }
}
