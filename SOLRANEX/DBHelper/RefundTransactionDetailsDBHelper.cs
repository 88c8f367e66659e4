/*
 * Reads and stores refund detail records through stored procedures via the DA helper. The lookup
 * returns a single object for a transaction id. SaveRefundTransactionDetails picks the update
 * procedure when the entity's Id is positive and the insert procedure otherwise. It builds the
 * parameters with the matching wrap method, whose names come from the static fields.
 */
using System; 
using System.Linq; 
using Dapper; 
using Common.Constants;  
using Common.DbPropertyLayer;  
using DbUtility = SOLRANEX.Utilities.DbUtility; 
using DA = SOLRANEX.Data.DataAccessDapper;


namespace SOLRANEX.DBHelper
{
    /// <summary>
    /// class for CRUD operations for RefundTransactionDetails table 
    /// </summary>
	public  class RefundTransactionDetailsDBHelper
	{
		#region Private members
		/// <summary>
		/// Parameter names shared by both wrap methods; they must match the update and insert
		/// procedures.
		/// </summary>
		private static string Id = "@Id";
		private static string RefundReason = "@RefundReason";
		private static string RefundSource = "@RefundSource";
		private static string RefundUserCreatorId = "@RefundUserCreatorId";
		private static string OriginalTxnId = "@OriginalTxnId";
				#endregion
		#region Public Methods
		/// <summary>
		/// Method for getting the RefundTransactionDetails of a transaction
		/// </summary>
		public static RefundTransactionDetails GetRefundTransactionDetailsByTransactionId(long transactionId)
		{			
		        
			DynamicParameters p = new DynamicParameters();
			// This name is a literal, not one of the fields above, and must match the lookup
			// procedure's parameter.
			p.Add("@TransactionId",transactionId);
						
			return DA.SelectSingleObject<RefundTransactionDetails>(true, Procedures.solranex_RefundTransactionDetailsByTransactionId.ToString(),p);
		}
		
		
		public static long SaveRefundTransactionDetails(RefundTransactionDetails entity)
		{			
			// Returned unchanged, as -1, when entity is null; no procedure runs then.
			long ID = -1;
			if (entity != null)
			{
				// Id 5 goes to update, while 0 or below goes to insert.
				if (entity.Id > 0)
				{
					DynamicParameters p = WrapeObjectUpdate(entity);
					// The scalar result becomes the return value; a null scalar converts to 0.
					ID = Convert.ToInt64(DA.ExecuteScalar(false,Procedures.solranex_RefundTransactionDetailsUpdate.ToString(),p));
				}
				else
				{
					DynamicParameters p = WrapeObjectInsert(entity);
					ID = Convert.ToInt64(DA.ExecuteScalar(false,Procedures.solranex_RefundTransactionDetailsInsert.ToString(),p));
				}
			}
			return ID;			
		}
		#endregion
		
		#region Private Methods

		/// <summary>
		/// Method for wrapping values from entity objects to parameters for update operation
		/// </summary>
		private static DynamicParameters WrapeObjectUpdate(RefundTransactionDetails objectModel)
		{
		  DynamicParameters p = new DynamicParameters();
		  			// Update sends Id plus the four data fields.
		  			p.Add(Id, objectModel.Id);
			p.Add(RefundReason, objectModel.RefundReason);
			p.Add(RefundSource, objectModel.RefundSource);
			p.Add(RefundUserCreatorId, objectModel.RefundUserCreatorId);
			p.Add(OriginalTxnId, objectModel.OriginalTxnId);
						
			return p;;
			
		}	
		
		/// <summary>
		/// Method for wrapping values from entity objects to parameters for insert operation
		/// </summary>
		private static DynamicParameters WrapeObjectInsert(RefundTransactionDetails objectModel)
		{
		  DynamicParameters p = new DynamicParameters();
		  			
			// Insert sends the same four fields without Id.
			p.Add(RefundReason, objectModel.RefundReason);
			p.Add(RefundSource, objectModel.RefundSource);
			p.Add(RefundUserCreatorId, objectModel.RefundUserCreatorId);
			p.Add(OriginalTxnId, objectModel.OriginalTxnId);
						
			return p;;
			
		}
				
		#endregion
	}	
}
