/*
 * Reads and records login attempts through stored procedures. One query returns a user's attempts
 * within a given number of minutes, one call clears a user's attempts, and Save inserts a single
 * attempt. Each method fills a Dapper DynamicParameters bag and passes it, with the procedure name
 * from the Procedures member's ToString, to the DA data-access helper, so every parameter name has
 * to match the one the procedure declares.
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
    /// class for CRUD operations for LoginTrialsDetails table 
    /// </summary>
	public  class LoginTrialsDetailsDBHelper
	{
		#region Private members
		/// <summary>
		/// These names are shared with WrapeObjectInsert; changing a value renames the parameter
		/// the insert procedure receives.
		/// </summary>
		private static string Id = "@Id";
		private static string UserId = "@UserId";
		private static string DateTime = "@DateTime";
		private static string IpAddress = "@IpAddress";
		private static string Notes = "@Notes";

        #endregion
        #region Public Methods
        /// <summary>
        /// Method for getting the LoginTrialsDetails of a user within the last minutes
        /// </summary>
        public static List<LoginTrialsDetails> GetLoginTrialDetailsByUserLoginTrialForLastMinutes(long id, int usersLoginTrialForLastMinutes)
		{			
		        
			DynamicParameters p = new DynamicParameters();
			p.Add("@UserId",id);
            p.Add("@LastMinutes", usersLoginTrialForLastMinutes);

            // The minute window is applied by the procedure, not here; the result is whatever list
            // DA.SelectList yields.
            return DA.SelectList<LoginTrialsDetails>(true, Procedures.solranex_LoginTrialsDetailsSelectByUserId.ToString(),p);
		}


        public static bool RestUserLoginTrialDetailsByUserId(long id)
        {

            DynamicParameters p = new DynamicParameters();
            p.Add("@UserId", id);
            // The bool result is whatever DA.ExecuteNoneQuery reports for the call.
            return DA.ExecuteNoneQuery(false, Procedures.solranex_RestUserLoginTrialDetailsByUserId.ToString(), p);
        }


        public static long Save(LoginTrialsDetails entity)
        {			
			
			// entity must not be null, because WrapeObjectInsert reads its properties directly.
			DynamicParameters p = WrapeObjectInsert(entity);
			
			// The procedure's single scalar becomes the return value; Convert.ToInt64 turns a null
			// scalar into 0.
			return Convert.ToInt64(DA.ExecuteScalar(false,Procedures.solranex_LoginTrialsDetailsInsert.ToString(),p));
						
		}
		#endregion
		
		#region Private Methods

		/// <summary>
		/// Method for wrapping values from entity objects to parameters for insert operation
		/// </summary>
		private static DynamicParameters WrapeObjectInsert(LoginTrialsDetails objectModel)
		{
		  DynamicParameters p = new DynamicParameters();
		  			
			// No Id is sent, so the insert procedure receives only these four values.
			p.Add(UserId, objectModel.UserId);
			p.Add(DateTime, objectModel.DateTime);
			p.Add(IpAddress, objectModel.IpAddress);
			p.Add(Notes, objectModel.Notes);
						
			return p;;
			
		}
				
		#endregion
	}	
}
