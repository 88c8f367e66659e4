/*
 * Pairs a count of SMS messages with the fee amount for them.
 */
namespace Common.DbPropertyLayer
{
    public class SMSFees
    {
        public virtual int SMSCount { get; set; }
        public virtual decimal FeeAmount { get; set; }
    }
}
