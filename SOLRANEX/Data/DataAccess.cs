/*
 * Runs named stored procedures against the "Cube2" database through the Enterprise Library data
 * block and hands results back as DataTables, mapped objects, success flags or scalar values. Each
 * public method takes an isBatch flag that picks between the db and dbBatch fields, but the static
 * constructor points both at the same Database instance, so every call reaches the same database.
 * Positional overloads pass their values straight to the data block, while the dictionary
 * overloads build a DbCommand and add named parameters themselves.
 */
using Microsoft.Practices.EnterpriseLibrary.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace SOLRANEX.Data
{
    public class DataAccess
    {
        /// <summary>
        /// Shared by every call for the life of the process; assigned once in the static
        /// constructor.
        /// </summary>
        static Database db;
        static Database dbBatch;

        /// <summary>
        /// Runs before first use; if the "Cube2" configuration cannot be resolved, the type fails
        /// to initialise and every later call throws TypeInitializationException.
        /// </summary>
        static DataAccess()
        {
            dbBatch = db = new DatabaseProviderFactory().Create("Cube2");
        }
        

        /// <summary>
        /// Returns only the first table of the DataSet, so later result sets are dropped, and a
        /// procedure that returns no result set leaves no Tables[0] to read.
        /// </summary>
        public static DataTable ExecuteReader(bool isBatch, string spName, params object[] param)
        {
            if (!isBatch)
            {
                return db.ExecuteDataSet(spName, param).Tables[0];
            }
            else
            {
                return dbBatch.ExecuteDataSet(spName, param).Tables[0];
            }

        }

        /// <summary>
        /// Loads the whole first result set and reports whether it holds at least one row; the row
        /// contents are never inspected.
        /// </summary>
        public static bool CheckExists(bool isBatch, string spName, params object[] param)
        {
            DataTable dt;
            if (isBatch)
            {
                dt = dbBatch.ExecuteDataSet(spName, param).Tables[0];
            }
            else
            {
                dt = db.ExecuteDataSet(spName, param).Tables[0];
            }
            if (dt.Rows.Count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// The data block maps each row's columns onto the public properties of T by name. Gives
        /// the first mapped object, or default(T) (null for reference types) when the procedure
        /// returns no rows.
        /// </summary>
        public static T SelectSingleObject<T>(bool isBatch, string spName, params object[] paramters) where T : new()
        {
            IEnumerable<T> query;
            if (isBatch)
            {
                query = dbBatch.ExecuteSprocAccessor<T>(spName, paramters);
            }
            else
            {
                query = db.ExecuteSprocAccessor<T>(spName, paramters);
            }

            return query.Count() > 0 ? query.First() : default(T);
        }

        /// <summary>
        /// Same as the positional overload, but the caller's IRowMapper turns each row into a T
        /// instead of the default property mapping.
        /// </summary>
        public static T SelectSingleObject<T>(bool isBatch, string spName, IRowMapper<T> byteArryMapper, Object[] paramters) where T : new()
        {
            IEnumerable<T> query;
            if (isBatch)
            {
                query = dbBatch.ExecuteSprocAccessor<T>(spName, byteArryMapper, paramters);
            }
            else
            {
                query = db.ExecuteSprocAccessor<T>(spName, byteArryMapper, paramters);
            }

            return query.Count() > 0 ? query.First() : default(T);
        }
        
        public static List<T> SelectList<T>(bool isBatch, string spName) where T : new()
        {
            IEnumerable<T> query;

            if (isBatch)
            {
                query = dbBatch.ExecuteSprocAccessor<T>(spName);
            }
            else
            {
                query = db.ExecuteSprocAccessor<T>(spName);
            }

            // Materialises the rows into a new list, which is empty when the procedure returns
            // none.
            return query != null ? query.ToList() : new List<T>();
        }

        public static List<T> SelectList<T>(bool isBatch, string spName, params object[] paramaters) where T : new()
        {
            IEnumerable<T> query;

            if (isBatch)
            {
                query = dbBatch.ExecuteSprocAccessor<T>(spName, paramaters);
            }
            else
            {
                query = db.ExecuteSprocAccessor<T>(spName, paramaters);
            }

            return query != null ? query.ToList() : new List<T>();
        }

        public static List<T> SelectList<T>(bool isBatch, string spName, IRowMapper<T> rowMapper, object[] paramaters) where T : new()
        {
            IEnumerable<T> query;

            if (isBatch)
            {
                query = dbBatch.ExecuteSprocAccessor<T>(spName, rowMapper, paramaters);
            }
            else
            {
                query = db.ExecuteSprocAccessor<T>(spName, rowMapper, paramaters);
            }

            return query != null ? query.ToList() : new List<T>();
        }
        /// <summary>
        /// Returns true only when the reported affected-row count is above zero; a procedure that
        /// runs with NOCOUNT on reports -1 and so yields false even on success.
        /// </summary>
        public static bool ExecuteNoneQuery(bool isBatch, string spName, params object[] paramaters)
        {
            int retValue;
            if (isBatch)
            {
                retValue = dbBatch.ExecuteNonQuery(spName, paramaters);
            }
            else
            {
                retValue = db.ExecuteNonQuery(spName, paramaters);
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
        /// Unlike the positional overload, parameters are bound by the dictionary keys, so each key
        /// must match a procedure parameter name, and entry order does not matter.
        /// </summary>
        public static bool ExecuteNoneQuery(bool isBatch, string spName, Dictionary<string, object> paramaters)
        {
            DbCommand command;
            if (isBatch)
            {
                command = dbBatch.GetStoredProcCommand(spName);
            }
            else
            {
                command = db.GetStoredProcCommand(spName);
            }

            foreach (var parameter in paramaters)
            {
                // CreateParameter gives a provider-specific parameter whose type is inferred from
                // the assigned value.
                DbParameter dbParameter = command.CreateParameter();
                dbParameter.ParameterName = parameter.Key;
                dbParameter.Value = parameter.Value;
                command.Parameters.Add(dbParameter);
            }

            // Runs the command on db; because db and dbBatch are one instance, the command created
            // above still executes against the same database.
            int retValue = db.ExecuteNonQuery(command);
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
        /// Returns the first column of the first row, null when no row comes back, or DBNull.Value
        /// when that cell is SQL NULL.
        /// </summary>
        public static object ExecuteScalar(bool isBatch, string spName, params object[] paramaters)
        {
            object retValue;
            if (isBatch)
            {
                retValue = dbBatch.ExecuteScalar(spName, paramaters);
            }
            else
            {
                retValue = db.ExecuteScalar(spName, paramaters);
            }
            return retValue;
        }

        /// <summary>
        /// Builds named parameters the same way as the dictionary form of ExecuteNoneQuery, then
        /// returns the first column of the first row.
        /// </summary>
        public static object ExecuteScalar(bool isBatch, string spName, Dictionary<string, object> paramaters)
        {
            DbCommand command;
            if (isBatch)
            {
                command = dbBatch.GetStoredProcCommand(spName);
            }
            else
            {
                command = db.GetStoredProcCommand(spName);
            }

            foreach (var parameter in paramaters)
            {
                DbParameter dbParameter = command.CreateParameter();
                dbParameter.ParameterName = parameter.Key;
                dbParameter.Value = parameter.Value;
                command.Parameters.Add(dbParameter);
            }

            object retValue = db.ExecuteScalar(command);
            return retValue;
        }
    }
}
