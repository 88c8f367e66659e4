/*
 * Reads and writes records of forgot-password attempts through stored procedures called via
 * DataAccessDapper. Each lookup builds a Dapper DynamicParameters set and returns one record or a
 * list: by id, all records, by user name, or by user name plus OTP code. The save path checks Id
 * to choose between the update and insert procedures, and both send the same parameter set. The
 * static name fields double as the parameter names that bind the entity's values.
 */
using Common.DbPropertyLayer;
using Dapper;
using SOLRANEX.Data;
using System;
using System.Collections.Generic;

namespace SOLRANEX.DBHelper
{
    public class ForgetPasswordTrialsDBHelper
    {

        /// <summary>
        /// Each holds its own name through nameof and is used as a parameter name in
        /// WrapeObjectInsert. These fields are not readonly, so assigning one changes the bound
        /// name on every later call.
        /// </summary>
        public static string Id = nameof(Id);
        public static string UserName = nameof(UserName);
        public static string DateTimeCreated = nameof(DateTimeCreated);
        public static string UserMobileNumber = nameof(UserMobileNumber);
        public static string OtpCode = nameof(OtpCode);

        /// <summary>
        /// Binds all five fields, Id included, so SaveForgetPasswordTrialsAccount can send this one
        /// set to both the update and the insert procedure.
        /// </summary>
        private static DynamicParameters WrapeObjectInsert(ForgetPasswordTrialsAccounts objectModel)
        {
            DynamicParameters _params = new DynamicParameters();
            _params.Add(Id, objectModel.Id);
            _params.Add(UserName, objectModel.UserName);
            _params.Add(DateTimeCreated, objectModel.DateTimeCreated);
            _params.Add(UserMobileNumber, objectModel.UserMobileNumber);
            _params.Add(OtpCode, objectModel.OtpCode);
            return _params;
        }

        public static ForgetPasswordTrialsAccounts GetForgetPasswordTrialsAccountById(long Id)
        {
            DynamicParameters _params = new DynamicParameters();
            _params.Add("@Id", Id);
            return DataAccessDapper.SelectSingleObject<ForgetPasswordTrialsAccounts>(
                true,
                 Common.Constants.Procedures.solranex_ForgetPasswordTrialsSelect.ToString(),
                 _params);
        }

        public static List<ForgetPasswordTrialsAccounts> GetAllForgetPasswordTrialsAccounts()
        {
            DynamicParameters _params = new DynamicParameters();
            // Uses the same select procedure as the by-id lookup, but with a null Id, and reads
            // the result as a list.
            _params.Add("@Id", null);
            return DataAccessDapper.SelectList<ForgetPasswordTrialsAccounts>(
            true,
            Common.Constants.Procedures.solranex_ForgetPasswordTrialsSelect.ToString(),
                 _params);
        }

        /// <summary>
        /// Central function for insert & update
        /// </summary>
        public static long SaveForgetPasswordTrialsAccount(ForgetPasswordTrialsAccounts entity)
        {

            // Stays -1 when entity is null, because no procedure runs in that case.
            long Result = -1;
            if (entity != null)
            {
                // An Id above zero takes the update branch, while 0 or a negative Id takes the
                // insert branch. For example, Id 7 updates and Id 0 inserts.
                if (entity.Id > 0)
                {
                    DynamicParameters _params = WrapeObjectInsert(entity);

                    // The scalar from the procedure becomes the return value. A null scalar
                    // converts to 0, which differs from the -1 returned for a null entity.
                    Result = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Common.Constants.Procedures.solranex_ForgetPasswordTrialsUpdate.ToString(), _params));
                }
                else
                {
                    DynamicParameters _params = WrapeObjectInsert(entity);

                    Result = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Common.Constants.Procedures.solranex_ForgetPasswordTrialsInsert.ToString(), _params));
                }
            }
            return Result;
        }


        public static ForgetPasswordTrialsAccounts GetForgetPasswordTrialsAccountByUserName(string UserName)
        {
            DynamicParameters _params = new DynamicParameters();
            _params.Add("@UserName", UserName);
            return DataAccessDapper.SelectSingleObject<ForgetPasswordTrialsAccounts>(
                true,

                Common.Constants.Procedures.solranex_CheckForgetPasswordOtpDateCreatedByUserName.ToString() , _params);
        }

        public static ForgetPasswordTrialsAccounts CheckForgetPasswordOtp(string UserName , long code)
        {
            DynamicParameters _params = new DynamicParameters();
            _params.Add("@UserName", UserName);
            // The code is bound as a long, so a typed code such as 0123 arrives as 123.
            _params.Add("@OtpCode", code);
            return DataAccessDapper.SelectSingleObject<ForgetPasswordTrialsAccounts>(
                true,
                Common.Constants.Procedures.solranex_CheckForgetPasswordOtp.ToString(), _params);
        }
    }
}
