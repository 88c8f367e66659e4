/*
 * Lists a merchant's documents and saves single document records through stored procedures called
 * via the DA helper. SaveMerchantDocuments sends an entity to the update procedure when DocumentId
 * is positive and to the insert procedure otherwise. The two wrap methods map different field
 * sets: update carries the key and the deleted flag, and insert carries the creation date.
 * Parameter names come from the static fields, so they must stay in step with the procedures.
 */
using System; 
using System.Collections.Generic; 
using System.Linq; 
using Dapper; 
using Common.Constants;  
using Common.DbPropertyLayer;  
using DbUtility = SOLRANEX.Utilities.DbUtility; 
using DA = SOLRANEX.Data.DataAccessDapper;

namespace SOLRANEX.DBHelper
{
    /// <summary>
    /// class for CRUD operations for MerchantDocuments table 
    /// </summary>
	public  class MerchantDocumentsDBHelper
	{
		#region Private members
		/// <summary>
		/// Parameter names used by both wrap methods; each must match a parameter of the insert or
		/// update procedure.
		/// </summary>
		private static string DocumentId = "@DocumentId";
		private static string MerchantRefID = "@MerchantRefID";
		private static string FilePath = "@FilePath";
		private static string FileName = "@FileName";
		private static string CreationDate = "@CreationDate";
		private static string LastUpdateDate = "@LastUpdateDate";
		private static string IsDeleted = "@IsDeleted";

        #endregion
        #region Public Methods
        /// <summary>
        /// Method for getting all MerchantDocument by MerchantRefID
        /// </summary>
        public static List<MerchantDocuments> GetAllMerchantDocuments(int merchantRefID)
		{			
		        
			DynamicParameters p = new DynamicParameters();
			p.Add("@MerchantRefID",merchantRefID);
						
			// The filtering by MerchantRefID happens in the procedure; the list is returned as
			// DA.SelectList gives it.
			return DA.SelectList<MerchantDocuments>(true, Procedures.solranex_MerchantDocumentsSelectByMerchantRefID.ToString(),p);
		}
		
		
		public static long SaveMerchantDocuments(MerchantDocuments entity)
		{			
			// Stays -1 when entity is null, so callers can tell that nothing was written.
			long ID = -1;

            if (entity != null)
			{
				// DocumentId 12 routes to update; 0 or any negative value routes to insert.
				if (entity.DocumentId > 0)
				{
					DynamicParameters p = WrapeObjectUpdate(entity);
					// The procedure's scalar is the result; Convert.ToInt64 gives 0 for a null
					// scalar.
					ID = Convert.ToInt64(DA.ExecuteScalar(false,Procedures.solranex_MerchantDocumentsUpdate.ToString(),p));
				}
				else
				{
					DynamicParameters p = WrapeObjectInsert(entity);
					ID = Convert.ToInt64(DA.ExecuteScalar(false,Procedures.solranex_MerchantDocumentsInsert.ToString(),p));
				}
			}
			return ID;			
		}
		#endregion
		
		#region Private Methods

		/// <summary>
		/// Method for wrapping values from entity objects to parameters for update operation
		/// </summary>
		private static DynamicParameters WrapeObjectUpdate(MerchantDocuments objectModel)
		{
		  DynamicParameters p = new DynamicParameters();
		  			// Update sends DocumentId and IsDeleted but not CreationDate, so the update
		  			// procedure receives no creation date.
		  			p.Add(DocumentId, objectModel.DocumentId);
			p.Add(MerchantRefID, objectModel.MerchantRefID);
			p.Add(FilePath, objectModel.FilePath);
			p.Add(FileName, objectModel.FileName);
			p.Add(LastUpdateDate, objectModel.LastUpdateDate);
			p.Add(IsDeleted, objectModel.IsDeleted);
						
			return p;;
			
		}	
		
		/// <summary>
		/// Method for wrapping values from entity objects to parameters for insert operation
		/// </summary>
		private static DynamicParameters WrapeObjectInsert(MerchantDocuments objectModel)
		{
		  DynamicParameters p = new DynamicParameters();
		  			
			// Insert sends CreationDate but neither DocumentId nor IsDeleted.
			p.Add(MerchantRefID, objectModel.MerchantRefID);
			p.Add(FilePath, objectModel.FilePath);
			p.Add(FileName, objectModel.FileName);
			p.Add(CreationDate, objectModel.CreationDate);
			p.Add(LastUpdateDate, objectModel.LastUpdateDate);
						
			return p;;
			
		}
				
		#endregion
	}	
}
