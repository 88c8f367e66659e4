/*
 * Extends ExchangeRate with a total count carried on each row.
 */
namespace Common.DbPropertyLayer
{
    public class SearchExchangeRate : ExchangeRate
    {
        public virtual int TotalCount { get; set; }
    }
}
