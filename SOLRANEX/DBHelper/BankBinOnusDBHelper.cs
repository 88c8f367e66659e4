/*
 * Reads and writes BankOnusBin rows through stored procedures run by DataAccessDapper. Saving
 * chooses insert or update from the entity's Id. Each path builds its own DynamicParameters set
 * from the static parameter-name fields, so the names a procedure expects must match those
 * strings.
 */
using Dapper;
using SOLRANEX.Data;
using System;
using System.Collections.Generic;
using Common.DbPropertyLayer;
using Common.Constants;

namespace SOLRANEX.DBHelper
{
    public class BankBinOnusDBHelper
    {
        #region Parameter Constants
        static string Id = "@Id";
        static string BankId = "@BankId";
        static string Bin = "@Bin";
        static string IsDeleted = "@IsDeleted";
        static string InsertionDate = "@InsertionDate";
        #endregion

        public static List<BankOnusBin> GetBankOnusBinByBankId(long id)
        {
            var parameters = new DynamicParameters();
            parameters.Add("@BankId", id);
            return DataAccessDapper.SelectList<BankOnusBin>(true,
                  Procedures.solranex_BankOnusBinSelectByBankId.ToString(), parameters);
        }

        /// <summary>
        /// An Id above zero takes the update path and zero or below takes the insert path; for
        /// example, Id 0 inserts and Id 12 updates. A null entity skips the database and returns
        /// -1. Otherwise the procedure's scalar, converted to Int64, is returned.
        /// </summary>
        public static long SaveBankOnusBin(BankOnusBin bankOnusBin)
        {
            long result = -1;

            if (bankOnusBin != null)
            {
                if (bankOnusBin.Id > 0)
                {
                    DynamicParameters objParam = WrapeObjectUpdate(bankOnusBin);
                    result = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_BankOnusBinUpdate.ToString(), objParam));
                }
                else
                {
                    DynamicParameters objParam = WrapeObjectInsert(bankOnusBin);
                    result = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_BankOnusBinInsert.ToString(), objParam));
                }
            }
            return result;
        }

        /// <summary>
        /// Update sends Id but no InsertionDate, so a changed InsertionDate on an existing entity
        /// is not passed to the procedure.
        /// </summary>
        private static DynamicParameters WrapeObjectUpdate(BankOnusBin objectModel)
        {
            DynamicParameters objParam = new DynamicParameters();
            objParam.Add(Id, objectModel.Id);
            objParam.Add(BankId, objectModel.BankId);
            objParam.Add(Bin, objectModel.Bin);
            objParam.Add(IsDeleted, objectModel.IsDeleted);
            return objParam;
        }

        /// <summary>
        /// Insert leaves Id out, and InsertionDate is sent exactly as the caller set it, since
        /// nothing here fills it in.
        /// </summary>
        private static DynamicParameters WrapeObjectInsert(BankOnusBin objectModel)
        {
            DynamicParameters objParam = new DynamicParameters();
            objParam.Add(BankId, objectModel.BankId);
            objParam.Add(Bin, objectModel.Bin);
            objParam.Add(IsDeleted, objectModel.IsDeleted);
            objParam.Add(InsertionDate, objectModel.InsertionDate);
            return objParam;
        }
    }
}
