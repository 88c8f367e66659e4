/*
 * Reads and writes fraud report data by calling named stored procedures through DataAccessDapper,
 * building Dapper parameter sets by hand for each call. Save inserts a FraudReport and returns the
 * value the procedure hands back. The other methods look up the latest report for a bank or list
 * merchant and transaction fraud rows for a bank and date. Reads pass true as the first argument
 * and the insert passes false.
 */
using Common.Constants;
using Common.DbPropertyLayer;

using Dapper;

using SOLRANEX.Data;

using System;
using System.Collections.Generic;

namespace SOLRANEX.DBHelper
{
    public class ReportsDBHelper
    {
        /// <summary>
        /// Parameter names used by WrapeObjectInsert, so the insert's names are defined in one
        /// place.
        /// </summary>
        private static string InsertionDate = "@InsertionDate";
        private static string BankId = "@BankId";
        private static string ReportDate = "@ReportDate";

        /// <summary>
        /// Returns -1 for a null entity without touching the database; otherwise it converts the
        /// procedure's scalar result to int, so a null scalar becomes 0.
        /// </summary>
        public static int Save(FraudReport entity)
        {
            int identity = -1;

            if (entity == null)
                return identity;

            DynamicParameters w = WrapeObjectInsert(entity);
            identity = Convert.ToInt32(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_FraudReportInsert.ToString(), w));
            return identity;
        }

        public static FraudReport LastFraudReportsByBank(long bankId)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("@BankId", bankId);
            return DataAccessDapper.SelectSingleObject<FraudReport>(true, Procedures.solranex_LastFraudReportsByBank.ToString(), p);
        }

        public static List<MerchantFraudReport> GetFraudMerchantReport( long bankId, DateTime date)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("@BankId", bankId);
            p.Add("@ByDate", date);
            return DataAccessDapper.SelectList<MerchantFraudReport>(true, Procedures.solranex_FraudMerchantReport.ToString(), p);
        }

        public static List<TransactionFraudReport> GetFraudTransactionReport(long bankId, DateTime date)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("@BankId", bankId);
            p.Add("@ByDate", date);
            return DataAccessDapper.SelectList<TransactionFraudReport>(true, Procedures.solranex_FraudTransactionReport.ToString(), p);
        }

        /// <summary>
        /// Copies the three FraudReport fields the insert procedure takes into named parameters.
        /// </summary>
        private static DynamicParameters WrapeObjectInsert(FraudReport objectModel)
        {
            DynamicParameters w = new DynamicParameters();
            w.Add(InsertionDate, objectModel.InsertionDate);
            w.Add(BankId, objectModel.BankId);
            w.Add(ReportDate, objectModel.ReportDate);
            return w;
        }
    }
}
