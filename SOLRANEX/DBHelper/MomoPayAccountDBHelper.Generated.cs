/*
 * Reads and saves MomoPayAccount records through stored procedures called with DataAccessDapper.
 * SaveMomoPayAccount picks update or insert from the entity's Id, builds a DynamicParameters set
 * with one of the two private wrap methods, and converts the scalar result to a long. Both read
 * methods pass one key parameter, an account Id or a bank Id, and map the returned rows to
 * MomoPayAccount. The static fields hold the parameter names that every method shares.
 */
using System;
using System.Collections.Generic;
using Dapper;
using SOLRANEX.Data;
using Common.Constants;
using Common.DbPropertyLayer;

namespace SOLRANEX.DBHelper
{
    public class MomoPayAccountDbHelper
    {

        /// <summary>
        /// Parameter names with the @ prefix, used as DynamicParameters keys; each method reads
        /// these same fields, so changing one changes every call that uses it.
        /// </summary>
        static string Id = "@Id";
        static string BankId = "@BankId";
        static string MomoPayMobileNumber = "@MomoPayMobileNumber";
        static string IsMaster = "@IsMaster";
        static string IsDelivery = "@IsDelivery";
        static string IsCommission = "@IsCommission";
        static string IsLogisticFees = "@IsLogisticFees";
        static string IsDiscount = "@IsDiscount";
        static string EnableMomoQRGenerator = "@EnableMomoQRGenerator";
        static string AllowSettle = "@AllowSettle";
        static string AllowTransferCommissionAmount = "@AllowTransferCommissionAmount";
        static string USSD = "@USSD";



        #region Methods
        /// <summary>
        /// Returns -1 for a null entity without calling the database. Otherwise it returns the
        /// procedure's scalar passed through Convert.ToInt64, so a null scalar becomes 0.
        /// </summary>
        public static long SaveMomoPayAccount(MomoPayAccount entity)
        {
            long id = -1;
            if (entity != null)
            {
                // An Id of 1 or more goes to the update procedure, while 0 or any negative Id goes
                // to insert. For example, a new entity with Id 0 is inserted.
                if (entity.Id > 0)
                {
                    var param = WrapeObjectUpdate(entity);
                    // The procedure name is the text form of the Procedures member, so the
                    // member's name must match the stored procedure name exactly.
                    id = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_MomoPayAccountUpdate.ToString(), param));
                }
                else
                {
                    // The insert parameters carry no Id, unlike the update set.
                    var parameters = WrapeObjectInsert(entity);
                    id = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_MomoPayAccountInsert.ToString(), parameters));
                }
            }
            return id;
        }

        public static Common.DbPropertyLayer.MomoPayAccount GetMomoPayAccount(long momoPayAccountId)
        {
            var parameters = new DynamicParameters();
            parameters.Add(MomoPayAccountDbHelper.Id, momoPayAccountId);
            return DataAccessDapper.SelectSingleObject<MomoPayAccount>(true, Procedures.solranex_MomoPayAccountSelect.ToString(), parameters);
        }

        /// <summary>
        /// Adds the mobile number, each boolean flag and the USSD value from the entity; Id and
        /// BankId are not added.
        /// </summary>
        private static DynamicParameters WrapeObjectInsert(MomoPayAccount objectModel)
        {
            var parameters = new DynamicParameters();

            //Insert
            parameters.Add(MomoPayAccountDbHelper.MomoPayMobileNumber, objectModel.MomoPayMobileNumber);
            parameters.Add(MomoPayAccountDbHelper.IsMaster, objectModel.IsMaster);
            parameters.Add(MomoPayAccountDbHelper.IsDelivery, objectModel.IsDelivery);
            parameters.Add(MomoPayAccountDbHelper.IsCommission, objectModel.IsCommission);
            parameters.Add(MomoPayAccountDbHelper.IsLogisticFees, objectModel.IsLogisticFees);
            parameters.Add(MomoPayAccountDbHelper.IsDiscount, objectModel.IsDiscount);
            parameters.Add(MomoPayAccountDbHelper.EnableMomoQRGenerator, objectModel.EnableMomoQRGenerator);
            parameters.Add(MomoPayAccountDbHelper.AllowSettle, objectModel.AllowSettle);
            parameters.Add(MomoPayAccountDbHelper.AllowTransferCommissionAmount, objectModel.AllowTransferCommissionAmount);
            parameters.Add(MomoPayAccountDbHelper.USSD, objectModel.USSD);

            return parameters;
        }



        private static DynamicParameters WrapeObjectUpdate(MomoPayAccount objectModel)
        {
            var parameters = new DynamicParameters();

            parameters.Add(MomoPayAccountDbHelper.Id, objectModel.Id);
            parameters.Add(MomoPayAccountDbHelper.MomoPayMobileNumber, objectModel.MomoPayMobileNumber);
            parameters.Add(MomoPayAccountDbHelper.IsDelivery, objectModel.IsDelivery);
            parameters.Add(MomoPayAccountDbHelper.IsMaster, objectModel.IsMaster);
            parameters.Add(MomoPayAccountDbHelper.IsCommission, objectModel.IsCommission);
            parameters.Add(MomoPayAccountDbHelper.IsLogisticFees, objectModel.IsLogisticFees);
            parameters.Add(MomoPayAccountDbHelper.IsDiscount, objectModel.IsDiscount);
            parameters.Add(MomoPayAccountDbHelper.EnableMomoQRGenerator, objectModel.EnableMomoQRGenerator);
            parameters.Add(MomoPayAccountDbHelper.AllowSettle, objectModel.AllowSettle);
            parameters.Add(MomoPayAccountDbHelper.AllowTransferCommissionAmount, objectModel.AllowTransferCommissionAmount);
            parameters.Add(MomoPayAccountDbHelper.USSD, objectModel.USSD);

            return parameters;
        }


        public static List<MomoPayAccount> solranex_GetAllLegMerchantsInBank(long bankId)
        {
            var parameters = new DynamicParameters();
            parameters.Add(BankId, bankId);
            return DataAccessDapper.SelectList<MomoPayAccount>(true,Procedures.solranex_GetAllLegMerchantsInBank.ToString(), parameters);
        }

        #endregion


    }
}
