/*
 * Searches and appends shadow balance audit entries through two stored procedures called via the
 * DA helper. GetShadowBalanceAudit turns a search request into paging, sort and filter parameters
 * and returns the matching rows. ShadowBalanceAuditInsert maps one audit entity through
 * WrapeObject and returns the procedure's scalar. The static fields name only the insert
 * parameters; the search method spells its names inline.
 */
using System; 
using System.Collections.Generic; 
using Dapper; 
using Common.Constants;  
using Common.DbPropertyLayer;
using Common.Message;
using Common.Message.BalanceManagement;
using DbUtility = SOLRANEX.Utilities.DbUtility; 
using DA = SOLRANEX.Data.DataAccessDapper;


namespace SOLRANEX.DBHelper
{
    /// <summary>
    /// class for CRUD operations for ShadowBalanceAudit table 
    /// </summary>
	public  class ShadowBalanceAuditDBHelper
	{
		#region Private members
		/// <summary>
		/// Insert parameter names used by WrapeObject; they must match the insert procedure.
		/// </summary>
		private static string MerchantRefId = "@MerchantRefId";
		private static string AuditMessage = "@AuditMessage";
		private static string CreateDate = "@CreateDate";
		private static string OriginalTrxnId = "@OriginalTrxnId";
		private static string MethodId = "@MethodId";
		private static string TransactionTypeId = "@TransactionTypeId";

        #endregion
        #region Public Methods	
		public static List<SearchBalanceAudit> GetShadowBalanceAudit(SearchBalanceManagementReq request)
		{

		    DynamicParameters p = new DynamicParameters();
            // Paging and sort values are read through the SearchRequestBase cast, and the filters
            // straight from the request, which must not be null.
            p.Add("@DisplayLength", ((SearchRequestBase)request).DisplayLength);
		    p.Add("@DisplayStart", ((SearchRequestBase)request).DisplayStart);
		    p.Add("@SortCol", ((SearchRequestBase)request).SortCol);
		    p.Add("@SortDir", ((SearchRequestBase)request).SortDir);
            p.Add("@bankId", request.BankId);
            p.Add("@MerchantRefId", request.MerchantRefId);
		    // StartDate and EndDate go out as @fromDate and @toDate; these inline names must match
		    // the search procedure exactly.
		    p.Add("@fromDate", request.StartDate);
		    p.Add("@toDate", request.EndDate);
            p.Add("@MethodId", request.MethodId);
            p.Add("@TransactionTypeId", request.TransactionTypeId);

            return DA.SelectList<SearchBalanceAudit>(true, Procedures.solranex_GetShadowBalanceAudit.ToString(), p);

		}


        public static long ShadowBalanceAuditInsert(ShadowBalanceAudit audit)
        {
           
            // audit must not be null; the scalar result converts to a long, and a null scalar
            // gives 0.
            return Convert.ToInt64(DA.ExecuteScalar(false, Procedures.solranex_ShadowBalanceAuditInsert.ToString(), WrapeObject(audit)));

        }	
		
		#endregion
		
		#region Private Methods

		

		/// <summary>
		/// Used only for insert, so no key parameter is added.
		/// </summary>
		private static DynamicParameters WrapeObject(ShadowBalanceAudit entity)
		{
		    var p = new DynamicParameters();
            p.Add(MerchantRefId, entity.MerchantRefId);
            p.Add(AuditMessage, entity.AuditMessage);
            p.Add(CreateDate, entity.CreateDate);
            p.Add(OriginalTrxnId, entity.OriginalTrxnId);
            p.Add(MethodId, entity.MethodId);
            p.Add(TransactionTypeId, entity.TransactionTypeId);
            return p;
		}


        #endregion
    }	
}
