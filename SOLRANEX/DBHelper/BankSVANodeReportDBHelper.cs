/*
 * Saves and fetches a bank's SVA node figures (opening balance, fund movement and closing balance
 * for a date) through stored procedures via DataAccessDapper. Saving wraps the entity with
 * WrapeObjectInsert and returns the insert procedure's scalar as a long. Reading returns a single
 * object for a bank, an optional date and an optional old-node flag.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Dapper;
using SOLRANEX.Data;
using System;

namespace SOLRANEX.DBHelper
{
    public class BankSVANodeReportDBHelper
    {
        private static string BankId = "@BankId";
        private static string OpeningBalance = "@OpeningBalance";
        private static string FundMovement = "@FundMovement";
        private static string ClosingBalance = "@ClosingBalance";
        private static string SVADate = "@SVADate";

        public static long SaveBankSVANodeReport(BankSVANodeReport bankSVANodeReport)
        {
            // Stays -1 when the report is null, so callers can tell that no insert was attempted.
            long RemotePK = -1;
            if (bankSVANodeReport != null)
            {
                var parameters = WrapeObjectInsert(bankSVANodeReport);
                RemotePK = Convert.ToInt64(
                    DataAccessDapper.ExecuteScalar(false, Procedures.solranex_BankSVANodeReportInsert.ToString(), parameters));
            }
            return RemotePK;
        }

        /// <summary>
        /// All three arguments are always sent; leaving date or oldNode at null passes null to the
        /// procedure, and the result is the one object SelectSingleObject yields.
        /// </summary>
        public static BankSVANodeReport GetBankSVANode(long? bankId, DateTime? date = null, bool? oldNode = null)
        {
            DynamicParameters proc = new DynamicParameters();
            proc.Add("@BankId", bankId);
            proc.Add("@Date", date);
            proc.Add("@OldNode", oldNode);
            return DataAccessDapper.SelectSingleObject<BankSVANodeReport>(true, Procedures.solranex_GetBankSVANode.ToString(), proc);
        }

        /// <summary>
        /// The procedure receives these values by name, so the order of the Add calls carries no
        /// meaning.
        /// </summary>
        private static DynamicParameters WrapeObjectInsert(BankSVANodeReport objectModel)
        {
            var parameters = new DynamicParameters();

            parameters.Add(BankId, objectModel.BankId);
            parameters.Add(OpeningBalance, objectModel.OpeningBalance);
            parameters.Add(FundMovement, objectModel.FundMovement);
            parameters.Add(ClosingBalance, objectModel.ClosingBalance);
            parameters.Add(SVADate, objectModel.SVADate);

            return parameters;
        }
    }
        
}
