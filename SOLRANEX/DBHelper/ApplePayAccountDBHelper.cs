/*
 * Reads and saves Apple Pay account rows through stored procedures via DataAccessDapper.
 * GetApplePayAccount looks up one row by id. SaveApplePayAccount picks the update or insert
 * procedure by whether the entity's Id is positive, and builds its parameters with the matching
 * private wrapper; both wrappers share the name fields below.
 */
using Common.Constants;
using SOLRANEX.Data;
using System;
using Dapper;
using System.Data.SqlClient;
using Common.DbPropertyLayer;

namespace SOLRANEX.DBHelper
{
    public class ApplePayAccountDBHelper
    {
        private static string Id = "@Id";
        private static string InternalMerchantIdentifier = "@InternalMerchantIdentifier";

        public static ApplePayAccount GetApplePayAccount(Int64 id)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("@Id", id);
            return DataAccessDapper.SelectSingleObject<ApplePayAccount>(true, Procedures.solranex_ApplePayAccountSelect.ToString(), param);
        }

        /// <summary>
        /// Returns the procedure's scalar as Int64, or -1 when entity is null. An Id of 0 or below
        /// means a new row, so Id 0 inserts and Id 7 updates row 7; a null scalar converts to 0,
        /// not -1.
        /// </summary>
        public static Int64 SaveApplePayAccount(ApplePayAccount entity)
        {
            Int64 returnId = -1;

            if (entity != null)
            {
                if (entity.Id > 0)
                {
                    DynamicParameters wrapper = WrapeObjectUpdate(entity);
                    returnId = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_ApplePayAccountUpdate.ToString(), wrapper));
                }
                else
                {
                    DynamicParameters wrapper = WrapeObjectInsert(entity);
                    returnId = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_ApplePayAccountInsert.ToString(), wrapper));
                }
            }

            return returnId;
        }

        private static DynamicParameters WrapeObjectUpdate(ApplePayAccount objectModel)
        {
            var wrapper = new DynamicParameters();
            wrapper.Add(Id, objectModel.Id);
            wrapper.Add(InternalMerchantIdentifier, objectModel.InternalMerchantIdentifier);
            return wrapper;
        }

        private static DynamicParameters WrapeObjectInsert(ApplePayAccount objectModel)
        {
            var wrapper = new DynamicParameters();
            wrapper.Add(InternalMerchantIdentifier, objectModel.InternalMerchantIdentifier);
            return wrapper;
        }
    }
}
