/*
 * Entity holding a login, password and SSL certificate details (file name, raw bytes and
 * certificate password), plus the merchants linked to it.
 */
using System.Collections.Generic;

namespace SOLRANEX.EntityDBHelper
{
    public class EPGAccount
    {
        public EPGAccount()
        {
            // Merchants starts as an empty set, so a new account can take merchants before it is
            // saved.
            this.Merchants = new HashSet<Merchant>();
        }

        public long Id { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string SSLCertFile { get; set; }
        public byte[] SSLCertContent { get; set; }
        public string SSLCertPassword { get; set; }
        public string Customer { get; set; }

        public virtual ICollection<Merchant> Merchants { get; set; }
    }
}
