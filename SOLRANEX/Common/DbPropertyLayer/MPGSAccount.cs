/*
 * Holds a merchant's MPGS account: user name, password and URL, the merchant and bank host ids it
 * belongs to, and deleted and optional sub-merchant flags.
 */
namespace Common.DbPropertyLayer
{
    public class MPGSAccount
    {
        public virtual long Id { get; set; }

        public virtual string UserName { get; set; }

        public virtual string Password { get; set; }

        public virtual string URL { get; set; }

        public virtual string MerchantName { get; set; }

        public virtual long MerchantRefId { get; set; }

        public virtual bool IsDeleted { get; set; }

        public virtual long BankHostId { get; set; }

        public virtual bool? IsSubMerchant { get; set; }
    }
}
