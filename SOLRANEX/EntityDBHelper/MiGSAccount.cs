/*
 * Entity for a merchant's MiGS account: its AMA-prefixed identifiers, credentials and hash key,
 * plus the bank host and an IsDeleted flag.
 */
namespace SOLRANEX.EntityDBHelper
{
    public class MiGSAccount
    {
        public long Id { get; set; }
        public string AMAMerchantId { get; set; }
        public string AMAUser { get; set; }
        public string AMAPassword { get; set; }
        public string AMAAccessCode { get; set; }
        public string AMASecretHashKey { get; set; }
        public long MerchantRefId { get; set; }
        public bool IsDeleted { get; set; }
        public long BankHostId { get; set; }
    }
}
