/*
 * Reads and stores billing history file records through stored procedures. The two lookups build
 * their parameters inline and each fetch one BillingHistoryFiles row. One matches bank, settlement
 * date and settlement type, and the other takes the last row for a bank and settlement type. Save
 * only inserts: it builds its parameters in WrapeObjectInsert from the static parameter-name
 * fields and returns the procedure's scalar as a long.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Dapper;
using SOLRANEX.Data;
using SOLRANEX.Utilities;
using System;
using System.Dynamic;


namespace SOLRANEX.DBHelper
{
    public class BillingHistoryFilesDBHelper
    {
        /// <summary>
        /// Parameter names used by WrapeObjectInsert. The lookups write the same names as literals,
        /// so a rename must touch both places.
        /// </summary>
        private static string BankId = "@BankId";
        private static string FileContent = "@FileContent";
        private static string FileDataSerialized = "@FileDataSerialized";
        private static string SettlementDate = "@SettlementDate";
        private static string CreateDate = "@CreateDate";
        private static string SettlementTypeId = "@SettlementTypeId";
        private static string InvoiceNumber = "@InvoiceNumber";

        public static BillingHistoryFiles GetHistoryFiles(long bankId, DateTime settlementDate, int settlementTypeId)
        {
            DynamicParameters p = new DynamicParameters();

            p.Add("@BankId", bankId);
            p.Add("@SettlementDate", settlementDate);
            p.Add("@SettlementTypeId", settlementTypeId);

            return DataAccessDapper.SelectSingleObject<BillingHistoryFiles>(true, Procedures.solranex_BillingHistoryFilesSelect,
                p);

        }

        public static BillingHistoryFiles  GetLastHistoryFile(long? bankId,int settlementTypeId)
        {
            DynamicParameters p = new DynamicParameters();

            // bankId may be null, and it is then sent as null to the procedure.
            p.Add("@BankId", bankId);
            p.Add("@SettlementTypeId", settlementTypeId);

            return DataAccessDapper.SelectSingleObject<BillingHistoryFiles>(true, Procedures.solranex_LastBillingHistoryFileSelect,
                p);

        }

        /// <summary>
        /// There is no update path, so every call inserts. A null argument fails with a
        /// NullReferenceException inside WrapeObjectInsert before any procedure runs.
        /// </summary>
        public static long Save(BillingHistoryFiles billingHistoryFiles)
        {
            DynamicParameters p = WrapeObjectInsert(billingHistoryFiles);
            // Convert.ToInt64 turns a null scalar into 0.
            return Convert.ToInt64(DataAccessDapper.ExecuteScalar
                                                    (false, Procedures.solranex_BillingHistoryFilesInsert.ToString(),
                                                    p));
        }

     


        #region Entity

        private static DynamicParameters WrapeObjectInsert(BillingHistoryFiles objectModel)
        {
            DynamicParameters w = new DynamicParameters();





            // All seven fields are sent, including CreateDate, so the caller must set it before
            // saving.
            w.Add(BankId, objectModel.BankId);
            w.Add(FileContent, objectModel.FileContent);
            w.Add(FileDataSerialized, objectModel.FileDataSerialized);
            w.Add(SettlementDate, objectModel.SettlementDate);
            w.Add(CreateDate, objectModel.CreateDate);
            w.Add(SettlementTypeId, objectModel.SettlementTypeId);
            w.Add(InvoiceNumber, objectModel.InvoiceNumber);
            return w;
        }

        #endregion
    }
}
