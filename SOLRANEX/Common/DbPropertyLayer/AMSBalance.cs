/*
 * A merchant's balance row, keyed by merchant reference, holding the current balance and an
 * optional maximum limit, both nullable.
 */
namespace Common.DbPropertyLayer
{
    public class AMSBalance
    {
        public virtual long AMSBalanceId { get; set; }

        public virtual long MerchantRefID { get; set; }

        public virtual decimal? Balance { get; set; }

        public virtual decimal? MaxBalanceLimit { get; set; }
    }
}
