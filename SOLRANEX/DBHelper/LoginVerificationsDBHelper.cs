/*
 * Saves login verification codes and asks the database whether a code matches, through stored
 * procedures called by DataAccessDapper. The check sends the user, the code and a caller-supplied
 * server time to one procedure and returns CheckExists's answer, so that procedure decides what a
 * match means. Saving routes on Id to update or insert, with parameters built by two private
 * wrappers that share the static name fields.
 */
using System;
using Common.DbPropertyLayer;
using Dapper;
using SOLRANEX.Data;
using Common.Constants;

namespace SOLRANEX.DBHelper
{
    public class LoginVerificationsDBHelper
    {
        /// <summary>
        /// These names keep the spelling VerifactionCode, which the save procedures must share.
        /// </summary>
        private static string Id = "@Id", UserId = "@UserId", Message = "@Message", VerifactionCode = "@VerifactionCode", Date = "@Date",
                              Time = "@Time", ExpiryTime = "@ExpiryTime";

        public static bool CheckIfLoginVerfictinCodeExpired(int userId, string code, DateTime serverDateTime)
        {

            var parameters = new DynamicParameters();
            // Names here are literals that differ from the static fields in case and spelling
            // (@userId, @VerificationCode), because they belong to the check procedure.
            parameters.Add("@userId", userId);
            parameters.Add("@VerificationCode", code);
            // The time comes from the caller rather than being read here, so the check uses
            // whatever clock value the caller passed.
            parameters.Add("@ServerDateTime", serverDateTime);
            return DataAccessDapper.CheckExists(true, Procedures.solranex_CheckLoginVerficationCode.ToString(), parameters);
        }

        /// <summary>
        /// Save LoginVerification entity
        /// </summary>
        /// <param name="entity"> modified LoginVerification entity, id = -1 for adding </param>
        /// <returns> index of added entity, -1 if nothing saved </returns>
        public static long SaveLoginVerifications(LoginVerification entity)
        {
            // Returned as -1 when entity is null, without touching the database.
            var lastInsertId = -1L;
            if (entity != null)
            {
                // An Id above zero updates, otherwise the entity is inserted. A null scalar from
                // either procedure becomes 0.
                if (entity.Id > 0)
                {
                    var parameters = WrapeObjectUpdate(entity);
                    lastInsertId = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_LoginVerificationsUpdate.ToString(), parameters));
                }
                else
                {
                    var parameters = WrapeObjectInsert(entity);
                    lastInsertId = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_LoginVerificationsInsert.ToString(), parameters));
                }
            }

            return lastInsertId;
        }

        /// <summary>
        /// for updating
        /// </summary>
        private static DynamicParameters WrapeObjectUpdate(LoginVerification objectModel)
        {
            var parameters = new DynamicParameters();
            parameters.Add(Id, objectModel.Id);
            parameters.Add(UserId, objectModel.UserId);
            parameters.Add(Message, objectModel.Message);
            parameters.Add(VerifactionCode, objectModel.VerifactionCode);
            // Date, Time and ExpiryTime go as three separate parameters, taken unchanged from the
            // entity.
            parameters.Add(Date, objectModel.Date);
            parameters.Add(Time, objectModel.Time);
            parameters.Add(ExpiryTime, objectModel.ExpiryTime);
            return parameters;
        }

        /// <summary>
        /// for inserting
        /// </summary>
        private static DynamicParameters WrapeObjectInsert(LoginVerification objectModel)
        {
            // Same set as the update wrapper without @Id.
            var parameters = new DynamicParameters();
            parameters.Add(UserId, objectModel.UserId);
            parameters.Add(Message, objectModel.Message);
            parameters.Add(VerifactionCode, objectModel.VerifactionCode);
            parameters.Add(Date, objectModel.Date);
            parameters.Add(Time, objectModel.Time);
            parameters.Add(ExpiryTime, objectModel.ExpiryTime);
            return parameters;
        }
    }
}
