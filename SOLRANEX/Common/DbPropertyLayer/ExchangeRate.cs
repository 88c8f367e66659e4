/*
 * A currency's name and code with its decimal buy and sell rates.
 */
namespace Common.DbPropertyLayer
{
    public class ExchangeRate
    {
        public virtual long Id { get; set; }

        public virtual string CurrencyName { get; set; }

        public virtual string CurrencyCode { get; set; }

        public virtual decimal Buy { get; set; }

        public virtual decimal Sell { get; set; }
    }
}
