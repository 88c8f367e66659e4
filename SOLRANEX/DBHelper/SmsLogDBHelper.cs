/*
 * Reads, saves and searches SMS log records through stored procedures, building Dapper
 * DynamicParameters and handing them to DataAccessDapper. SaveSMSLog chooses between the update
 * and insert procedures by the entity's Id. It uses the matching WrapeObject method to map the
 * entity's properties onto the parameter names held in the static fields. SearchSmsLogs passes
 * paging, sorting and filter values from a request message straight through to the search
 * procedure and returns the rows as SearchSmsLog items.
 */
using Dapper;
using System;
using System.Collections.Generic;
using Common.Constants;
using Common.DbPropertyLayer;
using Common.Message;
using SOLRANEX.Data;

namespace SOLRANEX.DBHelper
{
    public class SmsLogDBHelper
    {
        #region Constants

        /// <summary>
        /// Parameter names shared by both WrapeObject methods; each must match a parameter name of
        /// the insert or update procedure.
        /// </summary>
        private static string Id = "@Id";
        private static string ToMobileNumber = "@ToMobileNumber";
        private static string SMS = "@SMS";
        /// <summary>
        /// Inside this class the simple name DateTime resolves to this string field rather than
        /// System.DateTime, so any date value used here has to be written as System.DateTime.
        /// </summary>
        private static string DateTime = "@DateTime";
        private static string Status = "@Status";
        private static string API = "@API";
        private static string BankId = "@BankId";
        #endregion

        #region Selects

        public static SmsLog GetSMSLog(long id)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("@Id", id);

            return (SmsLog)DataAccessDapper.SelectSingleObject<SmsLog>(true, Procedures.solranex_SMSLogSelect.ToString(), param);
        }


        /// <summary>
        /// Returns -1 without touching the database when entity is null. An Id above zero, such as
        /// 42, selects the update procedure, and an Id of zero or less, such as 0 on a new record,
        /// selects insert. Either way the scalar the procedure returns is converted to long and
        /// returned.
        /// </summary>
        public static long SaveSMSLog(SmsLog entity)
        {
            long recordId = -1;

            if (entity != null)
            {
                if (entity.Id > 0)
                {
                    DynamicParameters param = WrapeObjectUpdate(entity);
                    // Convert.ToInt64 turns a null scalar into 0 and throws if the value cannot be
                    // converted, so the result depends on what the procedure selects.
                    recordId = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_SMSLogUpdate.ToString(), param));
                }
                else
                {
                    DynamicParameters param = WrapeObjectInsert(entity);
                    recordId = Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_SMSLogInsert.ToString(), param));
                }
            }

            return recordId;
        }


        /// <summary>
        /// The request must not be null, because each property is read without a check. Null filter
        /// values reach the procedure as NULL parameters.
        /// </summary>
        public static List<SearchSmsLog> SearchSmsLogs(SMSLogMessages.SearchSmsLogReq request)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add("@DisplayLength", request.DisplayLength);
            param.Add("@DisplayStart", request.DisplayStart);
            param.Add("@SortCol", request.SortCol);
            param.Add("@SortDir", request.SortDir);
            param.Add("@MobileNumber", request.MobileNumber);
            param.Add("@SmsContent", request.SmsContent);
            param.Add("@Gateway", request.Gateway);
            param.Add("@Status", request.Status);
            param.Add("@DateFrom", request.DateFrom);
            param.Add("@DateTo", request.DateTo);
            param.Add("@BankId", request.BankId);

            // The explicit cast throws InvalidCastException if SelectList returns anything other
            // than a List<SearchSmsLog>.
            return (List<SearchSmsLog>)DataAccessDapper.SelectList<SearchSmsLog>(true, Procedures.solranex_SMSLogSearch.ToString(), param);
        }

        #endregion


        #region [WrapeObject]


        private static DynamicParameters WrapeObjectUpdate(SmsLog objectModel)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add(Id, objectModel.Id);
            param.Add(ToMobileNumber, objectModel.ToMobileNumber);
            param.Add(SMS, objectModel.SMS);
            param.Add(DateTime, objectModel.DateTime);
            param.Add(Status, objectModel.Status);
            param.Add(API, objectModel.API);
            param.Add(BankId, objectModel.BankId);


            return param;
        }

        /// <summary>
        /// Sends the same fields as the update set except Id.
        /// </summary>
        private static DynamicParameters WrapeObjectInsert(SmsLog objectModel)
        {
            DynamicParameters param = new DynamicParameters();
            param.Add(ToMobileNumber, objectModel.ToMobileNumber);
            param.Add(SMS, objectModel.SMS);
            param.Add(DateTime, objectModel.DateTime);
            param.Add(Status, objectModel.Status);
            param.Add(API, objectModel.API);
            param.Add(BankId, objectModel.BankId);
            return param;
        }
        #endregion

    }
}
