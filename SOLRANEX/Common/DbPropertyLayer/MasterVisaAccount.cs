/*
 * Holds one account id with a merchant account id and a flag for whether it is a merchant's.
 */
namespace Common.DbPropertyLayer
{
    public class MasterVisaAccount
    {
        public virtual long Id { get; set; }

        public virtual string AccountId { get; set; }

        public virtual string MerchantAccountId { get; set; }

        public virtual bool IsMerchant { get; set; }
    }
}
