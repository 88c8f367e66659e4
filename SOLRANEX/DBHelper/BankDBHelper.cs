/*
 * Reads banks (all, by id, by code, by name, or a sorted page of a search) and saves one through
 * an insert or an update procedure. The parameters come from WrapeObjectInsert, and the update
 * path reuses that set and appends the Id, so both procedures receive the same named fields.
 */
using Dapper;
using SOLRANEX.Data;
using System;
using System.Collections.Generic;
using Common.DbPropertyLayer;
using Common.Constants;
using Common.Message.BankMessages;

namespace SOLRANEX.DBHelper
{
    public class BankDBHelper
    {
        #region Parameter Constants
        static string Id = "@Id";
        static string Code = "@Code";
        static string Name = "@Name";
        static string Logo = "@Logo";
        static string MonoLogo = "@MonoLogo";
        static string IsActive = "@IsActive";
        static string InsertionDate = "@InsertionDate";
        static string UpdateDate = "@UpdateDate";
        #endregion

        public static List<Bank> GetAllBanks()
        {
            // Takes no filter parameters, and the procedure's whole result is mapped to Bank.
            return DataAccessDapper.SelectList<Bank>(true, Procedures.solranex_BankSelectAll.ToString());
        }

        public static Bank GetBank(long id)
        {
            var parameters = new DynamicParameters();
            parameters.Add(Id, id);
            return DataAccessDapper.SelectSingleObject<Bank>(true, Procedures.solranex_BankSelect.ToString(), parameters);
        }

        public static Bank GetBankByCode(string code)
        {
            var parameters = new DynamicParameters();
            parameters.Add(Code, code);
            return DataAccessDapper.SelectSingleObject<Bank>(true, Procedures.solranex_BankSelectByCode.ToString(), parameters);
        }

        public static Bank GetBankByName(string name)
        {
            var parameters = new DynamicParameters();
            parameters.Add(Name, name);
            return DataAccessDapper.SelectSingleObject<Bank>(true, Procedures.solranex_BankSelectByName.ToString(), parameters);
        }

        public static List<SearchBank> SearchBanks(SearchBankReq request)
        {
            var parameters = new DynamicParameters();
            // DisplayStart and DisplayLength pick the page and SortCol and SortDir set its order.
            // Code and Name go in as filters, nulls included.
            parameters.Add("@DisplayLength", request.DisplayLength);
            parameters.Add("@DisplayStart", request.DisplayStart);
            parameters.Add("@SortCol", request.SortCol);
            parameters.Add("@SortDir", request.SortDir);
            parameters.Add(Code, request.Code);
            parameters.Add(Name, request.Name);
            return DataAccessDapper.SelectList<SearchBank>(true, Procedures.solranex_BankSearch.ToString(), parameters);
        }

        public static long SaveBank(Bank entity)
        {
            // Stays -1 for a null entity, and nothing is written.
            long result = -1;
            if (entity != null)
            {
                // Id > 0 means an existing bank and takes the update; otherwise the bank is
                // inserted, as with Id 0 on a new object.
                if (entity.Id > 0)
                {
                    DynamicParameters objParam = WrapeObjectUpdate(entity);
                    // Returns the update procedure's scalar rather than entity.Id, so the
                    // procedure decides what the caller gets back.
                    result = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_BankUpdate.ToString(), objParam));
                }
                else
                {
                    DynamicParameters objParam = WrapeObjectInsert(entity);
                    // The insert's scalar is returned, and entity.Id is left as it was.
                    result = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_BankInsert.ToString(), objParam));
                }
            }
            return result;
        }

        /// <summary>
        /// Builds on WrapeObjectInsert so insert and update stay in step. A new Bank column only
        /// needs adding there, with Id appended here for the update.
        /// </summary>
        private static DynamicParameters WrapeObjectUpdate(Bank objectModel)
        {
            DynamicParameters objParam = WrapeObjectInsert(objectModel);
            objParam.Add(Id, objectModel.Id);
            return objParam;
        }

        private static DynamicParameters WrapeObjectInsert(Bank objectModel)
        {
            DynamicParameters objParam = new DynamicParameters();
            objParam.Add(Code, objectModel.Code);
            objParam.Add(Name, objectModel.Name);
            objParam.Add(Logo, objectModel.Logo);
            objParam.Add(MonoLogo, objectModel.MonoLogo);
            objParam.Add(IsActive, objectModel.IsActive);
            // Both dates are sent on insert and update alike, so the caller sets them; this helper
            // stamps neither.
            objParam.Add(InsertionDate, objectModel.InsertionDate);
            objParam.Add(UpdateDate, objectModel.UpdateDate);
            return objParam;
        }
    }
}
