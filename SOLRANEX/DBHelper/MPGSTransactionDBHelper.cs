/*
 * Looks up and stores MPGS transaction records through stored procedures via the DA helper. The
 * lookup passes one id and returns a single mapped object. SaveMPGSTransaction chooses the update
 * or the insert procedure by the entity's Id and builds the parameters with the matching wrap
 * method. Both wrap methods use the static fields below as parameter names.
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
    /// class for CRUD operations for MPGSTransaction table 
    /// </summary>
	public  class MPGSTransactionDBHelper
	{
		#region Private members
		/// <summary>
		/// These names must match the stored procedures' parameter names; both wrap methods share
		/// them.
		/// </summary>
		private static string Id = "@Id";
		private static string CubeOriginalTxnId = "@CubeOriginalTxnId";
		private static string MPGSTxnId = "@MPGSTxnId";
		private static string OrderId = "@OrderId";
		private static string TxnType = "@TxnType";
		private static string AuthCode = "@AuthCode";
				#endregion
		#region Public Methods
		/// <summary>
		/// Method for getting the MPGSTransaction of an original transaction
		/// </summary>
		public static MPGSTransaction GetMPGSTransactionByOriginalTrxn(long id)
		{			
		        
			DynamicParameters p = new DynamicParameters();
			// The caller's id is bound as @Id for the select-by-original-transaction procedure.
			p.Add("@Id",id);
						
			return DA.SelectSingleObject<MPGSTransaction>(true, Procedures.solranex_MPGSTransactionSelectByOriginalTrxnId.ToString(),p);
		}

		
		public static long SaveMPGSTransaction(MPGSTransaction entity)
		{			
			// -1 comes back unchanged when entity is null, and no procedure runs.
			long ID = -1;
			if (entity != null)
			{
				// Any Id above zero counts as an existing row, so Id 7 goes to the update
				// procedure while 0 or -3 goes to insert.
				if (entity.Id > 0)
				{
					DynamicParameters p = WrapeObjectUpdate(entity);
					// The returned scalar becomes the result; a null scalar converts to 0.
					ID = Convert.ToInt64(DA.ExecuteScalar(false,Procedures.solranex_MPGSTransactionUpdate.ToString(),p));
				}
				else
				{
					DynamicParameters p = WrapeObjectInsert(entity);
					ID = Convert.ToInt64(DA.ExecuteScalar(false,Procedures.solranex_MPGSTransactionInsert.ToString(),p));
				}
			}
			return ID;			
		}
		#endregion
		
		#region Private Methods

		/// <summary>
		/// Method for wrapping values from entity objects to parameters for update operation
		/// </summary>
		private static DynamicParameters WrapeObjectUpdate(MPGSTransaction objectModel)
		{
		  DynamicParameters p = new DynamicParameters();
		  			// Update sends Id plus every data field, while the insert mapping below sends
		  			// the same fields without Id.
		  			p.Add(Id, objectModel.Id);
			p.Add(CubeOriginalTxnId, objectModel.CubeOriginalTxnId);
			p.Add(MPGSTxnId, objectModel.MPGSTxnId);
			p.Add(OrderId, objectModel.OrderId);
			p.Add(TxnType, objectModel.TxnType);
			p.Add(AuthCode, objectModel.AuthCode);
						
			return p;;
			
		}	
		
		/// <summary>
		/// Method for wrapping values from entity objects to parameters for insert operation
		/// </summary>
		private static DynamicParameters WrapeObjectInsert(MPGSTransaction objectModel)
		{
		  DynamicParameters p = new DynamicParameters();
		  			
			p.Add(CubeOriginalTxnId, objectModel.CubeOriginalTxnId);
			p.Add(MPGSTxnId, objectModel.MPGSTxnId);
			p.Add(OrderId, objectModel.OrderId);
			p.Add(TxnType, objectModel.TxnType);
			p.Add(AuthCode, objectModel.AuthCode);
						
			return p;;
			
		}
				
		#endregion
	}	
}
