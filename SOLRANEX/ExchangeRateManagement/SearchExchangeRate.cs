/*
 * Runs a filtered exchange-rate search and can also produce a CSV export of the results. Execute
 * runs the database search on a background task and copies the total match count into the
 * response. For export requests it then calls CallGetAndSaveExportFile, and GetExportFile turns
 * ExchangeRates into CSV text. Execute waits for that task only when the request is not an export.
 */
using System.Linq;
using Framework.Core;
using System.Text;
using System.Threading.Tasks;
using Common.Message;
using SOLRANEX.DBHelper;
using SOLRANEX.Utilities;
using Common.Message.ExchangeRatesMessages;

namespace SOLRANEX.ExchangeRateManagement
{
    public class SearchExchangeRate : SearchExchangeRate<SearchExchangeRateReq, SearchExchangeRateRes>
    {

    }

    public class SearchExchangeRate<T, R> : TransformOperationBase<T, R> where T : SearchExchangeRateReq, new() where R : SearchExchangeRateRes, new()
    {
        public override string ReportFileName { get { return "ExchangeRateReport"; } }

        protected override void Execute(T requestParameter, R responseParameter)
        {
            var task = Task.Run(() =>
            {
                int totalCount = 0;
                responseParameter.ExchangeRates = ExchangeRateDBHelper.SearchExchangeRate(requestParameter);
                if (responseParameter.ExchangeRates.Count > 0)
                {
                    // Each row carries the total match count for the whole search, so the first
                    // row's value is used. For example, 10 rows returned with TotalCount 250 gives
                    // 250, and no rows leaves 0.
                    totalCount = responseParameter.ExchangeRates.First().TotalCount;
                }

                responseParameter.TotalCount = totalCount;

                if (requestParameter.IsForExport)
                {
                    CallGetAndSaveExportFile(requestParameter, responseParameter);
                }
            });

            // For export requests Execute returns without waiting, so Success below is set while
            // the search and file save may still be running.
            if (!requestParameter.IsForExport)
            {
                task.Wait();
            }
            
            responseParameter.Success = Framework.Definitions.SuccessEnum.Success;
        }


        public override StringBuilder GetExportFile(T requestParameter, R responseParameter)
        {
            var exchangrateData = responseParameter.ExchangeRates.Select(e => new { Currency_Name = e.CurrencyName.UnicodeSpecialCharacters(), Currency_Code = e.CurrencyCode.UnicodeSpecialCharacters(), Buy_Rate = e.Buy, Sell_Rate = e.Sell });

            StringBuilder csvBuilder = new StringBuilder();
            // The header row is always written, so an empty result still yields a one-line CSV.
            csvBuilder.AppendLine("Currency_Name,Currency_Code,Buy_Rate,Sell_Rate");

            if (exchangrateData.Any() && exchangrateData.ToList().Count > 0)
            {
                var i = 0;

                foreach (var exch in exchangrateData)
                {
                    i++;
                    //Adding each property in the response object to the stringbuilder
                    csvBuilder.AppendLine($"{exch.Currency_Name},{exch.Currency_Code},{exch.Buy_Rate},{exch.Sell_Rate}");
                }
            }
            return csvBuilder;
        }
    }
}
