/*
 * Loads and saves transaction limit records through stored procedures called through
 * DataAccessDapper. A record holds minimum and maximum amounts, a daily transaction count,
 * operating hours, daily and monthly totals and an aggregator ceiling. SaveTransactionLimit uses
 * the entity's Id to choose the update or the insert procedure. The two private builders send the
 * same eight limit fields, and only the update adds @Id.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Dapper;
using SOLRANEX.Data;
using System;

namespace SOLRANEX.DBHelper
{
    public class TransactionLimitDBHelper
    {
        /// <summary>
        /// Parameter names shared by both builders; the insert builder uses every one except Id.
        /// </summary>
        static string Id = "@Id";
        static string MinTxnAmount = "@MinTxnAmount";
        static string MaxTxnLimit = "@MaxTxnLimit";
        static string MaxTxnCountDay = "@MaxTxnCountDay";
        static string TxnOperationHourFrom = "@TxnOperationHourFrom";
        static string TxnOperationHourTo = "@TxnOperationHourTo";
        static string DailyLimitAmount = "@DailyLimitAmount";
        static string MonthlyLimitAmount = "@MonthlyLimitAmount";
        static string MaxLimitForAggregator = "@MaxLimitForAggregator";

        public static TransactionLimit GetTransactionLimit(long id)
        {
            var p = new DynamicParameters();
            p.Add("@Id", id);
            var res = DataAccessDapper.SelectSingleObject<TransactionLimit>(true, Procedures.solranex_TransactionLimitSelect.ToString(), p);
            return res;
        }
       
        /// <summary>
        /// Returns -1 only when entity is null. Otherwise Convert.ToInt64 converts the procedure's
        /// scalar, so a null scalar gives 0 and a non-numeric one throws.
        /// </summary>
        public static long SaveTransactionLimit(TransactionLimit entity)
        {
            long idInserted = -1;
            if (entity != null)
            {
                // Id 7 runs solranex_TransactionLimitUpdate, and Id 0 or a negative Id runs
                // solranex_TransactionLimitInsert.
                if (entity.Id > 0)
                {
                    var p = WrapeObjectUpdate(entity);
                    idInserted = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_TransactionLimitUpdate.ToString(), p));
                }
                else
                {
                    var p = WrapeObjectInsert(entity);
                    idInserted = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_TransactionLimitInsert.ToString(), p));
                }
            }
            return idInserted;
        }

        /// <summary>
        /// Dapper binds these by name, so the order of the Add calls does not affect which
        /// procedure parameter receives each value.
        /// </summary>
        private static DynamicParameters WrapeObjectUpdate(TransactionLimit objectModel)
        {
            DynamicParameters dynamicParams = new DynamicParameters();

            dynamicParams.Add(Id, objectModel.Id);
            dynamicParams.Add(MinTxnAmount, objectModel.MinTxnAmount);
            dynamicParams.Add(MaxTxnLimit, objectModel.MaxTxnLimit);
            dynamicParams.Add(MaxTxnCountDay, objectModel.MaxTxnCountDay);
            dynamicParams.Add(TxnOperationHourFrom, objectModel.TxnOperationHourFrom);
            dynamicParams.Add(TxnOperationHourTo, objectModel.TxnOperationHourTo);
            dynamicParams.Add(DailyLimitAmount, objectModel.DailyLimitAmount);
            dynamicParams.Add(MonthlyLimitAmount, objectModel.MonthlyLimitAmount);
            dynamicParams.Add(MaxLimitForAggregator, objectModel.MaxLimitForAggregator);

            return dynamicParams;
        }
        private static DynamicParameters WrapeObjectInsert(TransactionLimit objectModel)
        {
            DynamicParameters dynamicParams = new DynamicParameters();

            dynamicParams.Add(MinTxnAmount, objectModel.MinTxnAmount);
            dynamicParams.Add(MaxTxnLimit, objectModel.MaxTxnLimit);
            dynamicParams.Add(MaxTxnCountDay, objectModel.MaxTxnCountDay);
            dynamicParams.Add(TxnOperationHourFrom, objectModel.TxnOperationHourFrom);
            dynamicParams.Add(TxnOperationHourTo, objectModel.TxnOperationHourTo);
            dynamicParams.Add(DailyLimitAmount, objectModel.DailyLimitAmount);
            dynamicParams.Add(MonthlyLimitAmount, objectModel.MonthlyLimitAmount);
            dynamicParams.Add(MaxLimitForAggregator, objectModel.MaxLimitForAggregator);

            return dynamicParams;
        }
    }
}
