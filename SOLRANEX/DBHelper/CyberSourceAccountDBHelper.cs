/*
 * Reads and saves CyberSource account settings through stored procedures. Both save branches start
 * from the same eleven settings built by WrapeObject. The update then adds the Id. The insert adds
 * a merchant reference and bank host only when it receives a CyberSourceAccountVM with a positive
 * MerchantRefId.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Dapper;
using SOLRANEX.Data;
using System;
using System.Collections.Generic;

namespace SOLRANEX.DBHelper
{
    public class CyberSourceAccountDBHelper
    {
        static string Id = "@Id";
        static string MerchantId = "@MerchantId";
        static string KeyId = "@KeyId";
        static string SecretKey = "@SecretKey";
        static string APIKey = "@APIKey";
        static string APIKeyIdentifier = "@APIKeyIdentifier";
        static string OrgUnitId = "@OrgUnitId";
        static string FingerPrintOrgId = "@FingerPrintOrgId";
        static string SamsungPayServiceId = "@SamsungPayServiceId";
        static string Is3ds2 = "@Is3ds2";
        static string IsIgnoreDM = "@IsIgnoreDM";
        static string IsCallDMwithTxn = "@IsCallDMwithTxn";

        /// <summary>
        /// Returns one account by its own Id, not by merchant.
        /// </summary>
        public static CyberSourceAccount GetCyberSourceAccount(long id)
        {
            var p = new DynamicParameters();
            p.Add(Id, id);
            return DataAccessDapper.SelectSingleObject<CyberSourceAccount>(true, Procedures.solranex_CyberSourceAccountSelect.ToString(), p);
        }

        /// <summary>A merchant's CyberSource accounts, each with the host of the bank it is for.</summary>
        public static List<CyberSourceAccountVM> GetCyberSourceAccountByMerchantRefId(long merchantRefId, long bankId)
        {
            var p = new DynamicParameters();
            p.Add("@MerchantRefId", merchantRefId);
            p.Add("@BankId", bankId);
            return DataAccessDapper.SelectList<CyberSourceAccountVM>(true, Procedures.solranex_CyberSourceAccountSelectByMerchantRefId, p);
        }

        /// <summary>
        /// A null entity returns -1 without a database call; otherwise the result is the
        /// procedure's scalar as a long. Id above zero updates, but the update never sends
        /// MerchantRefId or BankHostId, so an account's merchant and host cannot change through it.
        /// </summary>
        public static long SaveCyberSourceAccount(CyberSourceAccount entity)
        {
            long idInserted = -1;
            if (entity != null)
            {
                if (entity.Id > 0)
                {
                    var p = WrapeObject(entity);
                    p.Add(Id, entity.Id);
                    idInserted = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_CyberSourceAccountUpdate.ToString(), p));
                }
                else
                {
                    var p = WrapeObject(entity);
                    // A merchant's account (from its merchant page) is for one of its bank's hosts; a group's has neither.
                    var merchantAccount = entity as CyberSourceAccountVM;
                    // The as cast yields null for a plain CyberSourceAccount, so the null check
                    // must run before MerchantRefId is read. A CyberSourceAccountVM with
                    // MerchantRefId 0 is inserted exactly like a plain account, with no merchant
                    // or host.
                    if (merchantAccount != null && merchantAccount.MerchantRefId > 0)
                    {
                        p.Add("@MerchantRefId", merchantAccount.MerchantRefId);
                        p.Add("@BankHostId", merchantAccount.BankHostId);
                    }
                    idInserted = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_CyberSourceAccountInsert.ToString(), p));
                }
            }
            return idInserted;
        }

        private static DynamicParameters WrapeObject(CyberSourceAccount objectModel)
        {
            DynamicParameters dynamicParams = new DynamicParameters();
            dynamicParams.Add(MerchantId, objectModel.MerchantId);
            dynamicParams.Add(KeyId, objectModel.KeyId);
            dynamicParams.Add(SecretKey, objectModel.SecretKey);
            dynamicParams.Add(APIKey, objectModel.APIKey);
            dynamicParams.Add(APIKeyIdentifier, objectModel.APIKeyIdentifier);
            dynamicParams.Add(OrgUnitId, objectModel.OrgUnitId);
            dynamicParams.Add(FingerPrintOrgId, objectModel.FingerPrintOrgId);
            dynamicParams.Add(SamsungPayServiceId, objectModel.SamsungPayServiceId);
            dynamicParams.Add(Is3ds2, objectModel.Is3ds2);
            dynamicParams.Add(IsIgnoreDM, objectModel.IsIgnoreDM);
            dynamicParams.Add(IsCallDMwithTxn, objectModel.IsCallDMwithTxn);
            return dynamicParams;
        }
    }
}
