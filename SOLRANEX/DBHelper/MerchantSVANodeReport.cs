/*
 * Inserts and reads MerchantSVANodeReport rows, each holding an opening balance, fund movement,
 * closing balance and date for a merchant. Saving is insert-only, with no Id check or update path,
 * so each call sends a new row to the insert procedure. Reads return either one node for a
 * merchant and date or a list for a whole bank and date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message.MerchantMessages;
using Dapper;
using SOLRANEX.Data;

namespace SOLRANEX.DBHelper
{
    public class MerchantSVANodeReportDBHelper
    {
        #region Parameter Constants
        static string MerchantRefID = "@MerchantRefID";
        static string OpeningBalance = "@OpeningBalance";
        static string FundMovement = "@FundMovement";
        static string ClosingBalance = "@ClosingBalance";
        static string SVADate = "@SVADate";
        #endregion

        #region Methods

        #region Public methods
        /// <summary>
        /// A null report returns -1 without touching the database. Otherwise the insert procedure's
        /// scalar is returned after Convert.ToInt64.
        /// </summary>
        public static long SaveMerchantSVANodeReport(MerchantSVANodeReport merchantSVANodeReport)
        {
            long result = -1;

            if (merchantSVANodeReport != null)
            {
                DynamicParameters parameters = WrapeObjectInsert(merchantSVANodeReport);

                result = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_MerchantSVANodeReportInsert.ToString(), parameters));
            }
            return result;
        }

        /// <summary>
        /// Every argument may be null and is then passed as a null parameter, and oldNode defaults
        /// to null. The rows come back as a list and only the first is kept, so zero rows give null
        /// and any extra rows are dropped.
        /// </summary>
        public static MerchantSVANodeReport GetMerchantSVANode(long? merchantRefId, DateTime? date, bool? oldNode = null)
        {
            var parameters = new DynamicParameters();
            parameters.Add("@MerchantRefID", merchantRefId);
            parameters.Add("@Date", date);
            parameters.Add("@OldNode", oldNode);
            
            return DataAccessDapper.SelectList<MerchantSVANodeReport>(true,
                        Procedures.solranex_GetMerchantSVANode.ToString(), parameters).FirstOrDefault();
        }
        
        public static List<MerchantSVANodeReport> GetMerchantSVANodeByBankId(long BankId, DateTime? date)
        {
            var parameters = new DynamicParameters();
            parameters.Add("@BankId", BankId);
            parameters.Add("@Date", date);
            return DataAccessDapper.SelectList<MerchantSVANodeReport>(true,
                        Procedures.solranex_GetMerchantSVANodeByBankId.ToString(), parameters);
        }
        
        #endregion

        #region Private methods


        private static DynamicParameters WrapeObjectInsert(MerchantSVANodeReport objectModel)
        {
            DynamicParameters objParam = new DynamicParameters();
            objParam.Add(MerchantRefID, objectModel.MerchantRefID);
            objParam.Add(OpeningBalance, objectModel.OpeningBalance);
            objParam.Add(FundMovement, objectModel.FundMovement);
            objParam.Add(ClosingBalance, objectModel.ClosingBalance);
            objParam.Add(SVADate, objectModel.SVADate);
            return objParam;
        }

        #endregion

        #endregion
    }
}
