/*
 * Reads, deletes and saves MPGS account rows through stored procedures, passing Dapper
 * DynamicParameters to DataAccessDapper. Each public method builds its own parameter set.
 * SaveMPGSAccount picks an update or an insert procedure from the entity's Id and fills it with
 * one of two private builders, which send different columns. The builders take their parameter
 * names from static fields, while the read and delete methods write their names inline.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Dapper;
using SOLRANEX.Data;
using System;
using System.Collections.Generic;

namespace SOLRANEX.DBHelper
{
    public class MPGSAccountDBHelper
    {
        /// <summary>
        /// Parameter names used by the two private builders; Dapper binds stored-procedure
        /// parameters by name, so each string must match the name the procedure declares.
        /// </summary>
        static string Id = "@Id";
        static string UserName = "@UserName";
        static string Password = "@Password";
        static string URL = "@URL";
        static string MerchantName = "@MerchantName";
        static string MerchantRefID = "@MerchantRefID";
        static string IsDeleted = "@IsDeleted";
        static string BankHostId = "@BankHostId";
        static string IsSubMerchant = "@IsSubMerchant";

        public static MPGSAccount GetMPGSAccount(long id)
        {
            var p = new DynamicParameters();
            p.Add("@Id", id);
            var res = DataAccessDapper.SelectSingleObject<MPGSAccount>(true, Procedures.solranex_MPGSAccountSelect.ToString(), p);
            return res;
        }

        /// <summary>
        /// Reads the result as a list of every row the procedure returns for the merchant and bank
        /// pair, while GetMPGSAccountByMerchantRefIdTxn reads a single row.
        /// </summary>
        public static List<MPGSAccountVM> GetMPGSAccountByMerchantRefId(long merchantRefId, long bankId)
        {
            var p = new DynamicParameters();
            p.Add("@MerchantRefId", merchantRefId);
            p.Add("@BankId", bankId);
            var res = DataAccessDapper.SelectList<MPGSAccountVM>(true, Procedures.solranex_MPGSAccountSelectByMerchantRefId.ToString(), p);
            return res;
        }

        public static MPGSAccountVM GetMPGSAccountByMerchantRefIdTxn(long merchantRefId, long bankId, long? hostRefId = null)
        {
            var p = new DynamicParameters();
            p.Add("@MerchantRefId", merchantRefId);
            p.Add("@BankId", bankId);
            p.Add("@HostRefId", hostRefId);
            var res = DataAccessDapper.SelectSingleObject<MPGSAccountVM>(true, Procedures.solranex_MPGSAccountSelectByMerchantRefId_Trxn, p);
            return res;
        }

        public static bool DeleteMPGSAccount(long id)
        {
            var p = new DynamicParameters();
            p.Add("@Id", id);
            var res = DataAccessDapper.ExecuteNoneQuery(false, Procedures.solranex_MPGSAccountDelete.ToString(), p);
            return res;
        }
       
        public static long SaveMPGSAccount(MPGSAccount entity)
        {
            // -1 stays as the result only when entity is null; otherwise the scalar returned by
            // the chosen procedure replaces it.
            long idInserted = -1;
            if (entity != null)
            {
                // An Id above zero goes to the update procedure, and 0 or any negative Id goes to
                // insert. Example: Id 12 runs solranex_MPGSAccountUpdate, and Id 0 runs
                // solranex_MPGSAccountInsert.
                if (entity.Id > 0)
                {
                    var p = WrapeObjectUpdate(entity);
                    // Convert.ToInt64 turns a null scalar into 0 and throws when the value cannot
                    // be converted, such as DBNull.
                    idInserted = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_MPGSAccountUpdate.ToString(), p));
                }
                else
                {
                    var p = WrapeObjectInsert(entity);
                    idInserted = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_MPGSAccountInsert.ToString(), p));
                }
            }
            return idInserted;
        }

        /// <summary>
        /// The update sends Id and IsDeleted but not BankHostId, so the bank host is not passed
        /// when an existing account is saved.
        /// </summary>
        private static DynamicParameters WrapeObjectUpdate(MPGSAccount objectModel)
        {
            DynamicParameters dynamicParams = new DynamicParameters();
            dynamicParams.Add(Id, objectModel.Id);
            dynamicParams.Add(UserName, objectModel.UserName);
            dynamicParams.Add(Password, objectModel.Password);
            dynamicParams.Add(URL, objectModel.URL);
            dynamicParams.Add(MerchantName, objectModel.MerchantName);
            dynamicParams.Add(MerchantRefID, objectModel.MerchantRefId);
            dynamicParams.Add(IsDeleted, objectModel.IsDeleted);
            dynamicParams.Add(IsSubMerchant, objectModel.IsSubMerchant);

            return dynamicParams;
        }
        /// <summary>
        /// The insert sends BankHostId and leaves out Id and IsDeleted, both of which the update
        /// builder carries.
        /// </summary>
        private static DynamicParameters WrapeObjectInsert(MPGSAccount objectModel)
        {
            DynamicParameters dynamicParams = new DynamicParameters();

            dynamicParams.Add(UserName, objectModel.UserName);
            dynamicParams.Add(Password, objectModel.Password);
            dynamicParams.Add(URL, objectModel.URL);
            dynamicParams.Add(MerchantName, objectModel.MerchantName);
            dynamicParams.Add(MerchantRefID, objectModel.MerchantRefId);
            dynamicParams.Add(BankHostId, objectModel.BankHostId);
            dynamicParams.Add(IsSubMerchant, objectModel.IsSubMerchant);
            return dynamicParams;
        }
    }
}
