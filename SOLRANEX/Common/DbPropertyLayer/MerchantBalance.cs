/*
 * Lists one merchant with its shadow and AMS balances as decimals, and a TotalCount of rows.
 */
namespace Common.DbPropertyLayer
{
    public class MerchantBalance
    {
        public virtual long MerchantRefId { get; set; }

        public virtual string MerchantId { get; set; }

        public virtual string MerchantName { get; set; }

        public virtual decimal shadowBalance { get; set; }

        public virtual decimal amsBalance { get; set; }

        public virtual int TotalCount { get; set; }
    }
}
