/*
 * Stores and reads per-bank SVA detail rows through stored procedures called via DataAccessDapper.
 * SaveBankSVADetailsReport packs the entity with WrapeObjectInsert and runs the insert procedure
 * as a scalar call, while GetBankSVADetails sends a bank and an optional date to the select
 * procedure and returns the list it yields.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Dapper;
using SOLRANEX.Data;
using System;
using System.Collections.Generic;

namespace SOLRANEX.DBHelper
{
    public class BankSVADetailsReportDBHelper
    {
        private static string BankId = "@BankId";
        private static string TransactionType = "@TransactionType";
        private static string Value = "@Value";
        private static string Volume = "@Volume";
        private static string SVADate = "@SVADate";

        public static long SaveBankSVADetailsReport(BankSVADetailsReport bankSVADetailsReport)
        {
            // -1 comes back only when the report is null; otherwise the scalar goes through
            // Convert.ToInt64, which turns null into 0 and throws on DBNull.
            long RemotePK = -1;
            if (bankSVADetailsReport != null)
            {
                var parameters = WrapeObjectInsert(bankSVADetailsReport);
                RemotePK = Convert.ToInt64(
                    DataAccessDapper.ExecuteScalar(false, Procedures.solranex_BankSVADetailsReportInsert.ToString(), parameters));
            }
            return RemotePK;
        }

        /// <summary>
        /// Both filters are always sent; a null bankId or the default null date reaches the
        /// procedure as a null parameter.
        /// </summary>
        public static List<BankSVADetailsReport> GetBankSVADetails(long? bankId, DateTime? date = null)
        {
            DynamicParameters proc = new DynamicParameters();
            proc.Add("@BankId", bankId);
            proc.Add("@Date", date);
            return DataAccessDapper.SelectList<BankSVADetailsReport>(true, Procedures.solranex_GetBankSVADetails.ToString(), proc);
        }

        private static DynamicParameters WrapeObjectInsert(BankSVADetailsReport objectModel)
        {
            var parameters = new DynamicParameters();

            parameters.Add(BankId, objectModel.BankId);
            parameters.Add(TransactionType, objectModel.TransactionType);
            parameters.Add(Value, objectModel.Value);
            parameters.Add(Volume, objectModel.Volume);
            parameters.Add(SVADate, objectModel.SVADate);

            return parameters;
        }
    }
        
}
