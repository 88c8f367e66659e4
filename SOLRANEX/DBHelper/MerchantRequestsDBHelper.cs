/*
 * Reads and saves merchant requests, whose rows come back as SearchSupportTicket or
 * MerchantRequest. The reads fetch a single request, list all of them or list them by bank,
 * merchant ref id or merchant branch id, and run a filtered, paged search. Every call goes through
 * DataAccessDapper with a named stored procedure and a DynamicParameters bag. Reads pass true as
 * the first argument and writes pass false. SaveMerchantRequest chooses the update or insert
 * procedure by Id and builds the bag with the private wrappers, which read the static name fields;
 * the two wrappers carry the same eleven fields and differ only by @Id.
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
    public class MerchantRequestsDBHelper
    {

        #region Property Name Characters
        static string Id = "@Id";
        static string RequestTypeID = "@RequestTypeID";
        static string RequestDateTime = "@RequestDateTime";
        static string MerchantRefID = "@MerchantRefID";
        static string isHandled = "@isHandled";
        static string Details = "@Details";
        static string CloseDate = "@CloseDate";
        static string ClosedBy = "@ClosedBy";
        static string Comments = "@Comments";
        static string TerminalNodeId = "@TerminalNodeId";
        static string SeverityTypeID = "@SeverityTypeID";
        static string CreatorID = "@CreatorID";
        #endregion
        /// <summary>
        /// Maps the select procedure's row to SearchSupportTicket, while GetAllMerchantRequests
        /// maps the same procedure to MerchantRequest, so a change to that procedure's columns
        /// affects both types.
        /// </summary>
        public static SearchSupportTicket GetMerchantRequest(long id)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("@Id", id);


            var objectModel = DataAccessDapper.SelectSingleObject<SearchSupportTicket>(true, Procedures.solranex_MerchantRequestsSelect.ToString(), p);
            return (objectModel);
        }


        public static List<MerchantRequest> GetAllMerchantRequests()
        {
            // This local hides the static Id field; "@Id" is bound to null, which is what
            // separates this list call from GetMerchantRequest on the same procedure.
            int? Id = null;
            DynamicParameters p = new DynamicParameters();
            p.Add("@Id", Id);

            return DataAccessDapper.SelectList<MerchantRequest>(true, Procedures.solranex_MerchantRequestsSelect.ToString(), p);
        } 
        
        public static List<MerchantRequest> GetAllMerchantRequestsByBank(long bankId)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("@bankId", bankId);
            return DataAccessDapper.SelectList<MerchantRequest>(true, Procedures.solranex_MerchantRequestsSelectByBank.ToString(), p);
        }
        
        public static List<MerchantRequest> GetUnhandledMerchantRequestsByMerchantRefId(decimal merchantRefId)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("@MerchantRefId", merchantRefId);

            return DataAccessDapper.SelectList<MerchantRequest>(true, Procedures.solranex_MerchantRequestsSelectByMerchantRefId.ToString(), p);
        }    
      
        public static List<MerchantRequest> GetUnhandledMerchantRequestsByMerchantBranchId(long merchantBranchId)
        {
            DynamicParameters p = new DynamicParameters();
            p.Add("@MerchantBranchId", merchantBranchId);

            return DataAccessDapper.SelectList<MerchantRequest>(true, Procedures.solranex_MerchantRequestsSelectByMerchantBranchId.ToString(), p);
        }

        public static long SaveMerchantRequest(MerchantRequest entity)
        {
            // Stays -1 only for a null entity.
            long result = -1;
            if (entity != null)
            {
                // Id 12 sends the update procedure; Id 0, the default for a new entity, sends
                // insert.
                if (entity.Id > 0)
                {
                    DynamicParameters objDynamicParameters;
                    objDynamicParameters = WrapeObjectUpdate(entity);
                    result = System.Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_MerchantRequestsUpdate.ToString(), objDynamicParameters));
                }
                else
                {
                    DynamicParameters objDynamicParameters;
                    objDynamicParameters = WrapeObjectInsert(entity);
                    // The procedure's scalar converted to long; a null scalar turns into 0, not
                    // -1.
                    result = System.Convert.ToInt64(DataAccessDapper.ExecuteScalar(false, Procedures.solranex_MerchantRequestsInsert.ToString(), objDynamicParameters));
                    
                }
            }
            return result;
        }

        /// <summary>
        /// Each filter is always sent with whatever value the request holds, unset ones included,
        /// so the procedure receives every parameter on every call; request must not be null.
        /// </summary>
        public static List<SearchSupportTicket> SearchMerchantRequest(SearchSupportTicketReq request)
        {
            bool? IsClosed = (request.IsAll) ? (bool?)null : (request.IsAll);

            DynamicParameters objDynamicParameters = new DynamicParameters();
            // Paging and sorting values are passed through with no range check here.
            objDynamicParameters.Add("@DisplayLength", request.DisplayLength);
            objDynamicParameters.Add("@DisplayStart", request.DisplayStart);
            objDynamicParameters.Add("@SortCol", request.SortCol);
            objDynamicParameters.Add("@SortDir", request.SortDir);
            objDynamicParameters.Add("@BankId", request.BankId);
            objDynamicParameters.Add("@TicketNumber", request.TicketNumber);
            // Parameter and property names are used as spelled, so renaming either side breaks the
            // binding.
            objDynamicParameters.Add("@ServerityType", request.ServerityType);
            objDynamicParameters.Add("@MerchantRefId", request.MerchantRefId);
            objDynamicParameters.Add("@TerminalNodeId", request.TerminalNodeId);
            objDynamicParameters.Add("@ProblemTypeId", request.ProblemTypeId);
            objDynamicParameters.Add("@DateFrom", request.DateFrom);
            objDynamicParameters.Add("@DateTo", request.DateTo);
            objDynamicParameters.Add("@IsClosed", IsClosed);
            objDynamicParameters.Add("@MerchantBranchId", request.MerchantBranchId);
            // Property CreatorId is bound under "@CreatorID".
            objDynamicParameters.Add("@CreatorID", request.CreatorId);
            objDynamicParameters.Add("@RequestFromUserType", request.RequestFromUserType);

            return DataAccessDapper.SelectList<SearchSupportTicket>(true, Procedures.solranex_MerchantRequestSearch.ToString(), objDynamicParameters);
        }

        #region "wrapper functions"
        static DynamicParameters WrapeObjectUpdate(MerchantRequest objectModel)
        {
            DynamicParameters objDynamicParameters = new DynamicParameters();
            objDynamicParameters.Add(Id, objectModel.Id);
            objDynamicParameters.Add(RequestTypeID, objectModel.RequestTypeId);
            objDynamicParameters.Add(RequestDateTime, objectModel.RequestDateTime);
            objDynamicParameters.Add(MerchantRefID, objectModel.MerchantRefId);
            // This static name is lower-case "@isHandled", unlike the property IsHandled.
            objDynamicParameters.Add(isHandled, objectModel.IsHandled);
            objDynamicParameters.Add(Details, objectModel.Details);
            objDynamicParameters.Add(CloseDate, objectModel.CloseDate);
            objDynamicParameters.Add(ClosedBy, objectModel.ClosedBy);
            objDynamicParameters.Add(Comments, objectModel.Comments);
            objDynamicParameters.Add(TerminalNodeId, objectModel.TerminalNodeId);
            objDynamicParameters.Add(SeverityTypeID, objectModel.SeverityTypeId);
            objDynamicParameters.Add(CreatorID, objectModel.CreatorId);

            return objDynamicParameters;
        }



        /// <summary>
        /// Also sends the closing fields CloseDate, ClosedBy and Comments, with whatever values the
        /// new entity holds.
        /// </summary>
        static DynamicParameters WrapeObjectInsert(MerchantRequest objectModel)
        {
            DynamicParameters objDynamicParameters = new DynamicParameters();
            objDynamicParameters.Add(RequestTypeID, objectModel.RequestTypeId);
            objDynamicParameters.Add(RequestDateTime, objectModel.RequestDateTime);
            objDynamicParameters.Add(MerchantRefID, objectModel.MerchantRefId);
            objDynamicParameters.Add(isHandled, objectModel.IsHandled);
            objDynamicParameters.Add(Details, objectModel.Details);
            objDynamicParameters.Add(CloseDate, objectModel.CloseDate);
            objDynamicParameters.Add(ClosedBy, objectModel.ClosedBy);
            objDynamicParameters.Add(Comments, objectModel.Comments);
            objDynamicParameters.Add(TerminalNodeId, objectModel.TerminalNodeId);
            objDynamicParameters.Add(SeverityTypeID, objectModel.SeverityTypeId);
            objDynamicParameters.Add(CreatorID, objectModel.CreatorId);

            return objDynamicParameters;
        }
        #endregion

    }
}
