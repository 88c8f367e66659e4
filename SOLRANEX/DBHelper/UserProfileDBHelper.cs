/*
 * Reads and saves user profiles through stored procedures. Each method builds a Dapper
 * DynamicParameters set and hands it, with a procedure name, to DataAccessDapper. The public
 * static names below supply the placeholders that several methods share. The single-row reads
 * return one profile as SelectSingleObject yields it, and the merchant and search reads return
 * lists. SaveUserProfile chooses insert or update from UserId and writes a new id back into the
 * object it is passed.
 */
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message.UserMessages;
using Dapper;
using SOLRANEX.Data;
using System;
using System.Collections.Generic;

namespace SOLRANEX.DBHelper
{
    public class UserProfileDBHelper
    {
        /// <summary>
        /// These placeholder names are reused by the reads and by SearchUsers, so each must match
        /// the parameter name the procedures expect.
        /// </summary>
        public static string UserId = "@UserId";
        public static string UserName = "@UserName";
        public static string WithDeleted = "@WithDeleted";
        public static string MerchantRefId = "@MerchantRefId";
        public static string TerminalNodeId = "@TerminalNodeId";

        public static UserProfile GetUserProfile(int userId, bool withDeleted)
        {
            var parameters = new DynamicParameters();
            parameters.Add(UserId, userId);
            parameters.Add(WithDeleted, withDeleted);
            return DataAccessDapper.SelectSingleObject<UserProfile>(false, Procedures.solranex_UserProfileSelect.ToString(), parameters);
        }

        /// <summary>
        /// The profile is looked up by user name alone; how names are matched is up to the
        /// procedure.
        /// </summary>
        public static UserProfile GetUserProfileByUserName(string userName)
        {
            var parameters = new DynamicParameters();
            parameters.Add(UserName, userName);
            return DataAccessDapper.SelectSingleObject<UserProfile>(false, Procedures.solranex_UserProfileSelectByUserName.ToString(), parameters);
        }

        /// <summary>The users of a merchant (to push it notifications).</summary>
        public static List<UserProfile> GetMerchantUserProfiles(int merchantRefId)
        {
            var parameters = new DynamicParameters();
            parameters.Add(MerchantRefId, merchantRefId);
            return DataAccessDapper.SelectList<UserProfile>(false, Procedures.solranex_UserProfileSelectByMerchantRefId.ToString(), parameters);
        }

        /// <summary>The user signed in on a terminal.</summary>
        public static UserProfile GetUserProfileByTerminalNodeId(int terminalNodeId)
        {
            var parameters = new DynamicParameters();
            parameters.Add(TerminalNodeId, terminalNodeId);
            return DataAccessDapper.SelectSingleObject<UserProfile>(false, Procedures.solranex_UserProfileSelectByTerminalNodeId.ToString(), parameters);
        }

        /// <summary>The portal's user search; the request's IsDeleted keeps the deleted users in the result.</summary>
        public static List<SearchUser> SearchUsers(SearchUserReq request)
        {
            // Paging, sorting and every filter are passed through unchanged, and null filters are
            // sent as nulls for the procedure to interpret.
            var parameters = new DynamicParameters();
            parameters.Add("@DisplayLength", request.DisplayLength);
            parameters.Add("@DisplayStart", request.DisplayStart);
            parameters.Add("@SortCol", request.SortCol);
            parameters.Add("@SortDir", request.SortDir);
            parameters.Add("@BankId", request.BankId);
            parameters.Add(UserName, request.UserName);
            parameters.Add("@FullName", request.FullName);
            parameters.Add("@Email", request.Email);
            parameters.Add("@Phone", request.Phone);
            parameters.Add("@IsOnline", request.IsOnline);
            parameters.Add(TerminalNodeId, request.TerminalNodeId);
            parameters.Add("@UserType", request.UserType);
            parameters.Add(MerchantRefId, request.MerchantRefId);
            parameters.Add("@MerchantRefIdToGetTerminals", request.MerchantRefIdToGetTerminals);
            // The request's IsDeleted property goes out under a different name, @IncludeDeleted.
            parameters.Add("@IncludeDeleted", request.IsDeleted);
            parameters.Add("@Status", request.Status);
            parameters.Add("@AggregatorId", request.AggregatorId);
            // Unlike the other reads in this class, this call passes true as DataAccessDapper's
            // first argument.
            return DataAccessDapper.SelectList<SearchUser>(true, Procedures.solranex_UserProfileSearch.ToString(), parameters);
        }

        /// <summary>Inserts a user profile (UserId 0) or updates it; returns its user id.</summary>
        public static int SaveUserProfile(UserProfile userProfile)
        {
            // Any positive UserId counts as an existing row and is updated, while 0 or a negative
            // id is inserted. For example, UserId 42 runs the update and returns 42, and UserId 0
            // runs the insert.
            if (userProfile.UserId > 0)
            {
                DataAccessDapper.ExecuteNoneQuery(false, Procedures.solranex_UserProfileUpdate.ToString(), new DynamicParameters(userProfile));
                // The update's own result is ignored, and the id returned is the one the caller
                // passed in.
                return userProfile.UserId;
            }

            // The scalar returned by the insert procedure becomes the new id and is also written
            // into the caller's object, so after the call the caller holds the stored id.
            userProfile.UserId = Convert.ToInt32(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_UserProfileInsert.ToString(), new DynamicParameters(userProfile)));
            return userProfile.UserId;
        }
    }
}
