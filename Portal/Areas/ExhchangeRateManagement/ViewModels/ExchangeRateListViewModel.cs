/*
 * Holds the exchange-rate grid: the currency code and name filters sent to the search, and the
 * rows the search returns.
 */
using Common.DbPropertyLayer;
using System.Collections.Generic;

namespace Portal.Areas.ExhchangeRateManagement.ViewModels
{
    public class ExchangeRateListViewModel : Portal.Areas.ViewModels.SearchViewModelBase
    {
        public List<SearchExchangeRate> ExchangeRates { get; set; }
        public string CurrencyCode { get; set; }
        public string CurrencyName { get; set; }
    }
}
