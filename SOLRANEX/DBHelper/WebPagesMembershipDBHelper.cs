/*
 * Reads and writes membership rows through stored procedures, passing the Procedures member itself
 * rather than its ToString. Insert and update both start from WrapeObject, which copies the ten
 * membership fields into DynamicParameters. Each then adds its own key: the user name for insert
 * and UserId for update.
 */
using System;
using Common.Constants;
using Common.DbPropertyLayer;
using Dapper;
using SOLRANEX.Data;

namespace SOLRANEX.DBHelper
{
    /// <summary>The membership accounts (webpages_Membership) of the users: their hashed passwords and failure counts.</summary>
    public class WebPagesMembershipDBHelper
    {
        public static WebPagesMembership GetMembershipByUserName(string userName)
        {
            var parameters = new DynamicParameters();
            parameters.Add("@UserName", userName);
            return DataAccessDapper.SelectSingleObject<WebPagesMembership>(false, Procedures.solranex_WebPagesMembershipSelectByUserName, parameters);
        }

        /// <summary>Creates the account of a user name (and its bare user profile when it has none yet); returns the user id.</summary>
        public static int InsertMembership(string userName, WebPagesMembership membership)
        {
            // UserId is not among the wrapped fields, so insert identifies the account by user
            // name, and the id comes back as the scalar.
            var parameters = WrapeObject(membership);
            parameters.Add("@UserName", userName);
            return Convert.ToInt32(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_WebPagesMembershipInsert, parameters));
        }

        public static bool UpdateMembership(WebPagesMembership membership)
        {
            var parameters = WrapeObject(membership);
            parameters.Add("@UserId", membership.UserId);
            // The caller gets back exactly what ExecuteNoneQuery reports.
            return DataAccessDapper.ExecuteNoneQuery(false, Procedures.solranex_WebPagesMembershipUpdate, parameters);
        }

        /// <summary>
        /// Fields are added by name one at a time, so a field added to WebPagesMembership is not
        /// sent until it is also added here.
        /// </summary>
        private static DynamicParameters WrapeObject(WebPagesMembership membership)
        {
            var parameters = new DynamicParameters();
            parameters.Add("@CreateDate", membership.CreateDate);
            parameters.Add("@ConfirmationToken", membership.ConfirmationToken);
            parameters.Add("@IsConfirmed", membership.IsConfirmed);
            parameters.Add("@LastPasswordFailureDate", membership.LastPasswordFailureDate);
            parameters.Add("@PasswordFailuresSinceLastSuccess", membership.PasswordFailuresSinceLastSuccess);
            parameters.Add("@Password", membership.Password);
            parameters.Add("@PasswordChangedDate", membership.PasswordChangedDate);
            parameters.Add("@PasswordSalt", membership.PasswordSalt);
            parameters.Add("@PasswordVerificationToken", membership.PasswordVerificationToken);
            parameters.Add("@PasswordVerificationTokenExpirationDate", membership.PasswordVerificationTokenExpirationDate);
            return parameters;
        }
    }
}
