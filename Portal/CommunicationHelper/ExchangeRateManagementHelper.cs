// The Cube's ExchangeRate operations as the portal calls them: each posts its request to the CubeServer dispatcher.
using CTMS.Constants;

namespace CommunicationHelper
{
    /// <summary>Calls the Cube's ExchangeRate service (POST {CubeServerUrl}/ExchangeRate/{Action}).</summary>
    public partial class ExchangeRateManagementHelper : CubeHelperBase
    {
        /// <summary>
        /// One shared instance, built at type initialization; these calls keep no state of their
        /// own.
        /// </summary>
        private static readonly ExchangeRateManagementHelper instance = new ExchangeRateManagementHelper();

        public static ExchangeRateManagementHelper Instance => instance;

        /// <summary>
        /// The action is Delete, so the path is ExchangeRate/Delete. A refusal the dispatcher sends
        /// with Errors comes back in the response, if the type derives ResponseBase, rather than as
        /// an exception.
        /// </summary>
        public Common.Message.ExchangeRatesMessages.DeleteExchangeRateRes DoDeleteExchangeRate(Common.Message.ExchangeRatesMessages.DeleteExchangeRateReq request)
        {
            return Post<Common.Message.ExchangeRatesMessages.DeleteExchangeRateRes>(Services.ExchangeRate, ExchangeRateServiceActions.Delete, request);
        }

        /// <summary>
        /// The action is Search, so the path is ExchangeRate/Search.
        /// </summary>
        public Common.Message.ExchangeRatesMessages.SearchExchangeRateRes DoExchangeRateSearch(Common.Message.ExchangeRatesMessages.SearchExchangeRateReq request)
        {
            return Post<Common.Message.ExchangeRatesMessages.SearchExchangeRateRes>(Services.ExchangeRate, ExchangeRateServiceActions.Search, request);
        }

        /// <summary>
        /// The action is Save, so the path is ExchangeRate/Save. When the request is a RequestBase,
        /// it is first stamped with the signed-in user's identity.
        /// </summary>
        public Common.Message.ExchangeRatesMessages.SaveExchangeRateRes DoSaveExchangeRate(Common.Message.ExchangeRatesMessages.SaveExchangeRateReq request)
        {
            return Post<Common.Message.ExchangeRatesMessages.SaveExchangeRateRes>(Services.ExchangeRate, ExchangeRateServiceActions.Save, request);
        }

        /// <summary>
        /// The action is Fetch, so the path is ExchangeRate/Fetch. A non-200 answer without Errors
        /// throws CubeServerException with Service "ExchangeRate" and Action "Fetch".
        /// </summary>
        public Common.Message.ExchangeRatesMessages.FetchExchangeRateRes GetExchangeRate(Common.Message.ExchangeRatesMessages.FetchExchangeRateReq request)
        {
            return Post<Common.Message.ExchangeRatesMessages.FetchExchangeRateRes>(Services.ExchangeRate, ExchangeRateServiceActions.Fetch, request);
        }
    }
}
