/*
 * Lists, pages, saves and deletes history rows tied to an inventory item, each through a named
 * stored procedure called via DataAccessDapper. Saving routes by the entity's Id to the update or
 * insert procedure. Their parameters come from two private wrappers that share the static name
 * fields, and only the update set carries @Id. Reads and the delete write their parameter names as
 * literals instead.
 */
using System.Collections.Generic;
using Common.DbPropertyLayer;
using Dapper;
using SOLRANEX.Data;
using System;
using Common.Constants;
using Common.Message.TerminalMessages;

namespace SOLRANEX.DBHelper
{
    public class InventoryTerminalHistoryDBHelper
    {
        /// <summary>
        /// Parameter names shared by both wrappers, and they must match the insert and update
        /// procedures' parameter names.
        /// </summary>
        private static string Id = "@Id", Action = "@Action", ActionDate = "@ActionDate", UserId = "@UserId", Notes = "@Notes",
                            TerminalStatusId = "@TerminalStatusId", InventoryId = "@InventoryId";
        /// <summary>
        /// Get All InventoryTerminal_History entities 
        /// </summary>
        /// <returns> List of InventoryTerminal_History entities </returns>
        public static List<InventoryTerminalHistory> GetAllInventoryTerminal_Histories(int InventoryId)
        {
            var parameters = new DynamicParameters();
            // @Id is sent as null, so @InventoryId is the only filter carrying a value.
            parameters.Add("@Id", null);
            parameters.Add("@InventoryId", InventoryId);
            return DataAccessDapper.SelectList<InventoryTerminalHistory>(true, Procedures.solranex_InventoryTerminal_HistorySelect.ToString(),
                parameters);

        }

        /// <summary>
        /// Every request field is passed unchanged to the search procedure, and a null request
        /// throws NullReferenceException before the call.
        /// </summary>
        public static List<SearchInventoryTerminalHistory> SearchInventoryTerminalHistory
            (SearchInventoryTerminalHistoryReq request)
        {
            var parameters = new DynamicParameters();
            parameters.Add("@DisplayLength", request.DisplayLength);
            parameters.Add("@DisplayStart", request.DisplayStart);
            parameters.Add("@SortCol", request.SortCol);
            parameters.Add("@SortDir", request.SortDir);
            parameters.Add("@InventoryId", request.InventoryId);
            return DataAccessDapper.SelectList<SearchInventoryTerminalHistory>(true, Procedures.solranex_InventoryTerminalHistorySearch.ToString(),
                parameters);

        }

        /// <summary>
        /// Save InventoryTerminal_History entity
        /// </summary>
        /// <param name="entity"> modified InventoryTerminal_History entity, id = -1 for adding </param>
        /// <returns> index of added entity, -1 if nothing saved </returns>
        public static long SaveInventoryTerminal_History(InventoryTerminalHistory entity)
        {
            // Left at -1 for a null entity, which skips the database entirely.
            var lastInsertId = -1L;
            if (entity != null)
            {
                // An Id above zero, say 7, means update, while 0 or -1 means insert. The result is
                // the chosen procedure's scalar through Convert.ToInt64, which gives 0 for a null
                // scalar.
                if (entity.Id > 0)
                {
                    var parameters = WrapeObjectUpdate(entity);
                    lastInsertId = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_InventoryTerminal_HistoryUpdate.ToString(), parameters));
                }
                else
                {
                    var parameters = WrapeObjectInsert(entity);
                    lastInsertId = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_InventoryTerminal_HistoryInsert.ToString(), parameters));
                }
            }

            return lastInsertId;
        }

        /// <summary>
        /// for updating
        /// </summary>
        private static DynamicParameters WrapeObjectUpdate(InventoryTerminalHistory objectModel)
        {
            var parameters = new DynamicParameters();
            parameters.Add(Id, objectModel.Id);
            parameters.Add(Action, objectModel.Action);
            parameters.Add(ActionDate, objectModel.ActionDate);
            parameters.Add(UserId, objectModel.UserId);
            parameters.Add(Notes, objectModel.Notes);
            parameters.Add(TerminalStatusId, objectModel.TerminalStatusId);
            parameters.Add(InventoryId, objectModel.InventoryId);
            return parameters;
        }

        /// <summary>
        /// for inserting
        /// </summary>
        private static DynamicParameters WrapeObjectInsert(InventoryTerminalHistory objectModel)
        {
            // Omits @Id, and the other six values are the same as in the update set.
            var parameters = new DynamicParameters();
            parameters.Add(Action, objectModel.Action);
            parameters.Add(ActionDate, objectModel.ActionDate);
            parameters.Add(UserId, objectModel.UserId);
            parameters.Add(Notes, objectModel.Notes);
            parameters.Add(TerminalStatusId, objectModel.TerminalStatusId);
            parameters.Add(InventoryId, objectModel.InventoryId);
            return parameters;
        }
        /// <summary>
        /// Delete InventoryTerminal_History entity by Id
        /// </summary>
        public static bool DeleteObject(InventoryTerminalHistory entity)
        {
            // Only the Id is sent, so the rest of the entity is ignored, and a null entity throws
            // NullReferenceException here. The bool from ExecuteNoneQuery is returned as-is.
            var parameters = new DynamicParameters();
            parameters.Add("@Id", entity.Id);
            return DataAccessDapper.ExecuteNoneQuery(false, Procedures.solranex_InventoryTerminal_HistoryDelete.ToString(), parameters);
        }
    }
}
