using Dapper;
using Common.Constants;
using Common.DbPropertyLayer;
using SOLRANEX.Data;
using System;

namespace SOLRANEX.DBHelper
{
    /// <summary>
    /// Reads and inserts settlement audit rows through stored procedures. The names passed to the
    /// procedures come from the static fields at the bottom of the class.
    /// </summary>
    public class SettlementAuditDBHelper
    {
        /// <summary>
        /// This method Get a Settlement Audit by merchant id and settlement date.
        /// </summary>
        /// <param name="refId">refId - The id of merchant.</param>
        /// <param name="settlementDate">The settlement date.</param>
        /// <returns>Return a SettlementAudit object.</returns>
        public static SettlementAudit GetSettlementAudit(long refId, DateTime? settlementDate)
        {
            var p = new DynamicParameters();
            p.Add(MerchantRefId, refId);
            // A null settlementDate is still added, as a null parameter, so the procedure always
            // receives both names.
            p.Add(SettlementDate, settlementDate);
            return DataAccessDapper.SelectSingleObject<SettlementAudit>(true, Procedures.solranex_SettlementAuditSelect.ToString(), p);
        }

        /// <summary>
        /// Gets the settlement audit.
        /// </summary>
        /// <param name="bankId">The bank identifier.</param>
        /// <param name="SettlementFileType">Settlement File Type.</param>
        public static SettlementAudit GetMaxSettlementAudit(long bankId, int SettlementFileType)
        {
            var p = new DynamicParameters();
            // The method's SettlementFileType parameter hides the static field of the same name,
            // so both names are written out here as literals.
            p.Add("@bankId", bankId);
            p.Add("@SettlementFileType", SettlementFileType);
            return DataAccessDapper.SelectSingleObject<SettlementAudit>(true, Procedures.solranex_MaxSettlementAuditSelect.ToString(), p);
        }

        /// <summary>
        /// Save an SettlementAudit.
        /// </summary>
        /// <param name="entity">entity - The SettlementAudit model.</param>
        /// <returns>Return the saved row Identity.</returns>
        public static long SaveSettlementAudit(SettlementAudit entity)
        {
            // Stays -1 when entity is null, in which case no insert runs. Callers must not read -1
            // as a row id.
            long result = -1;
            if (entity != null)
            {
                var p = WrapeObjectInsert(entity);
                // A null scalar converts to 0, so 0 and -1 are two different "no id" results.
                result = Convert.ToInt64(SOLRANEX.Data.DataAccessDapper.ExecuteScalar(false, Procedures.solranex_SettlementAuditInsert.ToString(), p));
            }

            return result;
        }

        /// <summary>
        /// This method wrapes the SettlementAudit entity properties to dynamic parameter object for insert.
        /// </summary>
        /// <param name="objectModel">objectModel - The SettlementAudit model.</param>
        /// <returns>Return dynamic parameters for insert.</returns>
        private static DynamicParameters WrapeObjectInsert(SettlementAudit objectModel)
        {
            var parameters = new DynamicParameters();
            parameters.Add(MerchantRefId, objectModel.MerchantRefId);
            parameters.Add(SettlementDate, objectModel.SettlementDate);
            parameters.Add(CreateDateTime, objectModel.CreateDateTime);
            parameters.Add(BankId, objectModel.BankId);
            parameters.Add(SettlementFileType, objectModel.SettlementFileType);
            return parameters;
        }

        #region:Params:
        /// <summary>
        /// These must match the procedures' parameter names exactly; renaming one here without
        /// changing the procedure breaks the call.
        /// </summary>
        static string MerchantRefId = "@MerchantRefId";
        static string SettlementDate = "@SettlementDate";
        static string CreateDateTime = "@CreateDateTime";
        static string BankId = "@BankId";
        static string SettlementFileType = "@SettlementFileType";

        #endregion
    }
}
