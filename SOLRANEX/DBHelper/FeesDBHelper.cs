/*
 * Reads and writes fee settings through named stored procedures, using Dapper to pass parameters
 * and map rows to Fees or FeesViewModel objects. Lookups go by fee id, by bank with an optional
 * type, or by bank, type and type value, each limited by a system flag. Saving takes one Fees
 * object and picks an update or an insert from its Id. The two private wrappers build the
 * parameter sets for those procedures from the shared parameter-name fields.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Dapper;
using SOLRANEX.Data;
using System;
using System.Collections.Generic;

namespace SOLRANEX.DBHelper
{
    public class FeesDBHelper
    {
        /// <summary>
        /// Parameter names shared by the save wrappers; the lookup methods write the same names as
        /// literals, so renaming a field here does not change those calls.
        /// </summary>
        private static string Id = "@Id";
        private static string Type = "@Type";
        private static string TypeValue = "@TypeValue";
        private static string Percentage = "@Percentage";
        private static string PercentMax = "@PercentMax";
        private static string FlatFee = "@FlatFee";
        private static string PercentMin = "@PercentMin";
        private static string BankId = "@BankId";
        private static string IsSystem = "@IsSystem";

        /// <summary>
        /// Returns one fee view by id; bankId may be null and is still sent, so the procedure
        /// receives it as a database null.
        /// </summary>
        public static Common.DbPropertyLayer.FeesViewModel GetFees(long id, long? bankId, bool isSystem)
        {
            var parameters = new DynamicParameters();
            parameters.Add("@Id", id);
            parameters.Add("@BankId", bankId);
            parameters.Add("@IsSystem", isSystem);

            return DataAccessDapper.SelectSingleObject<Common.DbPropertyLayer.FeesViewModel>(true, Procedures.solranex_FeesSelect.ToString(), parameters);
        }

        /// <summary>
        /// Returns every matching fee view for the bank; a null typeId is sent as a parameter named
        /// in lower case, unlike the field names above.
        /// </summary>
        public static System.Collections.Generic.List<Common.DbPropertyLayer.FeesViewModel> GetFeesByBankId(long? bankId, int? typeId, bool isSystem)
        {
            var parameters = new DynamicParameters();
            parameters.Add("@BankId", bankId);
            parameters.Add("@typeId", typeId);
            parameters.Add("@IsSystem", isSystem);

            return DataAccessDapper.SelectList<FeesViewModel>(true, Procedures.solranex_FeesSelectByBankId.ToString(), parameters);
        }

        /// <summary>
        /// Unlike the other lookups this maps to the Fees entity rather than the view model, and
        /// narrows the bank and type search further by typeValueId.
        /// </summary>
        public static Common.DbPropertyLayer.Fees GetFeesByBankIdTransactionType(long? bankId, int? typeId, int? typeValueId, bool isSystem)
        {
            var parameters = new DynamicParameters();
            parameters.Add("@BankId", bankId);
            parameters.Add("@typeId", typeId);
            parameters.Add("@IsSystem", isSystem);
            parameters.Add("@typeValueId", typeValueId);

            return DataAccessDapper.SelectSingleObject<Fees>(true, Procedures.solranex_FeesSelectByBankIdTransactionType.ToString(), parameters);
        }

        /// <summary>
        /// Returns -1 for a null entity, otherwise whatever scalar the chosen procedure returns,
        /// converted to long.
        /// </summary>
        public static long SaveFees(Fees entity)
        {
            long retValue = -1;
            if (entity == null)
            {
                return retValue;
            }
            // Id 7 takes the update path; Id 0 or any negative Id is treated as a new row and
            // inserted.
            if (entity.Id > 0)
            {
                var updateParameters = WrapeObjectUpdate(entity);
                // Convert.ToInt64 turns a null scalar into 0, so a caller cannot tell that apart
                // from a procedure that returned 0.
                retValue = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_FeesUpdate.ToString(), updateParameters));
            }
            else
            {
                var insertParameters = WrapeObjectInsert(entity);
                retValue = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_FeesInsert.ToString(), insertParameters));
            }
            return retValue;
        }

        /// <summary>
        /// Sends Id with the fee values but neither BankId nor IsSystem, so an update leaves the
        /// procedure no way to change which bank or system setting a fee belongs to.
        /// </summary>
        private static Dapper.DynamicParameters WrapeObjectUpdate(Fees objectModel)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add(Id, objectModel.Id);
            parameters.Add(Type, objectModel.Type);
            parameters.Add(TypeValue, objectModel.TypeValue);
            parameters.Add(Percentage, objectModel.Percentage);
            parameters.Add(PercentMax, objectModel.PercentMax);
            parameters.Add(FlatFee, objectModel.FlatFee);
            parameters.Add(PercentMin, objectModel.PercentMin);
            return parameters;
        }

        /// <summary>
        /// Has no Id, leaving the key to the procedure, and is the only place BankId and IsSystem
        /// are written.
        /// </summary>
        private static Dapper.DynamicParameters WrapeObjectInsert(Fees objectModel)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add(Type, objectModel.Type);
            parameters.Add(TypeValue, objectModel.TypeValue);
            parameters.Add(Percentage, objectModel.Percentage);
            parameters.Add(PercentMax, objectModel.PercentMax);
            parameters.Add(FlatFee, objectModel.FlatFee);
            parameters.Add(PercentMin, objectModel.PercentMin);
            parameters.Add(BankId, objectModel.BankId);
            parameters.Add(IsSystem, objectModel.IsSystem);

            return parameters;
        }


    }
}
