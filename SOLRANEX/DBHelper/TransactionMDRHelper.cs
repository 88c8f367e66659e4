/*
 * Inserts one MDR record for a transaction: SaveTransactionMDR builds parameters with
 * WrapeObjectInsert and runs the insert procedure as a scalar call, returning its value as an int.
 * The record pairs the transaction id with BIN, date and amount ranges, merchant and category ids,
 * the MDR value, limits and flat part, TahweelScheme, the calculation method, CalculatedValue and
 * AcqFees.
 */
using System;
using SOLRANEX.Data;
using Common.Constants;
using Dapper;
using SOLRANEX.Utilities;
using Common.DbPropertyLayer;

namespace SOLRANEX.DBHelper
{
    public class TransactionMDRHelper
    {
       
        #region Save TransactionMDR
        /// <summary>
        /// Each string is the name under which the insert procedure receives the matching entity
        /// value.
        /// </summary>
        private static string TransactionId = "@TransactionId";
        private static string BinFrom = "@BinFrom";
        private static string BinTo = "@BinTo";
        private static string DateFrom = "@DateFrom";
        private static string DateTo = "@DateTo";
        private static string AmountFrom = "@AmountFrom";
        private static string AmountTo = "@AmountTo";
        private static string MerchantId = "@MerchantId";
        private static string MerchantCatCodeId = "@MerchantCatCodeId";
        private static string MDRValue = "@MDRValue";
        private static string MaxMDRLimits = "@MaxMDRLimits";
        private static string MinMDRLimits = "@MinMDRLimits";
        private static string MDRFlat = "@MDRFlat";
        private static string TahweelScheme = "@TahweelScheme";
        private static string MDRCalculationMethod = "@MDRCalculationMethod";
        private static string CalculatedValue = "@CalculatedValue";
        private static string AcqFees = "@AcqFees";

        /// <summary>
        /// There is no null check, so a null entity throws NullReferenceException while the
        /// parameters are built. A null scalar becomes 0, DBNull throws, and a value beyond the int
        /// range throws OverflowException.
        /// </summary>
        public static int SaveTransactionMDR(TransactionMDR entity)
        {
            return Convert.ToInt32(
                DataAccessDapper.ExecuteScalar(false, Procedures.solranex_TransactionMDRInsert.ToString(), WrapeObjectInsert(entity)));
        }
        #endregion
        /// <summary>
        /// Sends all 17 fields by name. Each From/To pair is passed as given, so keeping BinFrom at
        /// or below BinTo, for example, is not checked here.
        /// </summary>
        private static DynamicParameters WrapeObjectInsert(TransactionMDR objectModel)
        {
            var parameters = new DynamicParameters();

            parameters.Add(TransactionId, objectModel.TransactionId);
            parameters.Add(BinFrom, objectModel.BinFrom);
            parameters.Add(BinTo, objectModel.BinTo);
            parameters.Add(DateFrom, objectModel.DateFrom);
            parameters.Add(DateTo, objectModel.DateTo);
            parameters.Add(AmountFrom, objectModel.AmountFrom);
            parameters.Add(AmountTo, objectModel.AmountTo);
            parameters.Add(MerchantId, objectModel.MerchantId);
            parameters.Add(MerchantCatCodeId, objectModel.MerchantCatCodeId);
            parameters.Add(MDRValue, objectModel.MDRValue);
            parameters.Add(MaxMDRLimits, objectModel.MaxMDRLimits);
            parameters.Add(MinMDRLimits, objectModel.MinMDRLimits);
            parameters.Add(MDRFlat, objectModel.MDRFlat);
            parameters.Add(TahweelScheme, objectModel.TahweelScheme);
            parameters.Add(MDRCalculationMethod, objectModel.MDRCalculationMethod);
            parameters.Add(CalculatedValue, objectModel.CalculatedValue);
            parameters.Add(AcqFees, objectModel.AcqFees);

            return parameters;
        }
    }
}
