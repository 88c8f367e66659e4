/*
 * Stores and reads a bank's configuration row through stored procedures. The row holds host
 * orders, the mVisa BIN, the encryption target, domain names, light-box styling, acquirer codes,
 * and channel and feature switches. Reads pass true as DataAccessDapper's first argument and
 * writes pass false. A save builds the full parameter set once, adds the Id only for an update,
 * and then tells CacheManager to forget that bank's configuration.
 */
using Dapper;
using SOLRANEX.Data;
using System;
using Common.DbPropertyLayer;
using Common.Constants;

namespace SOLRANEX.DBHelper
{
    public class BankConfigurationDBHelper
    {
        #region Parameter Constants
        /// <summary>
        /// Added only for updates, so the insert procedure gets no Id parameter.
        /// </summary>
        static string Id = "@Id";
        static string BankId = "@BankId";
        static string POS_HostOrder = "@POS_HostOrder";
        static string Ecommerce_HostOrder = "@Ecommerce_HostOrder";
        static string mVisaBin = "@mVisaBin";
        static string EncryptTo = "@EncryptTo";
        static string DomainNames = "@DomainNames";
        static string USSD = "@USSD";
        static string LightBoxLogo = "@LightBoxLogo";
        static string LightBoxTopBarColor = "@LightBoxTopBarColor";
        static string LightBoxButtonPayColor = "@LightBoxButtonPayColor";
        static string PartnerMerchantName = "@PartnerMerchantName";
        static string NPSPOSAcquirerCode = "@NPSPOSAcquirerCode";
        static string NPSECommerceAcquirerCode = "@NPSECommerceAcquirerCode";
        static string NPGECommerceAcquirerCode = "@NPGECommerceAcquirerCode";
        static string IsEcommerce = "@IsEcommerce";
        static string IsPos = "@IsPos";
        static string IsEcommerce_ICS = "@IsEcommerce_ICS";
        static string IsPos_ICS = "@IsPos_ICS";
        static string Ecommerce_ICS_IsMiGS = "@Ecommerce_ICS_IsMiGS";
        static string Pos_ICS_IsMiGS = "@Pos_ICS_IsMiGS";
        static string IsEcommerce_NPS = "@IsEcommerce_NPS";
        static string IsPos_NPS = "@IsPos_NPS";
        static string IsEcommerce_DRAVOLIN = "@IsEcommerce_DRAVOLIN";
        static string IsDigQR = "@IsDigQR";
        static string DigQR_IsmVisa = "@DigQR_IsmVisa";
        static string DigQR_IsTahweel = "@DigQR_IsTahweel";
        static string DigQR_IsMasterPath = "@DigQR_IsMasterPath";
        static string IsMerchantApp = "@IsMerchantApp";
        static string IsApplePay = "@IsApplePay";
        static string ISBinOnus = "@ISBinOnus";
        static string VPOSEnabled = "@VPOSEnabled";
        static string IsMobileSDK = "@IsMobileSDK";
        static string DomesticRoute = "@DomesticRoute";
        static string YallaPay = "@YallaPay";
        static string IsPayShield = "@IsPayShield";
        static string IsDisputeEnabled = "@IsDisputeEnabled";
        static string IsBenefit = "@IsBenefit";
        static string EnableMomoQRGenerator = "@EnableMomoQRGenerator";
        static string HostRefIdForNotification = "@HostRefIdForNotification";
        static string HostRefIdForPoints = "@HostRefIdForPoints";
        #endregion

        /// <summary>
        /// Whether no bank's configuration uses the mVisa BIN yet.
        /// </summary>
        public static bool CheckmVisaBinUnique(string mVisaBin)
        {
            var parameters = new DynamicParameters();
            // Uses the literal name, which equals the mVisaBin constant.
            parameters.Add("@mVisaBin", mVisaBin);
            // The scalar is read as the number of configurations that hold this BIN, and only zero
            // counts as unique; a count of 1 gives false.
            return Convert.ToInt64(DataAccessDapper.ExecuteScalar(true, Procedures.solranex_BankConfigurationCheckmVisaBinUnique.ToString(), parameters)) == 0;
        }

        public static BankConfiguration GetBankConfigurationByBankId(long bankId)
        {
            // Queries the database directly rather than going through CacheManager.
            var parameters = new DynamicParameters();
            parameters.Add(BankId, bankId);
            return DataAccessDapper.SelectSingleObject<BankConfiguration>(true, Procedures.solranex_BankConfigurationSelectByBankId.ToString(), parameters);
        }

        public static long SaveBankConfiguration(BankConfiguration entity)
        {
            // A null entity returns -1 and leaves the cache untouched.
            long result = -1;
            if (entity != null)
            {
                // Insert and update share one parameter set and the update only adds the Id, so
                // both procedures see the same field list.
                DynamicParameters objParam = WrapeObjectInsert(entity);
                // Id > 0 picks the update: Id 12 updates row 12, while Id 0 on a new object
                // inserts.
                if (entity.Id > 0)
                {
                    objParam.Add(Id, entity.Id);
                    // The update procedure's own scalar is returned, not entity.Id.
                    result = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_BankConfigurationUpdate.ToString(), objParam));
                }
                else
                {
                    // The insert's scalar is returned, and entity.Id is not set from it.
                    result = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_BankConfigurationInsert.ToString(), objParam));
                }
                // Runs after either write, so CacheManager drops whatever it holds for this
                // BankId. If the procedure call throws, this line is not reached.
                Framework.Manager.CacheManager.Instance.ForgetBankConfiguration(entity.BankId);
            }
            return result;
        }

        /// <summary>
        /// Maps every configuration setting except Id to its named parameter. A setting added to
        /// BankConfiguration needs a constant, a line here and a matching parameter in both the
        /// insert and update procedures.
        /// </summary>
        private static DynamicParameters WrapeObjectInsert(BankConfiguration objectModel)
        {
            DynamicParameters objParam = new DynamicParameters();
            objParam.Add(BankId, objectModel.BankId);
            objParam.Add(POS_HostOrder, objectModel.POS_HostOrder);
            objParam.Add(Ecommerce_HostOrder, objectModel.Ecommerce_HostOrder);
            objParam.Add(mVisaBin, objectModel.mVisaBin);
            objParam.Add(EncryptTo, objectModel.EncryptTo);
            objParam.Add(DomainNames, objectModel.DomainNames);
            objParam.Add(USSD, objectModel.USSD);
            objParam.Add(LightBoxLogo, objectModel.LightBoxLogo);
            objParam.Add(LightBoxTopBarColor, objectModel.LightBoxTopBarColor);
            objParam.Add(LightBoxButtonPayColor, objectModel.LightBoxButtonPayColor);
            objParam.Add(PartnerMerchantName, objectModel.PartnerMerchantName);
            objParam.Add(NPSPOSAcquirerCode, objectModel.NPSPOSAcquirerCode);
            objParam.Add(NPSECommerceAcquirerCode, objectModel.NPSECommerceAcquirerCode);
            objParam.Add(NPGECommerceAcquirerCode, objectModel.NPGECommerceAcquirerCode);
            objParam.Add(IsEcommerce, objectModel.IsEcommerce);
            objParam.Add(IsPos, objectModel.IsPos);
            objParam.Add(IsEcommerce_ICS, objectModel.IsEcommerce_ICS);
            objParam.Add(IsPos_ICS, objectModel.IsPos_ICS);
            objParam.Add(Ecommerce_ICS_IsMiGS, objectModel.Ecommerce_ICS_IsMiGS);
            objParam.Add(Pos_ICS_IsMiGS, objectModel.Pos_ICS_IsMiGS);
            objParam.Add(IsEcommerce_NPS, objectModel.IsEcommerce_NPS);
            objParam.Add(IsPos_NPS, objectModel.IsPos_NPS);
            objParam.Add(IsEcommerce_DRAVOLIN, objectModel.IsEcommerce_DRAVOLIN);
            objParam.Add(IsDigQR, objectModel.IsDigQR);
            objParam.Add(DigQR_IsmVisa, objectModel.DigQR_IsmVisa);
            objParam.Add(DigQR_IsTahweel, objectModel.DigQR_IsTahweel);
            objParam.Add(DigQR_IsMasterPath, objectModel.DigQR_IsMasterPath);
            objParam.Add(IsMerchantApp, objectModel.IsMerchantApp);
            objParam.Add(IsApplePay, objectModel.IsApplePay);
            objParam.Add(ISBinOnus, objectModel.ISBinOnus);
            objParam.Add(VPOSEnabled, objectModel.VPOSEnabled);
            objParam.Add(IsMobileSDK, objectModel.IsMobileSDK);
            objParam.Add(DomesticRoute, objectModel.DomesticRoute);
            objParam.Add(YallaPay, objectModel.YallaPay);
            objParam.Add(IsPayShield, objectModel.IsPayShield);
            objParam.Add(IsDisputeEnabled, objectModel.IsDisputeEnabled);
            objParam.Add(IsBenefit, objectModel.IsBenefit);
            objParam.Add(EnableMomoQRGenerator, objectModel.EnableMomoQRGenerator);
            objParam.Add(HostRefIdForNotification, objectModel.HostRefIdForNotification);
            objParam.Add(HostRefIdForPoints, objectModel.HostRefIdForPoints);
            return objParam;
        }
    }
}
