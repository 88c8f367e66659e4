/*
 * Entity keyed by MerchantRefId through [Key], with an optional link to an EPG account.
 */
using System.ComponentModel.DataAnnotations;

namespace SOLRANEX.EntityDBHelper
{
    public class Merchant
    {
        [Key]
        public int MerchantRefId { get; set; }
        public string MerchantName { get; set; }
        public long? EPGAccountId { get; set; }

        public virtual EPGAccount EPGAccount { get; set; }
    }
}
