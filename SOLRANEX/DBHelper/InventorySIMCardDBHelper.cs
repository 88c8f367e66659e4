/*
 * Reads, pages and saves SIM card inventory rows through stored procedures, passing Dapper
 * DynamicParameters to DataAccessDapper. The three readers all call the same select procedure.
 * They differ only in which of the two filters, @TerminalNodeId and @Id, carries a value and which
 * is null. Saving picks the update or insert procedure from the entity's Id. It builds the
 * parameters with one of two private wrappers that share the static parameter-name fields.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message.TerminalMessages.InventorySimCard;
using Dapper;
using SOLRANEX.Data;
using System;
using System.Collections.Generic;

namespace SOLRANEX.DBHelper
{
    public class InventorySIMCardDBHelper
    {
        /// <summary>
        /// Parameter names used by both wrappers, and each must match a parameter of the insert and
        /// update procedures. The public readers and the search spell their names as literals, so
        /// renaming a field here leaves them untouched.
        /// </summary>
        private static string Id = "@Id", SerialNumber = "@SerialNumber", PurchasedDate = "@PurchasedDate", DeployDate = "@DeployDate", StatusID = "@StatusID",
                IsDeleted = "@IsDeleted", TerminalNodeId = "@TerminalNodeId", Operator = "@Operator", BankId = "@BankId";


        /// <summary>
        /// Get InventorySIM entity by Id
        /// </summary>
        public static FetchInventorySimCardItem GetInventorySIMCard(long id)
        {
            // Typed as int? so a null is sent for the terminal-node filter, leaving the Id as the
            // only filter with a value.
            int? terminalNodeId = null;
            var parameters = new DynamicParameters();
            parameters.Add("@TerminalNodeId", terminalNodeId);
            parameters.Add("@Id", id);
            return DataAccessDapper.SelectSingleObject<FetchInventorySimCardItem>(true, Procedures.solranex_InventorySIMCardSelect.ToString(), parameters);
        }

        /// <summary>
        /// Calls the same select procedure as the by-Id read, but with Id null and the node id set,
        /// and maps the rows to a list instead of one object.
        /// </summary>
        public static List<InventorySimCard> GetInventorySIMCardByNodeId(int terminalNodeId)
        {
            int? id = null;
            var parameters = new DynamicParameters();
            parameters.Add("@TerminalNodeId", terminalNodeId);
            parameters.Add("@Id", id);

            return DataAccessDapper.SelectList<InventorySimCard>(true, Procedures.solranex_InventorySIMCardSelect.ToString(), parameters);
        }
        /// <summary>
        /// Get All InventorySIM entities 
        /// </summary>
        /// <returns> List of InventorySIM entities </returns>
        public static List<InventorySimCard> GetAllInventorySIMCards()
        {
            // Both filters are null here, so this is the only reader that sends no filter value at
            // all.
            int? terminalNodeId = null;
            int? terminalId = null;

            var parameters = new DynamicParameters();
            parameters.Add("@TerminalNodeId", terminalNodeId);
            parameters.Add("@Id", terminalId);

            return DataAccessDapper.SelectList<InventorySimCard>(true, Procedures.solranex_InventorySIMCardSelect.ToString(), parameters);
        }


        /// <summary>
        /// Save InventorySIM entity
        /// </summary>
        /// <param name="entity"> modified InventorySIM entity, id = -1 for adding </param>
        /// <returns> index of added entity, -1 if nothing saved </returns>
        public static long SaveInventorySIMCard(InventorySimCard entity)
        {
            // Stays -1 when entity is null, so the caller gets -1 without any database call.
            var lastInsertId = -1L;
            if (entity != null)
            {
                // Any Id above zero updates and zero or below inserts. An entity with Id 42 goes
                // to the update procedure, while Id 0 or -1 goes to insert. The result is the
                // scalar the chosen procedure returns, and if that scalar is null, Convert.ToInt64
                // turns it into 0.
                if (entity.Id > 0)
                {
                    var parameters = WrapeObjectUpdate(entity);
                    lastInsertId = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_InventorySIMCardUpdate.ToString(), parameters));
                }
                else
                {
                    var parameters = WrapeObjectInsert(entity);
                    lastInsertId = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_InventorySIMCardInsert.ToString(), parameters));
                }
            }

            return lastInsertId;
        }
        public static List<SearchInventorySimCard> SearchInventorySimCard(SearchInventorySimCardReq request)
        {
            var parameters = new DynamicParameters();
            parameters.Add("@DisplayLength", request.DisplayLength);
            parameters.Add("@DisplayStart", request.DisplayStart);
            parameters.Add("@SortCol", request.SortCol);
            parameters.Add("@SortDir", request.SortDir);
            parameters.Add("@BankId", request.BankId);
            parameters.Add("@Serial", request.SerialNumber);
            return DataAccessDapper.SelectList<SearchInventorySimCard>(true, Procedures.solranex_InventorySimSearch.ToString(), parameters);
        }

        /// <summary>
        /// for updating
        /// </summary>
        private static DynamicParameters WrapeObjectUpdate(InventorySimCard objectModel)
        {
            var parameters = new DynamicParameters();
            parameters.Add(Id, objectModel.Id);
            parameters.Add(SerialNumber, objectModel.SerialNumber);
            parameters.Add(PurchasedDate, objectModel.PurchasedDate);
            parameters.Add(DeployDate, objectModel.DeployDate);
            parameters.Add(StatusID, objectModel.StatusId);
            parameters.Add(IsDeleted, objectModel.IsDeleted);
            parameters.Add(TerminalNodeId, objectModel.TerminalNodeId);
            parameters.Add(Operator, objectModel.Operator);
            parameters.Add(BankId, objectModel.BankId);

            return parameters;
        }

        /// <summary>
        /// for inserting
        /// </summary>
        private static DynamicParameters WrapeObjectInsert(InventorySimCard objectModel)
        {
            // Same set as the update wrapper minus @Id, since the insert procedure receives no
            // key.
            var parameters = new DynamicParameters();
            parameters.Add(SerialNumber, objectModel.SerialNumber);
            parameters.Add(PurchasedDate, objectModel.PurchasedDate);
            parameters.Add(DeployDate, objectModel.DeployDate);
            parameters.Add(StatusID, objectModel.StatusId);
            parameters.Add(IsDeleted, objectModel.IsDeleted);
            parameters.Add(TerminalNodeId, objectModel.TerminalNodeId);
            parameters.Add(Operator, objectModel.Operator);
            parameters.Add(BankId, objectModel.BankId);

            return parameters;
        }
    }
}
