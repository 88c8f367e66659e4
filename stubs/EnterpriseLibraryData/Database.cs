// Stand-in for Enterprise Library's Data block: runs stored procedures on SQL Server through System.Data.SqlClient.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    public class Database
    {
        private static readonly ConcurrentDictionary<string, SqlParameter[]> ParameterCache = new ConcurrentDictionary<string, SqlParameter[]>();

        public Database(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString { get; }

        public DbCommand GetStoredProcCommand(string storedProcedureName)
        {
            return new SqlCommand(storedProcedureName) { CommandType = CommandType.StoredProcedure };
        }

        public DataSet ExecuteDataSet(string storedProcedureName, params object[] parameterValues)
        {
            return Run(storedProcedureName, parameterValues, command =>
            {
                var dataSet = new DataSet();
                new SqlDataAdapter(command).Fill(dataSet);
                return dataSet;
            });
        }

        public IEnumerable<TResult> ExecuteSprocAccessor<TResult>(string procedureName, params object[] parameterValues) where TResult : new()
        {
            return ExecuteSprocAccessor(procedureName, new PropertyRowMapper<TResult>(), parameterValues);
        }

        public IEnumerable<TResult> ExecuteSprocAccessor<TResult>(string procedureName, IRowMapper<TResult> rowMapper, params object[] parameterValues) where TResult : new()
        {
            // The rows are read into a list while the connection is still open, so the procedure
            // runs during this call. Enterprise Library's accessor instead yields rows lazily and
            // runs the procedure only when the result is enumerated.
            return Run(procedureName, parameterValues, command =>
            {
                var list = new List<TResult>();
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        list.Add(rowMapper.MapRow(reader));
                    }
                }
                return list;
            });
        }

        public int ExecuteNonQuery(string storedProcedureName, params object[] parameterValues)
        {
            return Run(storedProcedureName, parameterValues, command => command.ExecuteNonQuery());
        }

        public int ExecuteNonQuery(DbCommand command)
        {
            return Run((SqlCommand)command, c => c.ExecuteNonQuery());
        }

        public object ExecuteScalar(string storedProcedureName, params object[] parameterValues)
        {
            return Run(storedProcedureName, parameterValues, command => command.ExecuteScalar());
        }

        public object ExecuteScalar(DbCommand command)
        {
            return Run((SqlCommand)command, c => c.ExecuteScalar());
        }

        private T Run<T>(string storedProcedureName, object[] parameterValues, Func<SqlCommand, T> action)
        {
            using (var connection = new SqlConnection(ConnectionString))
            using (var command = new SqlCommand(storedProcedureName, connection) { CommandType = CommandType.StoredProcedure })
            {
                connection.Open();
                AssignParameters(command, parameterValues ?? new object[0]);
                return action(command);
            }
        }

        private T Run<T>(SqlCommand command, Func<SqlCommand, T> action)
        {
            using (var connection = new SqlConnection(ConnectionString))
            {
                command.Connection = connection;
                connection.Open();
                try
                {
                    return action(command);
                }
                finally
                {
                    command.Connection = null;
                }
            }
        }

        // Values are given in the order of the procedure's parameters, which are discovered once per procedure (as Enterprise Library does).
        private void AssignParameters(SqlCommand command, object[] values)
        {
            // With no values, the procedure's parameters are never discovered and no count check
            // is made, so the command goes out with no parameters. Enterprise Library discovers
            // the parameters and checks the count even then.
            if (values.Length == 0)
            {
                return;
            }
            var template = ParameterCache.GetOrAdd(ConnectionString + "|" + command.CommandText, _ =>
            {
                SqlCommandBuilder.DeriveParameters(command);
                var discovered = command.Parameters.Cast<SqlParameter>()
                    .Where(p => p.Direction != ParameterDirection.ReturnValue).ToArray();
                command.Parameters.Clear();
                return discovered;
            });
            if (template.Length != values.Length)
            {
                throw new InvalidOperationException("The number of parameter values does not match the number of parameters of " + command.CommandText + ".");
            }
            for (int i = 0; i < template.Length; i++)
            {
                var parameter = (SqlParameter)((ICloneable)template[i]).Clone();
                parameter.Value = values[i] ?? DBNull.Value;
                command.Parameters.Add(parameter);
            }
        }
    }
}
