/*
 * Reads, checks, saves and searches terminal inventory rows through DataAccessDapper, passing
 * Dapper DynamicParameters and a procedure name from the Procedures enum. Three read methods share
 * one select procedure. They pick their result by which of @Id and @TerminalNodeId carries a
 * value, and by whether a single object or a list is read back. Other reads use their own
 * procedures for deployable terminals, serial-number lookup and paged search. Saving picks update
 * or insert from the entity's Id and builds its parameters through the private wrappers from the
 * static name fields.
 */
using System;
using System.Collections.Generic;
using SOLRANEX.Data;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message;
using Common.Message.TerminalMessages;
using Dapper;

namespace SOLRANEX.DBHelper
{
    public class InventoryTerminalDBHelper
    {

        #region Static property

        /// <summary>
        /// Parameter names used by the two wrapper methods; the key keeps the spelling StatusID
        /// while the entity property it is filled from is StatusId.
        /// </summary>
        private static string Id = "@Id";
        private static string SerialNumber = "@SerialNumber";
        private static string PurchasedDate = "@PurchasedDate";
        private static string DeployDate = "@DeployDate";
        private static string StatusID = "@StatusID";
        private static string IsDeleted = "@IsDeleted";
        private static string TerminalNodeId = "@TerminalNodeId";
        private static string TerminalTypeId = "@TerminalTypeId";
        private static string TerminalModelId = "@TerminalModelId";
        private static string BankId = "@BankId";

        #endregion

        public static InventoryTerminal GetInventoryTerminal(int Id)
        {
            // Both @TerminalNodeId and @Id are sent to the shared select procedure on every call;
            // here the node id is null, so only @Id carries a value.
            int? TerminalNodeIdModel = null;
            var param = new DynamicParameters();
            param.Add("@TerminalNodeId", TerminalNodeIdModel);
            param.Add("@Id", Id);

            var result = DataAccessDapper.SelectSingleObject<InventoryTerminal>(Constants.isStoreProcedure, Procedures.solranex_InventoryTerminalSelect.ToString(), param);

            return result;
        }
        public static InventoryTerminal GetInventoryTerminalByNodeId(int terminalNodeId)
        {
            // Reverse of GetInventoryTerminal: @Id is null and @TerminalNodeId carries the value,
            // and the result is read back as a single object.
            int? IdModel = null;
            var param = new DynamicParameters();
            param.Add("@TerminalNodeId", terminalNodeId);
            param.Add("@Id", IdModel);

            var result = DataAccessDapper.SelectSingleObject<InventoryTerminal>(Constants.isStoreProcedure, Procedures.solranex_InventoryTerminalSelect.ToString(), param);

            return result;
        }

        public static List<InventoryTerminal> GetInventoryTerminals()
        {
            // Both keys are null, and the result is read back as a list of every row the shared
            // select procedure returns.
            int? TerminalNodeIdModel = null;
            int? IdModel = null;
            var param = new DynamicParameters();
            param.Add("@TerminalNodeId", TerminalNodeIdModel);
            param.Add("@Id", IdModel);

            var result = DataAccessDapper.SelectList<InventoryTerminal>(Constants.isStoreProcedure, Procedures.solranex_InventoryTerminalSelect.ToString(), param);

            return result;
        }

        public static List<InventoryTerminal> GetTerminalsForDeploy(int MerchantRefID)
        {
            var param = new DynamicParameters();
            param.Add("@BankId", MerchantRefID);
            var result = DataAccessDapper.SelectList<InventoryTerminal>(Constants.isStoreProcedure, Procedures.solranex_InventoryTerminalSelectForDeploy.ToString(), param);
            return result;
        }


        public static List<SearchInventoryTerminal> SearchInventoryTerminal(SearchInventoryTerminalReq request)
        {
            // request must not be null. Paging, sorting and each filter, including the start and
            // end dates and the bank and aggregator ids, pass through unchanged, so null filters
            // reach the procedure as nulls.
            var param = new DynamicParameters();
            param.Add("@DisplayLength", request.DisplayLength);
            param.Add("@DisplayStart", request.DisplayStart);
            param.Add("@SortCol", request.SortCol);
            param.Add("@SortDir", request.SortDir);
            param.Add("@TerminalSerial", request.TerminalSerial);
            param.Add("@StatusID", request.StatusID);
            param.Add("@TerminalTypeId", request.TerminalTypeId);
            param.Add("@TerminalModelId", request.TerminalModelId);
            param.Add("@StartDate", request.StartDate);
            param.Add("@EndDate", request.EndDate);
            param.Add("@BankId", request.BankId);
            param.Add("@AggregatorId", request.AggregatorId);
            var result = DataAccessDapper.SelectList<SearchInventoryTerminal>(Constants.isStoreProcedure, Procedures.solranex_InventoryTerminalSearch.ToString(), param);
            return result;
        }

        public static InventoryTerminal GetInventoryTerminalBySerialNumber(string serialNumber)
        {
            var param = new DynamicParameters();
            param.Add("@SerialNumber", serialNumber);

            var result = DataAccessDapper.SelectSingleObject<InventoryTerminal>(Constants.isStoreProcedure, Procedures.solranex_InventoryTerminalBySerialNumber.ToString(), param);

            return result;
        }

        /// <summary>
        /// Sends both the id and the serial number. Convert.ToBoolean turns the scalar into the
        /// answer, giving false for a null scalar and throwing for a value it cannot convert.
        /// </summary>
        public static bool CheckInventoryTerminalExist(int id, string serialNumber)
        {
            var param = new DynamicParameters();
            param.Add("@Id", id);
            param.Add("@SerialNumber", serialNumber);
            var result = Convert.ToBoolean(DataAccessDapper.ExecuteScalar(Constants.isStoreProcedure, Procedures.solranex_InventoryTerminalCheck.ToString(), param));
            return result;
        }

        public static int SaveInventoryTerminal(InventoryTerminal entity)
        {
            // Stays -1 only for a null entity. Otherwise it holds the procedure's scalar converted
            // with Convert.ToInt32, which throws OverflowException if that value falls outside the
            // int range.
            int result = -1;
            if (entity != null)
            {
                // An Id above zero updates, e.g. Id 42 is sent as @Id = 42 with all other fields;
                // 0 or less inserts without @Id.
                if (entity.Id > 0)
                {
                    var param = WrapeObjectUpdate(entity);

                    result = Convert.ToInt32(DataAccessDapper.ExecuteScalar(Constants.isNotStoreProcedure, Procedures.solranex_InventoryTerminalUpdate.ToString(), param));
                }
                else
                {
                    var param = WrapeObjectInsert(entity);

                    result = Convert.ToInt32(DataAccessDapper.ExecuteScalar(Constants.isNotStoreProcedure, Procedures.solranex_InventoryTerminalInsert.ToString(), param));
                }
            }

            return result;
        }

        private static DynamicParameters WrapeObjectUpdate(InventoryTerminal objectModel)
        {
            var objectToReturn = new DynamicParameters();

            objectToReturn.Add(Id, objectModel.Id);
            objectToReturn.Add(SerialNumber, objectModel.SerialNumber);
            objectToReturn.Add(PurchasedDate, objectModel.PurchasedDate);
            objectToReturn.Add(DeployDate, objectModel.DeployDate);
            objectToReturn.Add(StatusID, objectModel.StatusId);
            objectToReturn.Add(IsDeleted, objectModel.IsDeleted);
            objectToReturn.Add(TerminalNodeId, objectModel.TerminalNodeId);
            objectToReturn.Add(TerminalTypeId, objectModel.TerminalTypeId);
            objectToReturn.Add(TerminalModelId, objectModel.TerminalModelId);
            objectToReturn.Add(BankId, objectModel.BankId);
            return objectToReturn;
        }

        private static DynamicParameters WrapeObjectInsert(InventoryTerminal objectModel)
        {
            var objectToReturn = new DynamicParameters();

            objectToReturn.Add(SerialNumber, objectModel.SerialNumber);
            objectToReturn.Add(PurchasedDate, objectModel.PurchasedDate);
            objectToReturn.Add(DeployDate, objectModel.DeployDate);
            objectToReturn.Add(StatusID, objectModel.StatusId);
            objectToReturn.Add(IsDeleted, objectModel.IsDeleted);
            objectToReturn.Add(TerminalNodeId, objectModel.TerminalNodeId);
            objectToReturn.Add(TerminalTypeId, objectModel.TerminalTypeId);
            objectToReturn.Add(TerminalModelId, objectModel.TerminalModelId);
            objectToReturn.Add(BankId, objectModel.BankId);
            return objectToReturn;
        }

    }
}
