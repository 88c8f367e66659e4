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
    /// class for CRUD operations for UserPasswordHistory table 
    /// </summary>
	public  class UserPasswordHistoryDBHelper
	{
		#region Private members
		private static string Id = "@Id";
		private static string UserId = "@UserId";
		private static string ChangeDate = "@ChangeDate";
		private static string UserPassword = "@UserPassword";
				#endregion
		#region Public Methods
		/// <summary>
		/// Method for getting UserPasswordHistory
		/// </summary>
		public static List<UserPasswordHistory> GetUserPasswordHistory(long? id, int? userId)
		{			
		        
			// Either filter may be null; Dapper then sends it as a database null.
			DynamicParameters p = new DynamicParameters();
			p.Add("@Id",id);
			p.Add("@UserId",userId);
						
			return DA.SelectList<UserPasswordHistory>(true, Procedures.solranex_UserPasswordHistorySelect.ToString(),p);
		}
		
		/// <summary>
		/// Method for getting the change date of the last password
		/// </summary>
		public static DateTime? GetChangeDateForLastPasswordHistory(int userId)
		{			
		        
			DynamicParameters p = new DynamicParameters();
			p.Add("@userId",userId);
						
			// The cast succeeds only for null or a boxed DateTime; a null scalar comes back as
			// null.
			return (DateTime?)DA.ExecuteScalar(true, Procedures.solranex_ChangeDateForLastPasswordHistory.ToString(),p);
		}
		
		
		
		/// <summary>
		/// Returns -1 for a null entity. Otherwise it updates when Id is positive and inserts when
		/// Id is 0 or negative, returning the procedure's scalar as an int.
		/// </summary>
		public static int SaveUserProfile(UserPasswordHistory entity)
		{			
			int ID = -1;
			if (entity != null)
			{
				if (entity.Id > 0)
				{
					DynamicParameters p = WrapeObjectUpdate(entity);
					ID = Convert.ToInt32(DA.ExecuteScalar(false,Procedures.solranex_UserPasswordHistoryUpdate.ToString(),p));
				}
				else
				{
					DynamicParameters p = WrapeObjectInsert(entity);
					ID = Convert.ToInt32(DA.ExecuteScalar(false,Procedures.solranex_UserPasswordHistoryInsert.ToString(),p));
				}
			}
			return ID;			
		}
		#endregion
		
		#region Private Methods

		/// <summary>
		/// Method for wrapping values from entity objects to parameters for update operation
		/// </summary>
		private static DynamicParameters WrapeObjectUpdate(UserPasswordHistory objectModel)
		{
		  DynamicParameters p = new DynamicParameters();
		  			p.Add(Id, objectModel.Id);
			p.Add(UserId, objectModel.UserId);
			p.Add(ChangeDate, objectModel.ChangeDate);
			p.Add(UserPassword, objectModel.UserPassword);
						
			return p;;
			
		}	
		
		/// <summary>
		/// Method for wrapping values from entity objects to parameters for insert operation
		/// </summary>
		private static DynamicParameters WrapeObjectInsert(UserPasswordHistory objectModel)
		{
		  // Id is left out here: an insert carries only the user, the change date and the
		  // password.
		  DynamicParameters p = new DynamicParameters();
		  			
			p.Add(UserId, objectModel.UserId);
			p.Add(ChangeDate, objectModel.ChangeDate);
			p.Add(UserPassword, objectModel.UserPassword);
						
			return p;;
			
		}
				
		#endregion
	}	
}
