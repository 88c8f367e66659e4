/*
 * One account's Benefit settings under a long Id: TranportalID, resource key, URL, password and
 * IV, all as strings.
 */
namespace Common.DbPropertyLayer
{
    public class BenefitAccount
    {
        public virtual long Id { get; set; }

        public virtual string TranportalID { get; set; }

        public virtual string ResourceKey { get; set; }

        public virtual string URL { get; set; }

        public virtual string Password { get; set; }

        public virtual string IV { get; set; }
    }
}
