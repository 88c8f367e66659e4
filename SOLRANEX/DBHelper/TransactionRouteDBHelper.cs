/*
 * Reads, searches, deletes and saves transaction routes, each holding a bank id, a host reference
 * and a BIN, through stored procedures called through DataAccessDapper. GetTransactionRoutes
 * builds a search request and hands it to SearchRoutes, so both end in the same search procedure.
 * GetAllRoutes calls the single-route select procedure with a null Id. SaveTransactionRoute uses
 * the Id to choose update or insert, filled by the two private builders.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Common.Message;
using Dapper;
using SOLRANEX.Data;
using System;
using System.Collections.Generic;
using System.Transactions;

namespace SOLRANEX.DBHelper
{
    public class TransactionRouteDBHelper
    {  
        /// <summary>
        /// Parameter names used by the two private builders; the insert builder uses every one
        /// except Id.
        /// </summary>
        static string Id = "@Id";
        static string BankId = "@BankId";
        static string HostRefId = "@HostRefId";
        static string Bin = "@Bin";

        public static TransactionRoute GetTransactionRoute(long id)
        {
            var p = new DynamicParameters();
            p.Add("@Id", id);
            var res = DataAccessDapper.SelectSingleObject<TransactionRoute>(true, Procedures.solranex_TransactionRouteSelect.ToString(), p);
            return res;
        }

        public static bool DeleteTransactionRoute(long id)
        {
            var p = new DynamicParameters();
            p.Add("@Id", id);
            var res = DataAccessDapper.ExecuteNoneQuery(false, Procedures.solranex_TransactionRouteDelete.ToString(), p);
            return res;
        }

        /// <summary>
        /// Deletes by the bank and host pair rather than by Id. A call with a single long argument
        /// resolves to the Id overload above.
        /// </summary>
        public static bool DeleteTransactionRoute(long bankId, int hostRefId)
        {
            var p = new DynamicParameters();
            p.Add("@BankId", bankId);
            p.Add("@HostRefId", hostRefId);
            var res = DataAccessDapper.ExecuteNoneQuery(false, Procedures.solranex_TransactionRouteDeleteByBankIdAndHostRefId.ToString(), p);
            return res;
        }
        public static List<TransactionRoute> GetAllRoutes()
        {
            // Uses the same procedure as GetTransactionRoute, but passes a null @Id and reads the
            // result as a list, so the procedure's handling of a null Id decides which rows
            // return.
            long? id = null;
            var p = new DynamicParameters();
            p.Add("@Id", id);
            var res = DataAccessDapper.SelectList<TransactionRoute>(true, Procedures.solranex_TransactionRouteSelect.ToString(), p);
            return res;
        }
        public static List<SearchTransactionRoute> SearchRoutes(TransactionRouteMessages.SearchTransactionRouteReq request)
        {
            var p = new DynamicParameters();
            p.Add("@DisplayLength", request.DisplayLength);
            p.Add("@DisplayStart", request.DisplayStart);
            p.Add("@SortCol", request.SortCol);
            p.Add("@SortDir", request.SortDir);
            p.Add("@BankId", request.BankId);
            p.Add("@HostRefId", request.HostId);
            p.Add("@Bin", request.Bin);
            p.Add("@merchantRefId", request.MerchantRefId);

            var transactionsRoutes = DataAccessDapper.SelectList<SearchTransactionRoute>(true, Procedures.solranex_TransactionRouteSearch.ToString(), p);
            return transactionsRoutes;
        }

        /// <summary>
        /// bankId may be null, and merchantRefId defaults to 0; both are always sent on to the
        /// search.
        /// </summary>
        public static List<SearchTransactionRoute> GetTransactionRoutes(string bin, long? bankId, int merchantRefId = 0)
        {
            var objTxRouteReq = new TransactionRouteMessages.SearchTransactionRouteReq() { BankId = bankId, Bin = bin };
            // The page length is set to int.MaxValue instead of a page size. DisplayStart, the
            // sort fields and HostId keep whatever defaults the request type gives them.
            objTxRouteReq.DisplayLength = int.MaxValue;
            objTxRouteReq.MerchantRefId = merchantRefId;
            return SearchRoutes(objTxRouteReq);
        }

        public static long SaveTransactionRoute(TransactionRoute transactionRoute)
        {
            long idInserted = -1;
            // Returns -1 for a null route. Otherwise an Id above zero updates and 0 or below
            // inserts, and Convert.ToInt64 converts the scalar. Example: Id 3 runs
            // solranex_TransactionRouteUpdate, and Id 0 runs solranex_TransactionRouteInsert.
            if (transactionRoute != null)
            {
                if (transactionRoute.Id > 0)
                {
                    var p = WrapeObjectUpdate(transactionRoute);
                    idInserted = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_TransactionRouteUpdate.ToString(), p));
                }
                else
                {
                    var p = WrapeObjectInsert(transactionRoute);
                    idInserted = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_TransactionRouteInsert.ToString(), p));
                }
            }
            return idInserted;
        }

        private static DynamicParameters WrapeObjectUpdate(TransactionRoute objectModel)
        {
            DynamicParameters dynamicParams = new DynamicParameters();
            dynamicParams.Add(Id, objectModel.Id);
            dynamicParams.Add(BankId, objectModel.BankId);
            dynamicParams.Add(HostRefId, objectModel.HostRefId);
            dynamicParams.Add(Bin, objectModel.Bin);
            return dynamicParams;
        }
        private static DynamicParameters WrapeObjectInsert(TransactionRoute objectModel)
        {
            DynamicParameters dynamicParams = new DynamicParameters();

            dynamicParams.Add(BankId, objectModel.BankId);
            dynamicParams.Add(HostRefId, objectModel.HostRefId);
            dynamicParams.Add(Bin, objectModel.Bin);
            return dynamicParams;
        }
    }
}
