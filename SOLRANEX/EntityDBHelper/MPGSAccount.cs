/*
 * Entity for a merchant's MPGS account: credentials, endpoint URL, bank host, an IsDeleted flag
 * and a sub-merchant flag.
 */
namespace SOLRANEX.EntityDBHelper
{
    public class MPGSAccount
    {
        public long Id { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string URL { get; set; }
        public string MerchantName { get; set; }
        public long MerchantRefId { get; set; }
        public bool IsDeleted { get; set; }
        public long BankHostId { get; set; }
        /// <summary>
        /// IsSubMerchant is nullable, unlike IsDeleted.
        /// </summary>
        public bool? IsSubMerchant { get; set; }
    }
}
