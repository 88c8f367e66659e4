/*
 * Reads, saves and searches paper-roll inventory rows by packing arguments into Dapper
 * DynamicParameters and passing them, with a procedure name from the Procedures enum, to
 * DataAccessDapper. The two read methods share one select procedure. They differ only in whether
 * @Id carries a value and whether a single object or a list is read back. Saving chooses the
 * update or insert procedure from the entity's Id and builds its parameters through the private
 * wrappers and the static name fields.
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
    public class InventoryItems_PaperRollDBHelper
    {

        #region Static property

        /// <summary>
        /// Parameter names shared by both wrapper methods, so the insert and update sets use the
        /// same keys; the read and search methods write their names as literals instead.
        /// </summary>
        private static string Id = "@Id";
        private static string Location = "@Location";
        private static string Qty = "@Qty";
        private static string BankId = "@BankId";
        private static string IsDeleted = "@IsDeleted";
        #endregion

        public static FetchInventoryPaperRollItem GetInventoryItems_PaperRoll(Int64 id)
        {
            var param = new DynamicParameters();
            param.Add("@Id", id);

            var result = DataAccessDapper.SelectSingleObject<FetchInventoryPaperRollItem>(Constants.isStoreProcedure, Procedures.solranex_InventoryItems_PaperRollSelect.ToString(), param);

            return result;
        }

        public static List<InventoryItemsPaperRoll> GetAllInventoryItems_PaperRolls()
        {
            // This local hides the static Id field, and it is sent as a null @Id to the same
            // select procedure the single-row read uses.
            int? Id = null;
            var param = new DynamicParameters();
            param.Add("@Id", Id);

            var result = DataAccessDapper.SelectList<InventoryItemsPaperRoll>(Constants.isStoreProcedure, Procedures.solranex_InventoryItems_PaperRollSelect.ToString(), param);

            return result;
        }

        public static Int64 SaveInventoryItems_PaperRoll(InventoryItemsPaperRoll entity)
        {
            // Stays -1 only when entity is null; a null scalar from the database would convert to
            // 0 instead.
            Int64 result = -1;
            if (entity != null)
            {
                // Any Id above zero is treated as an existing row, e.g. Id 15 goes to the update
                // procedure with @Id = 15, while 0 or a negative Id goes to insert, which sends no
                // @Id.
                if (entity.Id > 0)
                {
                    var param = WrapeObjectUpdate(entity);

                    result = Convert.ToInt64(DataAccessDapper.ExecuteScalar(Constants.isNotStoreProcedure, Procedures.solranex_InventoryItems_PaperRollUpdate.ToString(), param));
                }
                else
                {
                    var param = WrapeObjectInsert(entity);

                    result = Convert.ToInt64(DataAccessDapper.ExecuteScalar(Constants.isNotStoreProcedure, Procedures.solranex_InventoryItems_PaperRollInsert.ToString(), param));
                }
            }

            return result;
        }

        public static List<SearchInventoryPaperRoll> SearchInventoryPaperRoll(SearchInventoryPaperRollReq request)
        {
            // request must not be null; its paging and sorting values are forwarded unchanged
            // together with the bank and location filters.
            var param = new DynamicParameters();
            param.Add("@DisplayLength", request.DisplayLength);
            param.Add("@DisplayStart", request.DisplayStart);
            param.Add("@SortCol", request.SortCol);
            param.Add("@SortDir", request.SortDir);
            param.Add("@BankId", request.BankId);
            param.Add("@Location", request.Location);
            var result = DataAccessDapper.SelectList<SearchInventoryPaperRoll>(Constants.isStoreProcedure, Procedures.solranex_InventoryPaperRollSearch.ToString(), param);
            return result;
        }

        private static DynamicParameters WrapeObjectUpdate(InventoryItemsPaperRoll objectModel)
        {
            var objectToReturn = new DynamicParameters();

            objectToReturn.Add(Id, objectModel.Id);
            objectToReturn.Add(Location, objectModel.Location);
            objectToReturn.Add(Qty, objectModel.Qty);
            objectToReturn.Add(BankId, objectModel.BankId);
            objectToReturn.Add(IsDeleted, objectModel.IsDeleted);
            return objectToReturn;
        }

        private static DynamicParameters WrapeObjectInsert(InventoryItemsPaperRoll objectModel)
        {
            var objectToReturn = new DynamicParameters();
            objectToReturn.Add(Location, objectModel.Location);
            objectToReturn.Add(Qty, objectModel.Qty);
            objectToReturn.Add(BankId, objectModel.BankId);
            objectToReturn.Add(IsDeleted, objectModel.IsDeleted);
            return objectToReturn;
        }
    }
}
