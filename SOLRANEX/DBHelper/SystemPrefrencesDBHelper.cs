/*
 * Reads and saves per-bank system preference records through stored procedures with Dapper
 * parameters. The select sends a NULL Id together with the given bank id. The save routes by Id to
 * the update or insert procedure, mapping the activity threshold, count flag, date range and bank
 * id through the matching WrapeObject method. The saved record's id is returned as an int.
 */
using Dapper;
using System;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message;
using SOLRANEX.Data;

namespace SOLRANEX.DBHelper
{
    public class SystemPrefrencesDBHelper
    {
        #region Constants

        private static string Id = "@Id";
        private static string ActivityTransactionThreshold = "@ActivityTransactionThreshold";
        private static string ActivityIsCount = "@ActivityIsCount";
        private static string DateFrom = "@DateFrom";
        private static string DateTO = "@DateTO";
        private static string BankId = "@BankId";
        
        #endregion

        #region Selects

        /// <summary>
        /// A null bankId is passed on as NULL, and the result is the single SystemPrefrence the
        /// select procedure returns for those parameters.
        /// </summary>
        public static SystemPrefrence GetSystemPrefrenceForBank(long? bankId)
        {
            int? id = null;

            DynamicParameters param = new DynamicParameters();
            param.Add("@Id", id);
            param.Add("@BankId", bankId);

            return DataAccessDapper.SelectSingleObject<SystemPrefrence>(true, Procedures.solranex_SystemPrefrencesSelect.ToString(), param);
        }
    

        /// <summary>
        /// A null entity returns -1 with no database call. Convert.ToInt32 throws OverflowException
        /// if the returned scalar lies outside the int range, for example 3000000000, so record ids
        /// must fit in an int.
        /// </summary>
        public static int SaveSystemPrefrence(SystemPrefrence entity)
        {
            int recordId = -1;

            if (entity != null)
            {
                if (entity.Id > 0)
                {
                    DynamicParameters param = WrapeObjectUpdate(entity);
                    recordId = Convert.ToInt32(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_SystemPrefrencesUpdate.ToString(), param));
                }
                else
                {
                    DynamicParameters param = WrapeObjectInsert(entity);
                    recordId = Convert.ToInt32(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_SystemPrefrencesInsert.ToString(), param));
                }
            }

            return recordId;
        }

        #endregion

        #region [WrapeObject]


        private static DynamicParameters WrapeObjectUpdate(SystemPrefrence objectModel)
        {
            DynamicParameters param = new DynamicParameters();

            param.Add(Id, objectModel.Id);
            param.Add(ActivityTransactionThreshold, objectModel.ActivityTransactionThreshold);
            param.Add(ActivityIsCount, objectModel.ActivityIsCount);
            param.Add(DateFrom, objectModel.DateFrom);
            param.Add(DateTO, objectModel.DateTo);
            param.Add(BankId, objectModel.BankId);


            return param;
        }

        /// <summary>
        /// Same fields as the update set without Id.
        /// </summary>
        private static DynamicParameters WrapeObjectInsert(SystemPrefrence objectModel)
        {
            DynamicParameters param = new DynamicParameters();

            param.Add(ActivityTransactionThreshold, objectModel.ActivityTransactionThreshold);
            param.Add(ActivityIsCount, objectModel.ActivityIsCount);
            param.Add(DateFrom, objectModel.DateFrom);
            param.Add(DateTO, objectModel.DateTo);
            param.Add(BankId, objectModel.BankId);

            return param;
        }

        #endregion
    }
}
