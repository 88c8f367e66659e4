/*
 * Entity holding a CyberSource account's merchant id, keys and identifiers, along with three
 * boolean switches.
 */
namespace SOLRANEX.EntityDBHelper
{
    public class CyberSourceAccount
    {
        public long Id { get; set; }
        public string MerchantId { get; set; }
        public string KeyId { get; set; }
        /// <summary>
        /// Credentials are held as plain strings on the entity and are read back exactly as stored.
        /// </summary>
        public string SecretKey { get; set; }
        public string APIKey { get; set; }
        public string APIKeyIdentifier { get; set; }
        public string OrgUnitId { get; set; }
        public string FingerPrintOrgId { get; set; }
        public string SamsungPayServiceId { get; set; }
        public bool Is3ds2 { get; set; }
        public bool IsIgnoreDM { get; set; }
        public bool IsCallDMwithTxn { get; set; }
    }
}
