/*
 * Reads and inserts order document records through two stored procedures called via the DA helper.
 * GetOrderDocuments returns a single object for an order id. SaveDocument always inserts, mapping
 * the entity's four fields onto parameters named by the static fields.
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
    /// class for CRUD operations for OrderDocuments table 
    /// </summary>
	public  class OrderDocumentDBHelper
	{
		#region Private members
		private static string OrderId = "@OrderId";
		private static string DocumentFileName = "@DocumentFileName";
		private static string DocumentFilePath = "@DocumentFilePath";
		private static string FileDescription = "@FileDescription";

        #endregion
        #region Public Methods
        /// <summary>
        /// Method for getting the OrderDocuments of an order
        /// </summary>
        public static OrderDocuments GetOrderDocuments(long orderId)
		{			
		        
			DynamicParameters p = new DynamicParameters();
			p.Add("@OrderId",orderId);
						
			// A single object is returned, as DA.SelectSingleObject yields it for this order.
			return DA.SelectSingleObject<OrderDocuments>(true, Procedures.solranex_OrderDocumentSelect.ToString(),p);
		}
		
		
		public static long SaveDocument(OrderDocuments entity)
		{			
			
			// There is no null check, so entity must not be null.
			DynamicParameters p = WrapeObjectInsert(entity);
			
			// The scalar from the insert procedure becomes the result; a null scalar converts to
			// 0.
			return Convert.ToInt64(DA.ExecuteScalar(false,Procedures.solranex_OrderDocumentInsert.ToString(),p));
						
		}
		#endregion
		
		#region Private Methods

		/// <summary>
		/// Method for wrapping values from entity objects to parameters for insert operation
		/// </summary>
		private static DynamicParameters WrapeObjectInsert(OrderDocuments objectModel)
		{
		  DynamicParameters p = new DynamicParameters();
		  			
			// Only these four fields are sent, and no key value.
			p.Add(OrderId, objectModel.OrderId);
			p.Add(DocumentFilePath, objectModel.DocumentFilePath);
			p.Add(DocumentFileName, objectModel.DocumentFileName);
			p.Add(FileDescription, objectModel.FileDescription);
						
			return p;;
			
		}
				
		#endregion
	}	
}
