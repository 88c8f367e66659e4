/*
 * Runs stored procedures through Dapper, opening a fresh SqlConnection from the "Cube2" connection
 * string for every call and disposing it at the end of the call. Each method passes its arguments
 * to a Dapper extension with a 300-second command timeout and turns the result into an existence
 * flag, a single object, a list, a paged result or a scalar. Every method still takes an isBatch
 * flag, but both branches of each method open the same non-batch connection. The static
 * constructor fills the db and dbBatch fields from an app setting; none of the methods here read
 * those fields.
 */
using Common.Constants;
using Dapper;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using SOLRANEXConstants = Common.Constants.SOLRANEXConstants;

namespace SOLRANEX.Data
{
    public class DataAccessDapper
    {
        /// <summary>
        /// Read from configuration on every access, so a missing "Cube2" entry surfaces as a
        /// NullReferenceException at the first call rather than at startup.
        /// </summary>
        protected static string ConnectionString
        {
            get
            {
                return ConfigurationManager.ConnectionStrings["Cube2"].ConnectionString;
            }
        }

        protected static string BatchConnectionString
        {
            get
            {
                return ConfigurationManager.ConnectionStrings["Cube2Batch"].ConnectionString;
            }
        }

        /// <summary>
        /// Returns a new, unopened connection; Dapper opens a closed connection for the duration of
        /// a command, and the caller's using block disposes it.
        /// </summary>
        protected static IDbConnection GetConnection(bool isBatch)
        {
            return isBatch ? new SqlConnection(BatchConnectionString) : new SqlConnection(ConnectionString);
        }

        /// <summary>
        /// Set only by the static constructor; when replication is off, both fields refer to the
        /// same connection object.
        /// </summary>
        static IDbConnection db;
        static IDbConnection dbBatch;

        /// <summary>
        /// Command timeout in seconds, applied to every query in this class.
        /// </summary>
        static readonly int? timeout = 300;
        /// <summary>
        /// A missing IsReplication setting means no replication; a value that is not "true" or
        /// "false" makes Convert.ToBoolean throw, failing type initialisation.
        /// </summary>
        static DataAccessDapper()
        {
            var isReplicated = ConfigurationManager.AppSettings[SOLRANEXConstants.IsReplication];
            if (isReplicated != null && Convert.ToBoolean(isReplicated))
            {
                db = GetConnection(false);
                dbBatch = GetConnection(true);
            }
            else
                db = dbBatch = GetConnection(false);
        }

        /// <summary>
        /// Buffered, so every row is read into memory before Any() checks for at least one.
        /// </summary>
        public static bool CheckExists(bool isBatch, string spName, DynamicParameters param)
        {
            if (isBatch)
            {
                // Both branches open the non-batch connection, so isBatch has no effect on where
                // the query runs.
                using (IDbConnection connection = GetConnection(false))
                {
                    var retValue = connection.Query(spName, param, commandType: CommandType.StoredProcedure, commandTimeout: timeout, buffered: true).Any();
                    connection.Close();
                    return retValue;
                }
            }
            else
            {
                using (IDbConnection connection = GetConnection(false))
                {
                    var retValue = connection.Query(spName, param, commandType: CommandType.StoredProcedure, commandTimeout: timeout, buffered: true).Any();
                    connection.Close();
                    return retValue;
                }
            }
        }

        /// <summary>
        /// QueryFirstOrDefault maps the first row onto T by column name and gives default(T) when
        /// the procedure returns no rows.
        /// </summary>
        public static T SelectSingleObject<T>(bool isBatch, string spName, DynamicParameters paramters) where T : new()
        {
            T query = default(T);
            if (isBatch)
            {
                using (IDbConnection connection = GetConnection(false))
                {
                    query = connection.QueryFirstOrDefault<T>(spName, paramters, commandType: CommandType.StoredProcedure, commandTimeout: timeout);
                    connection.Close();
                }
            }
            else
            {
                using (IDbConnection connection = GetConnection(false))
                {
                    query = connection.QueryFirstOrDefault<T>(spName, paramters, commandType: CommandType.StoredProcedure, commandTimeout: timeout);
                    connection.Close();
                }
            }

            // The null check returns default(T) again, so the value from QueryFirstOrDefault is
            // passed through unchanged.
            return query != null ? query : default(T);
        }

        /// <summary>
        /// With no parameters, null is passed to Dapper; the buffered result is copied into a new
        /// list, which is empty when there are no rows.
        /// </summary>
        public static List<T> SelectList<T>(bool isBatch, string spName) where T : new()
        {
            List<T> query = new List<T>();
            if (isBatch)
            {
                using (IDbConnection connection = GetConnection(false))
                {
                    query = connection.Query<T>(spName, null, commandType: CommandType.StoredProcedure, commandTimeout: timeout, buffered: true).ToList();
                    connection.Close();
                }
            }
            else
            {
                using (IDbConnection connection = GetConnection(false))
                {
                    query = connection.Query<T>(spName, null, commandType: CommandType.StoredProcedure, commandTimeout: timeout, buffered: true).ToList();
                    connection.Close();
                }
            }

            return query;
        }

        public static List<T> SelectList<T>(bool isBatch, string spName, DynamicParameters paramaters) where T : new()
        {
            List<T> query = new List<T>();
            if (isBatch)
            {
                using (IDbConnection connection = GetConnection(false))
                {
                    query = connection.Query<T>(spName, paramaters, commandType: CommandType.StoredProcedure, commandTimeout: timeout, buffered: true).ToList();
                    connection.Close();
                }
            }
            else
            {
                using (IDbConnection connection = GetConnection(false))
                {
                    query = connection.Query<T>(spName, paramaters, commandType: CommandType.StoredProcedure, commandTimeout: timeout, buffered: true).ToList();
                    connection.Close();
                }
            }

            return query;
        }

        public static PaginatedResult<T> PaginatedList<T>(string spName, DynamicParameters parameters) where T : new()
        {
            var result = new PaginatedResult<T>();

            using (var connection = GetConnection(false))
            {
                // Mutates the caller's parameter object, so the output value can be read back from
                // it after the procedure runs.
                parameters.Add("@TotalRecords", dbType: DbType.Int32, direction: ParameterDirection.Output);

                var multi = connection.QueryMultiple(spName, parameters, commandType: CommandType.StoredProcedure, commandTimeout: timeout);

                // Only the first result set is read; any further result sets from the procedure
                // are ignored.
                result.Records = multi.Read<T>().ToList();

                // Release database connection
                connection.Close();
            }
            result.Total = parameters.Get<int>("@TotalRecords");
            // More pages exist when the rows up to the end of this page number fewer than the
            // total: offset 20, page size 10, total 35 gives 30 < 35, true; with total 30 it gives
            // false.
            result.HasNext = (parameters.Get<int>("OffsetRows") + parameters.Get<int>("PageSize")) < result.Total;

            return result;
        }

        /// <summary>
        /// Returns true only when the affected-row count exceeds zero; procedures that run with
        /// NOCOUNT on report -1 and yield false.
        /// </summary>
        public static bool ExecuteNoneQuery(bool isBatch, string spName, DynamicParameters paramaters)
        {
            int retValue;
            if (isBatch)
            {
                using (IDbConnection connection = GetConnection(false))
                {
                    retValue = connection.Execute(spName, paramaters, commandType: CommandType.StoredProcedure, commandTimeout: timeout);
                    connection.Close();
                }
            }
            else
            {
                using (IDbConnection connection = GetConnection(false))
                {
                    retValue = connection.Execute(spName, paramaters, commandType: CommandType.StoredProcedure, commandTimeout: timeout);
                    connection.Close();
                }
            }

            if (retValue > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the first column of the first row, null when there are no rows, or DBNull.Value
        /// for a SQL NULL.
        /// </summary>
        public static object ExecuteScalar(bool isBatch, string spName, DynamicParameters paramaters)
        {
            if (isBatch)
            {
                using (IDbConnection connection = GetConnection(false))
                {
                    var retValue = connection.ExecuteScalar(spName, paramaters, commandType: CommandType.StoredProcedure, commandTimeout: timeout);
                    connection.Close();
                    return retValue;
                }
            }
            else
            {
                using (IDbConnection connection = GetConnection(false))
                {
                    var retValue = connection.ExecuteScalar(spName, paramaters, commandType: CommandType.StoredProcedure, commandTimeout: timeout);
                    connection.Close();
                    return retValue;
                }
            }
        }

        /// <summary>
        /// Asynchronous form of ExecuteScalar; the connection is disposed only after the awaited
        /// command completes.
        /// </summary>
        public static async Task<object> ExecuteScalarAsync(bool isBatch, string spName, DynamicParameters paramaters)
        {
            if (isBatch)
            {
                using (IDbConnection connection = GetConnection(false))
                {
                    var retValue = await connection.ExecuteScalarAsync(spName, paramaters, commandType: CommandType.StoredProcedure, commandTimeout: timeout);
                    connection.Close();
                    return retValue;
                }
            }
            else
            {
                using (IDbConnection connection = GetConnection(false))
                {
                    var retValue = await connection.ExecuteScalarAsync(spName, paramaters, commandType: CommandType.StoredProcedure, commandTimeout: timeout);
                    connection.Close();
                    return retValue;
                }
            }
        }

        /// <summary>
        /// Parameterless form of ExecuteScalar; null is passed as the parameter object.
        /// </summary>
        public static object ExecuteScalar(bool isBatch, string spName)
        {
            if (isBatch)
            {
                using (IDbConnection connection = GetConnection(false))
                {
                    var retValue = connection.ExecuteScalar(spName, null, commandType: CommandType.StoredProcedure, commandTimeout: timeout);
                    connection.Close();
                    return retValue;
                }
            }
            else
            {
                using (IDbConnection connection = GetConnection(false))
                {
                    var retValue = connection.ExecuteScalar(spName, null, commandType: CommandType.StoredProcedure, commandTimeout: timeout);
                    connection.Close();
                    return retValue;
                }
            }
        }
    }
}
