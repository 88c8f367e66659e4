/*
 * Reads and writes rows linking a group, a bank and a category code by calling named stored
 * procedures through DataAccessDapper. Each method builds a Dapper DynamicParameters bag keyed by
 * the string constants below. SaveGroupCategoryCode picks update or insert from the entity's Id
 * and fills parameters through the two private wrap helpers. The lookup and delete methods bind
 * bank, group and category-code filters directly.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Dapper;
using SOLRANEX.Data;
using System.Collections.Generic;

namespace SOLRANEX.DBHelper
{
    public class GroupCategoryCodeRelationDbHelper
    {
        #region Attr Names

        /// <summary>
        /// These strings are the parameter names sent to the stored procedures, so each must match
        /// the name the procedure declares. They are public and shared by every method here.
        /// </summary>
        public static string Id = "Id";
        public static string GroupId = "GroupId";
        public static string BankId = "BankId";
        public static string CategoryCodeId = "CategoryCodeId";

        #endregion

        #region No Tran

        public static long SaveGroupCategoryCode(GroupCategoryCodeRelation entity)
        {
            // Stays -1 when entity is null, so callers can tell that nothing was sent to the
            // database.
            long returnValue = -1;
            if (entity != null)
            {
                // A positive Id means an existing row and goes to update, while 0 or a negative Id
                // goes to insert: Id 7 updates row 7, and Id 0 inserts. In both cases the scalar
                // the procedure returns is converted to long and becomes the result.
                if (entity.Id > 0)
                {
                    var objectParameters = WrapeObjectUpdate(entity);
                    returnValue = System.Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_GroupCategoryCodeRelationUpdate.ToString(), objectParameters));
                }
                else
                {
                    var objectParameters = WrapeObjectInsert(entity);
                    returnValue = System.Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_GroupCategoryCodeRelationInsert.ToString(), objectParameters));
                }
            }
            return returnValue;
        }

        public static List<GroupCategoryCodeRelation> GetAllCategoryCodesRelationByBankId(long bankId)
        {
            // Wrape ceriteria
            DynamicParameters p = new DynamicParameters();
            p.Add(BankId, bankId);

            return DataAccessDapper.SelectList<GroupCategoryCodeRelation>(true, Procedures.solranex_getAllCategoryCodesRelationByBankId, p);
        }

        public static long DeleteGroupCode(long bankId, int categoryCodeId, long groupId)
        {
            // Wrape ceriteria
            DynamicParameters p = new DynamicParameters();
            p.Add(BankId, bankId);
            p.Add(GroupId, groupId);
            p.Add(CategoryCodeId, categoryCodeId);

            // Runs the delete procedure as a query and returns the single long value it selects as
            // the result.
            return DataAccessDapper.SelectSingleObject<long>(true, Procedures.solranex_GroupCategoryCodeRelationDelete, p);
        }

        public static GroupCategoryCodeRelation GetGroupCategoryCodeByCategoryId(long bankId, long categoryCode)
        {
            // Wrape ceriteria
            DynamicParameters p = new DynamicParameters();
            p.Add(BankId, bankId);
            p.Add(CategoryCodeId, categoryCode);

            return DataAccessDapper.SelectSingleObject<GroupCategoryCodeRelation>(true, Procedures.solranex_GetGroupCategoryCodeByCategoryId, p);
        }

        public static List<GroupsWithCategoryCodes> GetBankGroupsWithCategoryCodes(long bankId)
        {
            // Wrape ceriteria
            DynamicParameters p = new DynamicParameters();
            p.Add(BankId, bankId);

            return DataAccessDapper.SelectList<GroupsWithCategoryCodes>(true, Procedures.solranex_GetAllGroupCategoryRelationByBankId, p);
        }

        // generic method to wrape object params for dapper
        private static DynamicParameters WrapeObjectUpdate(GroupCategoryCodeRelation objectModel)
        {
            DynamicParameters objectParameters = new DynamicParameters();
            objectParameters.Add(Id, objectModel.Id);
            objectParameters.Add(GroupId, objectModel.GroupId);
            objectParameters.Add(CategoryCodeId, objectModel.CategoryCodeId);
            objectParameters.Add(BankId, objectModel.BankId);
            return objectParameters;
        }

        // generic method to wrape object params for dapper
        private static DynamicParameters WrapeObjectInsert(GroupCategoryCodeRelation objectModel)
        {
            // Same as the update wrapper but without Id, so the insert procedure receives only the
            // group, category code and bank.
            DynamicParameters objectParameters = new DynamicParameters();
            objectParameters.Add(GroupId, objectModel.GroupId);
            objectParameters.Add(CategoryCodeId, objectModel.CategoryCodeId);
            objectParameters.Add(BankId, objectModel.BankId);
            return objectParameters;
        }

        #endregion
    }
}
