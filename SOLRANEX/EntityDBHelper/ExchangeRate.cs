/*
 * Entity holding decimal buy and sell rates for one currency name and code.
 */
namespace SOLRANEX.EntityDBHelper
{
    public class ExchangeRate
    {
        public long Id { get; set; }
        public string CurrencyName { get; set; }
        public string CurrencyCode { get; set; }
        public decimal Buy { get; set; }
        public decimal Sell { get; set; }
    }
}
