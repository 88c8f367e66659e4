/*
 * Reads, saves and deletes the links between terminal nodes and merchants through stored
 * procedures, and runs two merchant checks. The two GetTerminalMerchantByNodeId overloads share
 * one select procedure. Given a merchant reference, it returns one TerminalMerchant. Without one,
 * it sends null and returns a list of TerminalMerchantDetails. SaveTerminalMerchant picks update
 * or insert by Id through the two private builders. Deletes work either on one link by Id or by
 * merchant reference.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Dapper;
using SOLRANEX.Data;
using System;
using System.Collections.Generic;

namespace SOLRANEX.DBHelper
{
    public class TerminalMerchantDBHelper
    {
        /// <summary>
        /// These are shared '@'-prefixed parameter names. MerchantRefID is hidden by a method
        /// parameter or a local variable in both GetTerminalMerchantByNodeId overloads.
        /// </summary>
        static string Id = "@Id";
        static string MerchantRefID = "@MerchantRefID";
        static string NodeId = "@NodeId";
        static string MerchantBranchId = "@MerchantBranchId";
        static string IsPrimary = "@IsPrimary";

        #region Select
        public static TerminalMerchant GetTerminalMerchantByNodeId(int nodeId, int MerchantRefID)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add(NodeId, nodeId);
            // The method parameter MerchantRefID hides the static field of the same name, so the
            // parameter name has to be written as a literal here.
            parameters.Add("@MerchantRefID", MerchantRefID);
            return DataAccessDapper.SelectSingleObject<TerminalMerchant>(true, Procedures.solranex_TerminalMerchantSelectByNodeId.ToString(), parameters);
        }

        public static List<TerminalMerchantDetails> GetTerminalMerchantByNodeId(int nodeId)
        {
            // This local hides the field as well. Because it is an int?, it is sent as null, and
            // the rows come back as a list of TerminalMerchantDetails instead of a single
            // TerminalMerchant.
            int? MerchantRefID = null;
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add(NodeId, nodeId);
            parameters.Add("@MerchantRefID", MerchantRefID);
            return DataAccessDapper.SelectList<TerminalMerchantDetails>(true, Procedures.solranex_TerminalMerchantSelectByNodeId.ToString(), parameters);
        }

        public static List<TerminalMerchantDetails> GetTerminalMerchantByMerchantRefID(int merchantRefID)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add(MerchantRefID, merchantRefID);
            return DataAccessDapper.SelectList<TerminalMerchantDetails>(true, Procedures.solranex_TerminalMerchantSelectByMerchantRefID.ToString(), parameters);
        }

        public static List<TerminalMerchantHeartBeat> GetAllTerminalsHeartBeatsByMerchantId(long merchantRefId)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add(MerchantRefID, merchantRefId);
            // Lists heartbeat rows for one merchant reference using its own procedure, not the
            // node-based select.
            return DataAccessDapper.SelectList<TerminalMerchantHeartBeat>(true, Procedures.solranex_TerminalMerchantHeartBeatsSelectByMerchantId.ToString(), parameters);
        }
        #endregion
        public static long SaveTerminalMerchant(TerminalMerchant entity)
        {
            long result = -1;
            // Id 9 updates that link. Id 0 inserts a new one, and the scalar the procedure returns
            // is converted to long and returned. Id is read before any null check, so entity must
            // not be null.
            if (entity.Id > 0)
            {
                DynamicParameters dynamicParameters = WrapeObjectUpdate(entity);
                result = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_TerminalMerchantUpdate.ToString(), dynamicParameters));
            }
            else
            {
                DynamicParameters dynamicParameters = WrapeObjectInsert(entity);
                result = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_TerminalMerchantInsert.ToString(), dynamicParameters));
            }
            return result;
        }

        public static bool CheckTerminalsBeforDeleteMerchant(decimal merchantRefId)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add(MerchantRefID, merchantRefId);
            // Returns the CheckExists result of the pre-delete check procedure for this merchant
            // reference.
            return DataAccessDapper.CheckExists(true, Procedures.solranex_CheckTerminalsBeforeMerchantDelete.ToString(), parameters);
        }

        public static bool DeleteTerminalMerchant(TerminalMerchant entity)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add(Id, entity.Id);
            // Removes a single link by its Id. DeleteTerminalMerchantRecords below works by
            // merchant reference instead.
            return DataAccessDapper.ExecuteNoneQuery(false, Procedures.solranex_DeleteTerminalMerchant.ToString(), parameters);
        }

        public static bool DeleteTerminalMerchantRecords(int merchantRefId)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add(MerchantRefID, merchantRefId);
            return DataAccessDapper.ExecuteNoneQuery(false, Procedures.solranex_DeleteTerminalMerchantRecords.ToString(), parameters);
        }
        /// <summary>
        /// Unlike the fields above, these names have no '@'. Dapper strips a leading '@' anyway, so
        /// both forms bind the same way.
        /// </summary>
        static string MerchantID = "MerchantID";
        static string TerminalID = "TerminalID";
        static string BankId = "BankId";
        public static bool MomoPayValidateMerchantWithMasterMerchant(long merchantId, long terminalId, long bankId)
        {
            DynamicParameters parameters = new DynamicParameters();
            parameters.Add(MerchantID, merchantId);
            parameters.Add(TerminalID, terminalId);
            parameters.Add(BankId, bankId);
            // The three ids go to the validation procedure, and its single result is read as a
            // bool.
            return DataAccessDapper.SelectSingleObject<bool>(true, Procedures.solranex_MomoPayValidateMerchantWithMasterMerchant, parameters);
        }

        private static DynamicParameters WrapeObjectUpdate(TerminalMerchant objectModel)
        {
            DynamicParameters dynamicParameters = new DynamicParameters();
            dynamicParameters.Add(Id, objectModel.Id);
            dynamicParameters.Add(MerchantRefID, objectModel.MerchantRefId);
            dynamicParameters.Add(NodeId, objectModel.NodeId);
            dynamicParameters.Add(MerchantBranchId, objectModel.MerchantBranchId);
            dynamicParameters.Add(IsPrimary, objectModel.IsPrimary);
            return dynamicParameters;
        }
        /// <summary>
        /// Mirrors WrapeObjectUpdate without Id. A field added to one builder must be added to the
        /// other so the insert and update procedures keep receiving matching values.
        /// </summary>
        private static DynamicParameters WrapeObjectInsert(TerminalMerchant objectModel)
        {
            DynamicParameters dynamicParameters = new DynamicParameters();
            dynamicParameters.Add(MerchantRefID, objectModel.MerchantRefId);
            dynamicParameters.Add(NodeId, objectModel.NodeId);
            dynamicParameters.Add(MerchantBranchId, objectModel.MerchantBranchId);
            dynamicParameters.Add(IsPrimary, objectModel.IsPrimary);
            return dynamicParameters;
        }
    }
}
