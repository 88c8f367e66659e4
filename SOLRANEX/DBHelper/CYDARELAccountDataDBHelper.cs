/*
 * Loads and saves CYDARELAccountData rows and finds the Merchant linked to a CYDAREL merchant id,
 * each with one stored-procedure call through DataAccessDapper. Every method builds its own
 * DynamicParameters set, and the only state they share is the parameter-name strings.
 * SaveCYDARELAccountData chooses update or insert from the entity's Id and fills the parameters
 * with the matching private wrap method. Lookups pass true as the first data-access argument, and
 * saves pass false.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Dapper;
using SOLRANEX.Data;
using System;

namespace SOLRANEX.DBHelper
{
    public class CYDARELAccountDataDBHelper
    {
        #region Class Constants ...

        /// <summary>
        /// These names are bound to procedure parameters by name, so each must match the
        /// procedure's declared name exactly.
        /// </summary>
        private static string Id = "@Id";
        private static string CYDARELMerchantId = "@CYDARELMerchantId";
        private static string SecretKey = "@SecretKey";
        private static string SecureKeyForCYDAREL = "@SecureKeyForCYDAREL";
        private static string WebTerminalId = "@WebTerminalId";
        private static string DigitalQRTerminalId = "@DigitalQRTerminalId";
        private static string IsmVisaEnabled = "@IsmVisaEnabled";
        private static string IsMeezaDigitalEnabled = "@IsMeezaDigitalEnabled";
        private static string IsDigitalQR = "@IsDigitalQR";
        private static string IsDeleted = "@IsDeleted";
        private static string CreationDate = "@CreationDate";
        private static string MerchantIdTahweel = "@MerchantIdTahweel";

        #endregion

        /// <summary>
        /// The nullable Id parameter hides the static Id name field, so the name is written as a
        /// literal; a null Id goes to the procedure as a database null.
        /// </summary>
        public static CYDARELAccountData GetCYDARELAccountData(long? Id)
        {
            DynamicParameters p = new DynamicParameters();

            p.Add("@Id", Id);

            return DataAccessDapper.SelectSingleObject<CYDARELAccountData>(true, Common.Constants.Procedures.solranex_CYDARELAccountDataSelectById.ToString(), p);
        }

        /// <summary>
        /// Returns a Merchant rather than account data, looked up by the CYDAREL merchant id
        /// string.
        /// </summary>
        public static Merchant GetMerchantByCYDARELMerchantId(string CYDARELMerchantIdP)
        {
            DynamicParameters p = new DynamicParameters();

            p.Add("@CYDARELMerchantId", CYDARELMerchantIdP);

            return DataAccessDapper.SelectSingleObject<Merchant>(true, Common.Constants.Procedures.solranex_GetMerchantByCYDARELMerchantId.ToString(), p);
        }


        /// <summary>
        /// A null entity returns -1 with no database call. An Id above zero updates (for example,
        /// Id 12), zero or below inserts, and the procedure's scalar comes back through
        /// Convert.ToInt64.
        /// </summary>
        public static long SaveCYDARELAccountData(CYDARELAccountData entity)
        {
            long id = -1;
            if (entity != null)
            {
                if (entity.Id > 0)
                {
                    DynamicParameters wrapePms = WrapeObjectUpdate(entity);

                    id = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_CYDARELAccountDataUpdate.ToString(), wrapePms));
                }
                else
                {
                    DynamicParameters wrapePms = WrapeObjectInsert(entity);

                    id = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_CYDARELAccountDataInsert.ToString(), wrapePms));
                }
            }
            return id;
        }

        #region Private Function to wrape object

        /// <summary>
        /// Sends Id and every column except CreationDate, so the entity's CreationDate never
        /// reaches the update procedure.
        /// </summary>
        private static DynamicParameters WrapeObjectUpdate(CYDARELAccountData objectModel)
        {
            DynamicParameters wrapePms = new DynamicParameters();

            wrapePms.Add(Id, objectModel.Id);
            wrapePms.Add(CYDARELMerchantId, objectModel.CYDARELMerchantId);
            wrapePms.Add(SecretKey, objectModel.SecretKey);
            wrapePms.Add(SecureKeyForCYDAREL, objectModel.SecureKeyForCYDAREL);
            wrapePms.Add(WebTerminalId, objectModel.WebTerminalId);
            wrapePms.Add(DigitalQRTerminalId, objectModel.DigitalQRTerminalId);
            wrapePms.Add(IsmVisaEnabled, objectModel.IsmVisaEnabled);
            wrapePms.Add(IsMeezaDigitalEnabled, objectModel.IsMeezaDigitalEnabled);
            wrapePms.Add(IsDigitalQR, objectModel.IsDigitalQR);
            wrapePms.Add(IsDeleted, objectModel.IsDeleted);
            wrapePms.Add(MerchantIdTahweel, objectModel.MerchantIdTahweel);

            return wrapePms;
        }

        /// <summary>
        /// Sends everything except Id and adds CreationDate, so the value that reaches the insert
        /// procedure is whatever the entity holds at save time.
        /// </summary>
        private static DynamicParameters WrapeObjectInsert(CYDARELAccountData objectModel)
        {
            DynamicParameters wrapePms = new DynamicParameters();

            wrapePms.Add(CYDARELMerchantId, objectModel.CYDARELMerchantId);
            wrapePms.Add(SecretKey, objectModel.SecretKey);
            wrapePms.Add(SecureKeyForCYDAREL, objectModel.SecureKeyForCYDAREL);
            wrapePms.Add(WebTerminalId, objectModel.WebTerminalId);
            wrapePms.Add(DigitalQRTerminalId, objectModel.DigitalQRTerminalId);
            wrapePms.Add(IsmVisaEnabled, objectModel.IsmVisaEnabled);
            wrapePms.Add(IsMeezaDigitalEnabled, objectModel.IsMeezaDigitalEnabled);
            wrapePms.Add(IsDigitalQR, objectModel.IsDigitalQR);
            wrapePms.Add(IsDeleted, objectModel.IsDeleted);
            wrapePms.Add(CreationDate, objectModel.CreationDate);
            wrapePms.Add(MerchantIdTahweel, objectModel.MerchantIdTahweel);

            return wrapePms;
        }

        #endregion
    }
}
