/*
 * Loads and saves MasterVisa account rows through stored procedures, called through
 * DataAccessDapper with Dapper parameters. SaveMasterVisaAccount uses the entity's Id to choose
 * the update or the insert procedure. The two private builders differ only in whether @Id is sent.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Dapper;
using SOLRANEX.Data;
using System;

namespace SOLRANEX.DBHelper
{
    public class MasterVisaAccountDBHelper
    {
        /// <summary>
        /// Parameter names shared by both builders; the insert builder uses all of them except Id.
        /// </summary>
        static string Id = "@Id";
        static string AccountId = "@AccountId";
        static string MerchantAccountId = "@MerchantAccountId";
        static string IsMerchant = "@IsMerchant";

        public static MasterVisaAccount GetMasterVisaAccount(long id)
        {
            var p = new DynamicParameters();
            p.Add("@Id", id);
            var res = DataAccessDapper.SelectSingleObject<MasterVisaAccount>(true, Procedures.solranex_MasterVisaccountSelect.ToString(), p);
            return res;
        }
      
        /// <summary>
        /// Returns -1 for a null entity. Otherwise it returns the chosen procedure's scalar
        /// converted to long, and Convert.ToInt64 turns a null scalar into 0.
        /// </summary>
        public static long SaveMasterVisaAccount(MasterVisaAccount entity)
        {
            long idInserted = -1;
            if (entity != null)
            {
                // Id 5 runs solranex_MasterVisaAccountUpdate, and Id 0 or below runs
                // solranex_MasterVisaAccountInsert.
                if (entity.Id > 0)
                {
                    var p = WrapeObjectUpdate(entity);
                    idInserted = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_MasterVisaAccountUpdate.ToString(), p));
                }
                else
                {
                    var p = WrapeObjectInsert(entity);
                    idInserted = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_MasterVisaAccountInsert.ToString(), p));
                }
            }
            return idInserted;
        }

        private static DynamicParameters WrapeObjectUpdate(MasterVisaAccount objectModel)
        {
            DynamicParameters dynamicParams = new DynamicParameters();
            dynamicParams.Add(Id, objectModel.Id);
            dynamicParams.Add(AccountId, objectModel.AccountId);
            dynamicParams.Add(MerchantAccountId, objectModel.MerchantAccountId);
            dynamicParams.Add(IsMerchant, objectModel.IsMerchant);

            return dynamicParams;
        }
        private static DynamicParameters WrapeObjectInsert(MasterVisaAccount objectModel)
        {
            DynamicParameters dynamicParams = new DynamicParameters();

            dynamicParams.Add(AccountId, objectModel.AccountId);
            dynamicParams.Add(MerchantAccountId, objectModel.MerchantAccountId);
            dynamicParams.Add(IsMerchant, objectModel.IsMerchant);

            return dynamicParams;
        }
    }
}
