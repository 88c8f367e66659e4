/*
 * Reads, deletes, saves and searches exchange-rate rows through named stored procedures, with
 * values carried in Dapper DynamicParameters to the DataAccessDapper helper. Lookups by id and the
 * full listing share one select procedure and differ only in whether @Id holds a value, and
 * another procedure finds a rate by currency code. SaveExchangeRate sends an entity to update or
 * insert based on its Id. The paged search returns SearchExchangeRate rows, which are a separate
 * type from the ExchangeRate entity the other methods use.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message.ExchangeRatesMessages;
using System;
using System.Collections.Generic;
using Dapper;
using SOLRANEX.Data;

namespace SOLRANEX.DBHelper
{
    public class ExchangeRateDBHelper
    {
        /// <summary>
        /// Parameter names shared by the lookups, the delete and both wrappers. Each is sent
        /// exactly as written.
        /// </summary>
        private static string Id = "@Id";
        private static string CurrencyName = "@CurrencyName";
        private static string CurrencyCode = "@CurrencyCode";
        private static string Buy = "@Buy";
        private static string Sell = "@Sell";

         /// <summary>
        /// Get perticular exchange
        /// </summary>
        /// <param name="id">exchange rate id </param>
        /// <returns>ExchangeRate</returns>
        public static ExchangeRate GetExchangeRate(long id)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add(Id, id, null, null, null, null, null);
           
            return DataAccessDapper.SelectSingleObject<ExchangeRate>(true, Procedures.solranex_ExchangeRateSelect.ToString(),
              param);
        }

        /// <summary>
        /// Get perticular exchange by currency code
        /// </summary>
        /// <param name="exchangeRateByCurrCode">currency code</param>
        /// <returns>ExchangeRate</returns>
        public static ExchangeRate GetExchangeRateByCurrCode(string exchangeRateByCurrCode)
        {
            DynamicParameters param = new DynamicParameters();
            // The inline "@CurrencyCode" has the same text as the CurrencyCode field, so both this
            // lookup and the search send the same name.
            param.Add("@CurrencyCode", exchangeRateByCurrCode, null, null, null, null, null);

            // The code is passed as given, including null or empty, and no check is made here
            // before the call.
            return DataAccessDapper.SelectSingleObject<ExchangeRate>(true, Procedures.solranex_ExchangeRateSelectByCurrencyCode.ToString(),
              param);
        }

        /// <summary>
        /// Get all exchange rates
        /// </summary>
        /// <returns>ExchangeRate</returns>
        public static List<ExchangeRate> GetAllExchangeRates()
        {
            DynamicParameters param = new DynamicParameters();
            // A typed null long sends @Id as null, which makes this the all-rates form of the same
            // select procedure that GetExchangeRate calls with an id.
            long? id = null;
            param.Add(Id, id, null, null, null, null, null);
           
            return DataAccessDapper.SelectList<ExchangeRate>(true, Procedures.solranex_ExchangeRateSelect.ToString(),
              param);
        }

        /// <summary>
        /// Delete ExchangeRate
        /// </summary>
        /// <param name="id">ExchangeRate id</param>
        /// <returns>true , false</returns>
        public static bool DeleteExchangeRates(long id)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add(Id, id, null, null, null, null, null);
      
            // Whatever ExecuteNoneQuery reports is returned unchanged, and no other check is made
            // here.
            return DataAccessDapper.ExecuteNoneQuery(false, Procedures.solranex_ExchangeRateDelete.ToString(),
              param);
        }

        public static long SaveExchangeRate(ExchangeRate entity)
        {
            // Returned as -1 for a null entity, without touching the database.
            long retId = -1;
            if (entity != null)
            {
                // An Id of 5 sends the row to the update procedure, while 0 or a negative Id
                // inserts. Convert.ToInt64 turns a null scalar into 0.
                if (entity.Id > 0)
                {
                    DynamicParameters parUpdate = WrapeObjectUpdate(entity);
                    retId = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_ExchangeRateUpdate.ToString(),
                     parUpdate));
                }
                else
                {
                    DynamicParameters parInsert = WrapeObjectInsert(entity);

                    retId = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_ExchangeRateInsert.ToString(),
                      parInsert));
                }
            }
            return retId;
        }


        #region SearchExchangeRate

        /// <summary>
        /// request must not be null, because its properties are read directly.
        /// </summary>
        public static List<SearchExchangeRate> SearchExchangeRate(SearchExchangeRateReq request)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("@DisplayLength", request.DisplayLength, null, null, null, null, null);
            param.Add("@DisplayStart", request.DisplayStart, null, null, null, null, null);
            param.Add("@SortCol", request.SortCol, null, null, null, null, null);
            param.Add("@SortDir", request.SortDir, null, null, null, null, null);

            // Both filters are always added, so an unset code or name is sent as null rather than
            // left out.
            param.Add("@CurrencyCode", request.CurrencyCode, null, null, null, null, null);
            param.Add("@CurrencyName", request.CurrencyName, null, null, null, null, null);

            return DataAccessDapper.SelectList<SearchExchangeRate>(true,
              Procedures.solranex_ExchangeRateSearch.ToString(),
              param);
        }

        #endregion



        #region helpers
        private static DynamicParameters WrapeObjectUpdate(ExchangeRate objectModel)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add(Id, objectModel.Id, null, null, null, null, null);
            param.Add(CurrencyName, objectModel.CurrencyName, null, null, null, null, null);
            param.Add(CurrencyCode , objectModel.CurrencyCode, null, null, null, null, null);
            param.Add(Buy, objectModel.Buy, null, null, null, null, null);
            param.Add(Sell, objectModel.Sell, null, null, null, null, null);
          
            return param;
        }
        private static DynamicParameters WrapeObjectInsert(ExchangeRate objectModel)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add(CurrencyName, objectModel.CurrencyName, null, null, null, null, null);
            param.Add(CurrencyCode, objectModel.CurrencyCode, null, null, null, null, null);
            param.Add(Buy, objectModel.Buy, null, null, null, null, null);
            param.Add(Sell, objectModel.Sell, null, null, null, null, null);
          return param;
        }
        #endregion
    }
}
