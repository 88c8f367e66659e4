/*
 * Loads and saves MiGS account rows through stored procedures. Both save paths build the same
 * eight account parameters with WrapeObject. The update adds @Id and the insert does not, and the
 * chosen procedure's scalar result is returned as a long.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Dapper;
using SOLRANEX.Data;
using System;

namespace SOLRANEX.DBHelper
{
    public class MiGSAccountDBHelper
    {
        /// <summary>
        /// Parameter names that WrapeObject and the select use; each must match the name the
        /// procedure declares.
        /// </summary>
        static string Id = "@Id";
        static string AMAMerchantId = "@AMAMerchantId";
        static string AMAUser = "@AMAUser";
        static string AMAPassword = "@AMAPassword";
        static string AMAAccessCode = "@AMAAccessCode";
        static string AMASecretHashKey = "@AMASecretHashKey";
        static string MerchantRefId = "@MerchantRefId";
        static string IsDeleted = "@IsDeleted";
        static string BankHostId = "@BankHostId";

        public static MiGSAccount GetMiGSAccount(long id)
        {
            var p = new DynamicParameters();
            p.Add(Id, id);
            return DataAccessDapper.SelectSingleObject<MiGSAccount>(true, Procedures.solranex_MiGSAccountSelect.ToString(), p);
        }

        public static long SaveMiGSAccount(MiGSAccount entity)
        {
            // A null entity returns -1 and no procedure runs.
            long idInserted = -1;
            if (entity != null)
            {
                // A positive Id means an existing row to update; an Id of 0 or below inserts.
                if (entity.Id > 0)
                {
                    var p = WrapeObject(entity);
                    p.Add(Id, entity.Id);
                    idInserted = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_MiGSAccountUpdate.ToString(), p));
                }
                else
                {
                    var p = WrapeObject(entity);
                    idInserted = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_MiGSAccountInsert.ToString(), p));
                }
            }
            return idInserted;
        }

        private static DynamicParameters WrapeObject(MiGSAccount objectModel)
        {
            DynamicParameters dynamicParams = new DynamicParameters();
            dynamicParams.Add(AMAMerchantId, objectModel.AMAMerchantId);
            dynamicParams.Add(AMAUser, objectModel.AMAUser);
            dynamicParams.Add(AMAPassword, objectModel.AMAPassword);
            dynamicParams.Add(AMAAccessCode, objectModel.AMAAccessCode);
            dynamicParams.Add(AMASecretHashKey, objectModel.AMASecretHashKey);
            dynamicParams.Add(MerchantRefId, objectModel.MerchantRefId);
            dynamicParams.Add(IsDeleted, objectModel.IsDeleted);
            dynamicParams.Add(BankHostId, objectModel.BankHostId);
            return dynamicParams;
        }
    }
}
