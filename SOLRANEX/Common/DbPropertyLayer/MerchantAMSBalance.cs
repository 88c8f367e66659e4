/*
 * Holds one optional amount for a merchant and whether it is a withdrawal.
 */
namespace Common.DbPropertyLayer
{
    public class MerchantAMSBalance
    {
        public virtual decimal? Amount { get; set; }
        public virtual bool IsWithdrawal { get; set; }
        public virtual int? MerchantRefID { get; set; }
    }
}
