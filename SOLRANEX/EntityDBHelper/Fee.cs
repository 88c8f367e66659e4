/*
 * Entity for a fee setting: a type and type value, an optional percentage with min and max, an
 * optional flat fee and an optional bank link. A null amount means no value is set.
 */
namespace SOLRANEX.EntityDBHelper
{
    public class Fee
    {
        public long Id { get; set; }
        public int Type { get; set; }
        public int TypeValue { get; set; }
        public decimal? Percentage { get; set; }
        public decimal? PercentMax { get; set; }
        public decimal? FlatFee { get; set; }
        public decimal? PercentMin { get; set; }
        public long? BankId { get; set; }
        public bool IsSystem { get; set; }

        public virtual Bank Bank { get; set; }
    }
}
