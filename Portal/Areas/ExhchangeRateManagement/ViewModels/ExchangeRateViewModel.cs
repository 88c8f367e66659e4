/*
 * Wraps a single exchange rate for the details, update and save actions.
 */
using Common.DbPropertyLayer;
using Common.Message.ExchangeRatesMessages;
using System.Web;

namespace Portal.Areas.ExhchangeRateManagement.ViewModels
{
    public class ExchangeRateViewModel
    {
        public ExchangeRate ExRate { get; set; }
    }
}
