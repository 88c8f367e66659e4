/*
 * Reads, saves and searches merchant branch rows through stored procedures called via Dapper. The
 * read methods build their parameters inline with literal names. SaveMerchantBranch chooses update
 * or insert from the entity's Id and builds its parameters through two private wrappers that use
 * the name fields declared below. The literals and the fields name the same procedure parameters,
 * so a rename has to be made in both places.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message.MerchantMessages;
using Dapper;
using SOLRANEX.Data;
using System;
using System.Collections.Generic;

namespace SOLRANEX.DBHelper
{
    public class MerchantBranchDBHelper
    {
        /// <summary>
        /// Parameter names used only by WrapeObjectUpdate and WrapeObjectInsert; each must equal
        /// the stored procedure's parameter name, as Dapper binds by name.
        /// </summary>
        private static string Id = "@Id";
        private static string Code = "@Code";
        private static string Name = "@Name";
        private static string Address = "@Address";
        private static string InsertionDate = "@InsertionDate";
        private static string UpdateDate = "@UpdateDate";
        private static string MerchantRefId = "@MerchantRefId";
        private static string IsDeleted = "@IsDeleted";
        private static string CanRefund = "@CanRefund";
        private static string DeletionDate = "@DeletionDate";
        private static string StateCityId = "@StateCityId";
        /// <summary>
        /// Reads one branch by id as a SearchMerchantBranch. GetAllMerchantBranches calls the same
        /// procedure with a null id and reads MerchantBranch rows instead.
        /// </summary>
        public static SearchMerchantBranch GetMerchantBranch(long id)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("@Id", id);
            return DataAccessDapper.SelectSingleObject<SearchMerchantBranch>(true, Procedures.solranex_MerchantBranchSelect.ToString(), p);
        }

        /// <summary>
        /// code and name default to null and are always sent together with the merchant reference,
        /// as null when omitted.
        /// </summary>
        public static SearchMerchantBranch GetMerchantBranchByCodeOrName(long merchantRefId, string code = null, string name = null)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("@MerchantRefId", merchantRefId);
            p.Add("@Code", code);
            p.Add("@Name", name);
            return DataAccessDapper.SelectSingleObject<SearchMerchantBranch>(true, Procedures.solranex_MerchantBranchSelectByCodeOrName.ToString(), p);
        }

        public static List<MerchantBranch> GetMerchantBranchesByMerchantRefId(long merchantRefId)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("@MerchantRefId", merchantRefId);
            return DataAccessDapper.SelectList<MerchantBranch>(true, Procedures.solranex_MerchantBranchSelectByMerchatRefId.ToString(), p);
        }

        public static List<MerchantBranch> GetAllMerchantBranches()
        {
            long? id = null;
            DynamicParameters p = new DynamicParameters();
            p.Add("@Id", id);
            return DataAccessDapper.SelectList<MerchantBranch>(true, Procedures.solranex_MerchantBranchSelect.ToString(), p);
        }

        /// <summary>
        /// Returns -1 when entity is null; otherwise returns the chosen procedure's scalar
        /// converted to long. Example: an entity with Id 0 takes the insert path, and one with Id
        /// 15 takes the update path. A null scalar converts to 0, while a DBNull scalar makes
        /// Convert.ToInt64 throw.
        /// </summary>
        public static long SaveMerchantBranch(MerchantBranch entity)
        {
            long result = -1;
            if (entity != null)
            {
                if (entity.Id > 0)
                {
                    DynamicParameters p = WrapeObjectUpdate(entity);
                    result = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_MerchantBranchUpdate.ToString(), p));
                }
                else
                {
                    DynamicParameters p = WrapeObjectInsert(entity);
                    result = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_MerchantBranchInsert.ToString(), p));
                }
            }
            return result;
        }

        /// <summary>
        /// The update set carries Id and DeletionDate but not MerchantRefId, so a changed
        /// MerchantRefId on the entity is not part of this call's parameters.
        /// </summary>
        private static DynamicParameters WrapeObjectUpdate(MerchantBranch objectModel)
        {
            DynamicParameters q = new DynamicParameters();
            q.Add(Id, objectModel.Id);
            q.Add(Code, objectModel.Code);
            q.Add(Name, objectModel.Name);
            q.Add(IsDeleted, objectModel.IsDeleted);
            q.Add(Address, objectModel.Address);
            q.Add(InsertionDate, objectModel.InsertionDate);
            q.Add(UpdateDate, objectModel.UpdateDate);
            q.Add(CanRefund, objectModel.CanRefund);
            q.Add(DeletionDate, objectModel.DeletionDate);
            q.Add(StateCityId, objectModel.StateCityId);
            return q;
        }

        /// <summary>
        /// The insert set carries MerchantRefId but not Id or DeletionDate; the procedure's scalar
        /// result is what SaveMerchantBranch returns.
        /// </summary>
        private static DynamicParameters WrapeObjectInsert(MerchantBranch objectModel)
        {
            DynamicParameters q = new DynamicParameters();
            q.Add(MerchantRefId, objectModel.MerchantRefId);
            q.Add(Code, objectModel.Code);
            q.Add(Name, objectModel.Name);
            q.Add(IsDeleted, objectModel.IsDeleted);
            q.Add(Address, objectModel.Address);
            q.Add(InsertionDate, objectModel.InsertionDate);
            q.Add(UpdateDate, objectModel.UpdateDate);
            q.Add(CanRefund, objectModel.CanRefund);
            q.Add(StateCityId, objectModel.StateCityId);
            return q;
        }
        /// <summary>
        /// Copies ten fields of request into procedure parameters. request must not be null, or
        /// reading request.DisplayLength throws a NullReferenceException.
        /// </summary>
        public static List<DoSearchMerchantBranch> SearchMerchantBranches(SearchMerchantBranchReq request)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("@DisplayLength", request.DisplayLength);
            p.Add("@DisplayStart", request.DisplayStart);
            p.Add("@SortCol", request.SortCol);
            p.Add("@SortDir", request.SortDir);
            p.Add("@MerchantRefId", request.MerchantRefId);
            p.Add("@BankId", request.BankId);
            p.Add("@Name", request.Name);
            p.Add("@Code", request.Code);
            p.Add("@AggregatorId", request.AggregatorId);
            p.Add("@IsDeleted", request.IsDeleted);
            return DataAccessDapper.SelectList<DoSearchMerchantBranch>(true, Procedures.solranex_MerchantBranchSearch.ToString(), p);
        }

    }
}
