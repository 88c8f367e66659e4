/*
 * Reads, pages, saves and deletes installment BIN records, each pairing a BIN with a bank. The
 * parameter names for id, bank and BIN are static fields shared across the methods. Saving sends
 * bank and BIN to both procedures and adds the Id only for the update.
 */
using Dapper;
using SOLRANEX.Data;
using System;
using System.Collections.Generic;
using Common.DbPropertyLayer;
using Common.Constants;
using Common.Message.InstallmentBinMessages;

namespace SOLRANEX.DBHelper
{
    public class InstallmentBinDBHelper
    {
        #region Parameter Constants
        static string Id = "@Id";
        static string BankId = "@BankId";
        static string Bin = "@Bin";
        #endregion

        public static InstallmentBin GetInstallmentBin(long id)
        {
            var parameters = new DynamicParameters();
            parameters.Add(Id, id);
            return DataAccessDapper.SelectSingleObject<InstallmentBin>(true, Procedures.solranex_InstallmentBinSelect.ToString(), parameters);
        }

        /// <summary>
        /// bankId may be null and is then sent as a database null; the BIN string is passed
        /// unchanged.
        /// </summary>
        public static List<InstallmentBin> GetInstallmentBins(string bin, long? bankId)
        {
            var parameters = new DynamicParameters();
            parameters.Add(Bin, bin);
            parameters.Add(BankId, bankId);
            return DataAccessDapper.SelectList<InstallmentBin>(true, Procedures.solranex_InstallmentBinSelectByBin.ToString(), parameters);
        }

        public static List<SearchInstallmentBin> SearchInstallmentBins(SearchInstallmentBinReq request)
        {
            var parameters = new DynamicParameters();
            parameters.Add("@DisplayLength", request.DisplayLength);
            parameters.Add("@DisplayStart", request.DisplayStart);
            parameters.Add("@SortCol", request.SortCol);
            parameters.Add("@SortDir", request.SortDir);
            parameters.Add(BankId, request.BankId);
            parameters.Add(Bin, request.Bin);
            return DataAccessDapper.SelectList<SearchInstallmentBin>(true, Procedures.solranex_InstallmentBinSearch.ToString(), parameters);
        }

        public static long SaveInstallmentBin(InstallmentBin entity)
        {
            long result = -1;
            if (entity != null)
            {
                DynamicParameters objParam = new DynamicParameters();
                objParam.Add(BankId, entity.BankId);
                objParam.Add(Bin, entity.Bin);
                if (entity.Id > 0)
                {
                    objParam.Add(Id, entity.Id);
                    result = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_InstallmentBinUpdate.ToString(), objParam));
                }
                else
                {
                    result = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_InstallmentBinInsert.ToString(), objParam));
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the bool that ExecuteNoneQuery gives for the delete procedure.
        /// </summary>
        public static bool DeleteInstallmentBin(long id)
        {
            var parameters = new DynamicParameters();
            parameters.Add(Id, id);
            return DataAccessDapper.ExecuteNoneQuery(false, Procedures.solranex_InstallmentBinDelete.ToString(), parameters);
        }
    }
}
