/*
 * Carries the same three balance values as ShadowBalance, but without an account type.
 */
namespace Common.DbPropertyLayer
{
    public class UpdateShadowBalance
    {
        public virtual int MerchantRefId { get; set; }
        public virtual decimal BalanceLimit { get; set; }
        public virtual decimal CurrentBalance { get; set; }
        public virtual decimal BookedBalance { get; set; }
    }
}
