/*
 * Holds a merchant's MiGS account on a bank host: the AMA merchant id, user, password, access code
 * and secret hash key, with a soft-delete flag.
 */
namespace Common.DbPropertyLayer
{
    public class MiGSAccount
    {
        public virtual long Id { get; set; }

        public virtual string AMAMerchantId { get; set; }

        public virtual string AMAUser { get; set; }

        public virtual string AMAPassword { get; set; }

        public virtual string AMAAccessCode { get; set; }

        public virtual string AMASecretHashKey { get; set; }

        public virtual long MerchantRefId { get; set; }

        public virtual bool IsDeleted { get; set; }

        public virtual long BankHostId { get; set; }
    }
}
