/*
 * Stores one MDR calculation record for a transaction by calling an insert stored procedure.
 * SaveTransactionMDR hands the entity to WrapeObjectInsert. That method copies seventeen
 * properties into Dapper parameters named by the static fields. SaveTransactionMDR then passes
 * these parameters to DataAccessDapper.ExecuteScalar and converts the scalar result to int.
 */
using System;
using Dapper;
using SOLRANEX.Data;
using Common.DbPropertyLayer;
using Common.Constants;

namespace SOLRANEX.DBHelper
{
    public class AggTransactionMDRHelper
    {
        /// <summary>
        /// Each field holds a parameter name, including the @ prefix, that must match a parameter
        /// of the insert procedure. Renaming one here changes what the procedure receives.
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
        /// Convert.ToInt32 turns a null scalar into 0. It throws OverflowException if the returned
        /// value is outside the int range.
        /// </summary>
        public static int SaveTransactionMDR(AggTransactionMDR entity)
        {
            return Convert.ToInt32(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_AggTransactionMDRInsert.ToString(), WrapeObjectInsert(entity)));
        }

        /// <summary>
        /// Copies every property one to one without checking it, so null values reach the procedure
        /// as database nulls.
        /// </summary>
        private static DynamicParameters WrapeObjectInsert(AggTransactionMDR objectModel)
        {
            DynamicParameters w = new DynamicParameters();
            // The bin, date and amount From/To pairs are sent unchanged, and nothing here checks
            // that a From value is not above its To value.
            w.Add(TransactionId, objectModel.TransactionId);
            w.Add(BinFrom, objectModel.BinFrom);
            w.Add(BinTo, objectModel.BinTo);
            w.Add(DateFrom, objectModel.DateFrom);
            w.Add(DateTo, objectModel.DateTo);
            w.Add(AmountFrom, objectModel.AmountFrom);
            w.Add(AmountTo, objectModel.AmountTo);
            w.Add(MerchantId, objectModel.MerchantId);
            w.Add(MerchantCatCodeId, objectModel.MerchantCatCodeId);
            w.Add(MDRValue, objectModel.MDRValue);
            w.Add(MaxMDRLimits, objectModel.MaxMDRLimits);
            w.Add(MinMDRLimits, objectModel.MinMDRLimits);
            w.Add(MDRFlat, objectModel.MDRFlat);
            w.Add(TahweelScheme, objectModel.TahweelScheme);
            w.Add(MDRCalculationMethod, objectModel.MDRCalculationMethod);
            w.Add(CalculatedValue, objectModel.CalculatedValue);
            w.Add(AcqFees, objectModel.AcqFees);
            return w;
        }

       

    }
}
