/*
 * Saves, deletes and searches history entries tied to a paper-roll inventory row, each carrying an
 * action date, user, quantity, transaction type and reason. Every method builds Dapper
 * DynamicParameters and passes them, with a Procedures enum name, to DataAccessDapper. Saving
 * picks update or insert from the entity's Id and builds its parameters through the private
 * wrappers and the static name fields. Deletion and search write their parameter names as
 * literals.
 */
using System;
using System.Collections.Generic;
using SOLRANEX.Data;
using Common.Constants;
using Common.DbPropertyLayer;
using Dapper;
using Common.Message.TerminalMessages;

namespace SOLRANEX.DBHelper
{
    public class InventoryItems_PaperRollHistoryDBHelper
    {

        #region Static property

        /// <summary>
        /// Parameter names used only by the two wrapper methods; Inventory_PaperRoll_Id links each
        /// history entry to its paper-roll row.
        /// </summary>
        private static string Id = "@Id";
        private static string ActionDate = "@ActionDate";
        private static string UserId = "@UserId";
        private static string Qty = "@Qty";
        private static string TrxType = "@TrxType";
        private static string Reason = "@Reason";
        private static string Inventory_PaperRoll_Id = "@Inventory_PaperRoll_Id";
        #endregion

        /// <summary>
        /// Both arguments default to 0, so a call that passes only one of them sends 0 for the
        /// other. The bool comes straight from ExecuteNoneQuery.
        /// </summary>
        public static bool DeleteByInventoryPaperRollId(long id = 0, long inventory_PaperRollId = 0)
        {
            var param = new DynamicParameters();
            param.Add("@Id", id);
            param.Add("@inventory_PaperRollId", inventory_PaperRollId);
            var result = DataAccessDapper.ExecuteNoneQuery(Constants.isNotStoreProcedure, Procedures.solranex_InventoryItems_PaperRollHistoryDelete.ToString(), param);
            return result;
        }

        public static Int64 SaveInventoryItems_PaperRollHistory(InventoryItemsPaperRollHistory entity)
        {
            // Stays -1 only when entity is null; otherwise it holds the chosen procedure's scalar
            // converted to Int64, with a null scalar becoming 0.
            Int64 result = -1;
            if (entity != null)
            {
                // An Id above zero selects update, e.g. Id 7 is sent as @Id = 7 along with every
                // other field; 0 or less selects insert, which omits @Id.
                if (entity.Id > 0)
                {
                    var param = WrapeObjectUpdate(entity);

                    result = Convert.ToInt64(DataAccessDapper.ExecuteScalar(Constants.isNotStoreProcedure, Procedures.solranex_InventoryItems_PaperRollHistoryUpdate.ToString(), param));
                }
                else
                {
                    var param = WrapeObjectInsert(entity);

                    result = Convert.ToInt64(DataAccessDapper.ExecuteScalar(Constants.isNotStoreProcedure, Procedures.solranex_InventoryItems_PaperRollHistoryInsert.ToString(), param));
                }
            }

            return result;
        }

        public static List<SearchInventoryPaperRollHistory> SearchInventoryPaperRollHistory(SearchInventoryPaperRollHistoryReq request)
        {
            // request must not be null; paging and sort values pass through unchanged, and
            // @InventoryPaperRollId is added as the only filter.
            var param = new DynamicParameters();
            param.Add("@DisplayLength", request.DisplayLength);
            param.Add("@DisplayStart", request.DisplayStart);
            param.Add("@SortCol", request.SortCol);
            param.Add("@SortDir", request.SortDir);
            param.Add("@InventoryPaperRollId", request.InventoryPaperRollId);
            var result = DataAccessDapper.SelectList<SearchInventoryPaperRollHistory>(Constants.isStoreProcedure, Procedures.solranex_InventoryPaperRollHistorySearch.ToString(), param);
            return result;
        }

        private static DynamicParameters WrapeObjectUpdate(InventoryItemsPaperRollHistory objectModel)
        {
            var objectToReturn = new DynamicParameters();

            objectToReturn.Add(Id, objectModel.Id);
            objectToReturn.Add(ActionDate, objectModel.ActionDate);
            objectToReturn.Add(UserId, objectModel.UserId);
            objectToReturn.Add(Qty, objectModel.Qty);
            objectToReturn.Add(TrxType, objectModel.TrxType);
            objectToReturn.Add(Reason, objectModel.Reason);
            objectToReturn.Add(Inventory_PaperRoll_Id, objectModel.Inventory_PaperRoll_Id);
            return objectToReturn;
        }

        private static DynamicParameters WrapeObjectInsert(InventoryItemsPaperRollHistory objectModel)
        {
            var objectToReturn = new DynamicParameters();
            objectToReturn.Add(ActionDate, objectModel.ActionDate);
            objectToReturn.Add(UserId, objectModel.UserId);
            objectToReturn.Add(Qty, objectModel.Qty);
            objectToReturn.Add(TrxType, objectModel.TrxType);
            objectToReturn.Add(Reason, objectModel.Reason);
            objectToReturn.Add(Inventory_PaperRoll_Id, objectModel.Inventory_PaperRoll_Id);
            return objectToReturn;
        }
    }
}
