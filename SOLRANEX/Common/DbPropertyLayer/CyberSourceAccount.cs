/*
 * Holds a CyberSource merchant account: merchant id, key and API credentials, organisation and
 * fingerprint ids, a Samsung Pay service id and three behaviour flags.
 */
namespace Common.DbPropertyLayer
{
    public class CyberSourceAccount
    {
        public virtual long Id { get; set; }

        public virtual string MerchantId { get; set; }

        public virtual string KeyId { get; set; }

        public virtual string SecretKey { get; set; }

        public virtual string APIKey { get; set; }

        public virtual string APIKeyIdentifier { get; set; }

        public virtual string OrgUnitId { get; set; }

        public virtual string FingerPrintOrgId { get; set; }

        public virtual string SamsungPayServiceId { get; set; }

        /// <summary>
        /// Plain bools, so an unset flag reads false.
        /// </summary>
        public virtual bool Is3ds2 { get; set; }

        public virtual bool IsIgnoreDM { get; set; }

        public virtual bool IsCallDMwithTxn { get; set; }
    }
}
