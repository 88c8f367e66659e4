/*
 * A fee rule with an int Type and TypeValue, an optional percentage with min and max, an optional
 * flat fee, an optional bank and a system flag.
 */
namespace Common.DbPropertyLayer
{
    public class Fees
    {
        public virtual long Id { get; set; }

        public virtual int Type { get; set; }

        public virtual int TypeValue { get; set; }

        public virtual decimal? Percentage { get; set; }

        public virtual decimal? PercentMax { get; set; }

        public virtual decimal? FlatFee { get; set; }

        public virtual decimal? PercentMin { get; set; }

        public virtual long? BankId { get; set; }

        public virtual bool IsSystem { get; set; }
    }
}
