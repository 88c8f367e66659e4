/*
 * Pages through the messages attached to a merchant request and saves single messages through
 * stored procedures. SearchMerchantRequest binds paging, sorting and a request id and maps the
 * search procedure's rows to SearchSupportTicketMessage. SaveMerchantRequestMessage picks the
 * update or insert procedure from the entity's Id and gets its arguments from the two private
 * wrappers. Both wrappers read the static parameter-name fields and differ only in whether @Id is
 * sent.
 */
using Common.Constants;
using Dapper;
using SOLRANEX.Data;
using System;
using System.Data.SqlClient;
using System.Collections.Generic;
using Common.DbPropertyLayer;
using Common.Exceptions;
using Framework.Definitions;
using Common.Message.SupportTicketMessages;
using Common.Message;

namespace SOLRANEX.DBHelper
{
    public class MerchantRequestMessageDBHelper
    {

        #region Property Name Characters
        /// <summary>
        /// Names bound by the wrappers; each must match a parameter of the insert or update
        /// procedure, @ prefix included.
        /// </summary>
        static string Id = "@Id";
        static string MessageDetails = "@MessageDetails";
        static string MessageDate = "@MessageDate";
        static string UserId = "@UserId";
        static string MerchantRequestId = "@MerchantRequestId";
        #endregion

        /// <summary>
        /// request is read straight away, so a null argument throws NullReferenceException before
        /// any database call.
        /// </summary>
        public static List<SearchSupportTicketMessage> SearchMerchantRequest(SearchSupportTicketMessageReq request)
        {
            DynamicParameters objDynamicParameters = new DynamicParameters();
            // DisplayLength, DisplayStart, SortCol and SortDir are passed through with no range or
            // value check here.
            objDynamicParameters.Add("@DisplayLength", request.DisplayLength);
            objDynamicParameters.Add("@DisplayStart", request.DisplayStart);
            objDynamicParameters.Add("@SortCol", request.SortCol);
            objDynamicParameters.Add("@SortDir", request.SortDir);
            // RequestId is the only filter value sent besides paging and sorting.
            objDynamicParameters.Add("@RequestId", request.RequestId);
            return DataAccessDapper.SelectList<SearchSupportTicketMessage>(true, Procedures.solranex_MerchantRequestMessageSearch.ToString(), objDynamicParameters);
        }
        public static long SaveMerchantRequestMessage(MerchantRequestMessage entity)
        {
            // Stays -1 only when entity is null, which callers can test for "nothing saved".
            long result = -1;
            if (entity != null)
            {
                // Ids of 1 and above are updates; 0 or negative fall through to insert.
                if (entity.Id > 0)
                {
                    DynamicParameters objDynamicParameters;
                    objDynamicParameters = WrapeObjectUpdate(entity);
                    result = System.Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_MerchantRequestMessageUpdate.ToString(), objDynamicParameters));
                }
                else
                {
                    DynamicParameters objDynamicParameters;
                    objDynamicParameters = WrapeObjectInsert(entity);
                    // If the procedure's scalar comes back null, Convert.ToInt64 yields 0 rather
                    // than -1.
                    result = System.Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_MerchantRequestMessageInsert.ToString(), objDynamicParameters));
                    
                }
            }
            return result;
        }

        #region "wrapper functions"
        static DynamicParameters WrapeObjectUpdate(MerchantRequestMessage objectModel)
        {
            DynamicParameters objDynamicParameters = new DynamicParameters();
            objDynamicParameters.Add(Id, objectModel.Id);
            objDynamicParameters.Add(MessageDetails, objectModel.MessageDetails);
            objDynamicParameters.Add(MessageDate, objectModel.MessageDate);
            objDynamicParameters.Add(UserId, objectModel.UserId);
            objDynamicParameters.Add(MerchantRequestId, objectModel.MerchantRequestId);

            return objDynamicParameters;
        }



        static DynamicParameters WrapeObjectInsert(MerchantRequestMessage objectModel)
        {
            DynamicParameters objDynamicParameters = new DynamicParameters();
            objDynamicParameters.Add(MessageDetails, objectModel.MessageDetails);
            objDynamicParameters.Add(MessageDate, objectModel.MessageDate);
            objDynamicParameters.Add(UserId, objectModel.UserId);
            objDynamicParameters.Add(MerchantRequestId, objectModel.MerchantRequestId);

            return objDynamicParameters;
        }
        #endregion
    }
}
