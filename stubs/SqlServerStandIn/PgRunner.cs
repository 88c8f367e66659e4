// Stand-in for SQL Server (not the product): runs a stored-procedure call as the PostgreSQL function of the
// same name, or a SQL text batch after rewriting its T-SQL forms, and reads back the result sets.
using System.Collections.Concurrent;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;
using NpgsqlTypes;

namespace SqlServerStandIn;

public sealed class PgRunner
{
    static readonly ConcurrentDictionary<string, string[]> FunctionArguments = new();
    readonly NpgsqlConnection pg;
    readonly NpgsqlTransaction transaction;

    public PgRunner(NpgsqlConnection pg, NpgsqlTransaction transaction)
    {
        this.pg = pg;
        this.transaction = transaction;
    }

    public async Task<List<ResultSet>> RunProcedureAsync(string procName, List<RpcParameter> parameters)
    {
        // The schema part of the name is dropped and the function is always looked up in the
        // public schema, so a procedure is found by its bare name only, whereas SQL Server
        // resolves the schema named in the call.
        var name = procName.Replace("[", "").Replace("]", "");
        name = name.Substring(name.LastIndexOf('.') + 1).ToLowerInvariant();
        if (name.Length > 63) name = name[..63]; // PostgreSQL keeps an identifier's first 63 characters
        var arguments = await ArgumentsAsync(name);
        using var command = new NpgsqlCommand { Connection = pg, Transaction = transaction };
        var named = new List<string>();
        foreach (var p in parameters)
        {
            var argument = p.Name.TrimStart('@').ToLowerInvariant();
            // A parameter that the function has no input argument for is skipped silently, whereas
            // SQL Server fails the call when the procedure has no parameter of that name.
            if (!arguments.Contains(argument)) continue;
            named.Add($"\"{argument}\" => ${named.Count + 1}"); // quoted: an argument may be a key word ("to")
            command.Parameters.Add(Parameter(null, p.Value));
        }
        command.CommandText = $"SELECT * FROM {name}({string.Join(", ", named)})";
        return await ReadAsync(command);
    }

    public async Task<List<ResultSet>> RunTextAsync(string sql, List<RpcParameter> parameters)
    {
        using var command = new NpgsqlCommand(SqlRewriter.Rewrite(sql), pg, transaction);
        foreach (var p in parameters) command.Parameters.Add(Parameter(p.Name.TrimStart('@'), p.Value));
        return await ReadAsync(command);
    }

    async Task<string[]> ArgumentsAsync(string name)
    {
        if (FunctionArguments.TryGetValue(name, out var cached)) return cached;
        using var command = new NpgsqlCommand(
            "SELECT p.proargnames, p.proargmodes::text[] FROM pg_proc p JOIN pg_namespace n ON n.oid = p.pronamespace " +
            "WHERE n.nspname = 'public' AND p.proname = $1", pg, transaction);
        command.Parameters.Add(new NpgsqlParameter { Value = name });
        using var reader = await command.ExecuteReaderAsync();
        if (!await reader.ReadAsync()) throw new InvalidOperationException($"Could not find stored procedure '{name}'.");
        var names = reader.IsDBNull(0) ? Array.Empty<string>() : reader.GetFieldValue<string[]>(0);
        var modes = reader.IsDBNull(1) ? null : reader.GetFieldValue<string[]>(1);
        var inputs = names.Where((n, i) => modes == null || modes[i] is "i" or "b").Select(n => n.ToLowerInvariant()).ToArray();
        return FunctionArguments[name] = inputs;
    }

    static NpgsqlParameter Parameter(string name, object value)
    {
        var p = new NpgsqlParameter { NpgsqlDbType = NpgsqlDbType.Unknown, Value = Text(value) ?? (object)DBNull.Value };
        if (name != null) p.ParameterName = name;
        return p;
    }

    /// <summary>The PostgreSQL text form of a value read from TDS, so that the server infers its type.</summary>
    static string Text(object value) => value switch
    {
        null => null,
        bool b => b ? "true" : "false",
        DateTime d => d.ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture),
        byte[] bytes => "\\x" + Convert.ToHexString(bytes),
        List<object[]> rows => "{" + string.Join(",", rows.Select(r => Element(r.Length == 1 ? Text(r[0]) : "(" + string.Join(",", r.Select(v => Element(Text(v)))) + ")"))) + "}",
        IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
        _ => value.ToString(),
    };

    static string Element(string text) => text == null ? "NULL" : "\"" + text.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";

    static async Task<List<ResultSet>> ReadAsync(NpgsqlCommand command)
    {
        var results = new List<ResultSet>();
        using var reader = await command.ExecuteReaderAsync();
        do
        {
            if (reader.FieldCount == 0) continue;
            if (reader.FieldCount == 1 && reader.GetDataTypeName(0) == "void") { while (await reader.ReadAsync()) { } continue; }
            var result = new ResultSet();
            for (var i = 0; i < reader.FieldCount; i++)
                result.Columns.Add(new Column { Name = reader.GetName(i), Kind = KindOf(reader.GetDataTypeName(i)) });
            while (await reader.ReadAsync())
            {
                var row = new object[reader.FieldCount];
                for (var i = 0; i < row.Length; i++)
                {
                    var value = reader.IsDBNull(i) ? null : reader.GetValue(i);
                    var column = result.Columns[i];
                    if (value is decimal d) column.Scale = Math.Max(column.Scale, d.Scale);
                    if (column.Kind == Kind.String && value != null && value is not string) value = Convert.ToString(value, CultureInfo.InvariantCulture);
                    if (value is string s && s.Length > 4000 || value is byte[] b && b.Length > 8000) column.Max = true;
                    row[i] = value;
                }
                result.Rows.Add(row);
            }
            results.Add(result);
        } while (await reader.NextResultAsync());
        if (results.Count == 0) results.Add(new ResultSet { RecordsAffected = Math.Max(reader.RecordsAffected, 0) });
        return results;
    }

    static Kind KindOf(string pgType) => pgType switch
    {
        "smallint" => Kind.Int16,
        "integer" => Kind.Int32,
        "bigint" => Kind.Int64,
        "boolean" => Kind.Bool,
        "numeric" or "money" => Kind.Decimal,
        "double precision" => Kind.Double,
        "real" => Kind.Single,
        "uuid" => Kind.Guid,
        "bytea" => Kind.Bytes,
        "date" or "timestamp without time zone" or "timestamp with time zone" => Kind.DateTime,
        "time without time zone" => Kind.Time,
        _ when pgType.StartsWith("numeric") => Kind.Decimal,
        _ when pgType.StartsWith("timestamp") => Kind.DateTime,
        _ => Kind.String,
    };
}

/// <summary>Rewrites the few T-SQL forms that SqlClient and Entity Framework 6 send into PostgreSQL.</summary>
public static class SqlRewriter
{
    public static string Rewrite(string sql)
    {
        // SET NOCOUNT is removed with no effect on the session, whereas SQL Server keeps the
        // setting for the connection.
        sql = Regex.Replace(sql, @"SET\s+NOCOUNT\s+(ON|OFF)\s*;?", "", RegexOptions.IgnoreCase);
        sql = Regex.Replace(sql, @"\[dbo\]\.|\bdbo\.", "", RegexOptions.IgnoreCase);
        // EF6 reads an insert's generated columns by their names, in their own case: "[Id]" is answered as "Id"
        sql = Regex.Replace(sql, @"(\bSELECT\s+)(.+?)(\s+FROM\s+\S+(?:\s+AS\s+\S+)?\s+WHERE\s+@@ROWCOUNT\b)", m => m.Groups[1].Value
            + Regex.Replace(m.Groups[2].Value, @"\[([^\]]+)\]\s*(?=,|$)", c => c.Value.TrimEnd() + " AS \"" + c.Groups[1].Value + "\"") + m.Groups[3].Value,
            RegexOptions.IgnoreCase | RegexOptions.Singleline);
        sql = Regex.Replace(sql, @"\[([^\]]+)\]", m => "\"" + m.Groups[1].Value.ToLowerInvariant() + "\"");
        sql = Regex.Replace(sql, @"\bN'", "'");
        sql = Regex.Replace(sql, @"\bCAST\s*\(\s*([01])\s+AS\s+bit\s*\)", m => m.Groups[1].Value == "1" ? "true" : "false", RegexOptions.IgnoreCase);
        sql = Regex.Replace(sql, @"\bSysDateTime\s*\(\s*\)", "LOCALTIMESTAMP", RegexOptions.IgnoreCase);
        // EF6 asks the server's edition before its first query: 3 (Enterprise; 5 would be Azure)
        sql = Regex.Replace(sql, @"\bSERVERPROPERTY\s*\(\s*'EngineEdition'\s*\)", "3", RegexOptions.IgnoreCase);
        // T-SQL COUNT is int (PostgreSQL's is bigint), COUNT_BIG is bigint
        sql = Regex.Replace(sql, @"\bCOUNT\s*\(([^()]*)\)(?!\s*OVER\b)", "CAST(COUNT($1) AS int)", RegexOptions.IgnoreCase);
        sql = Regex.Replace(sql, @"\bCOUNT_BIG\s*\(", "COUNT(", RegexOptions.IgnoreCase);
        sql = Regex.Replace(sql, @"\bSUM\s*\(", "tsql_sum(", RegexOptions.IgnoreCase);
        // EF6 inserts as "INSERT t(...) VALUES (...) SELECT id FROM t WHERE @@ROWCOUNT > 0 AND id = scope_identity()":
        // PostgreSQL's INSERT INTO ... RETURNING answers the generated columns
        var insert = Regex.Match(sql, @"^\s*INSERT\s+(?:INTO\s+)?(.*?)\s+SELECT\s+(.+?)\s+FROM\s+\S+(?:\s+AS\s+(\S+))?\s+WHERE\s+@@ROWCOUNT\s*>\s*0\s+AND\s+.+?=\s*scope_identity\s*\(\s*\)\s*;?\s*$",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);
        if (insert.Success)
        {
            var returning = insert.Groups[3].Success ? insert.Groups[2].Value.Replace(insert.Groups[3].Value + ".", "") : insert.Groups[2].Value;
            sql = "INSERT INTO " + insert.Groups[1].Value + " RETURNING " + returning;
        }
        else
            sql = Regex.Replace(sql, @"^\s*INSERT\s+(?!INTO\b)", "INSERT INTO ", RegexOptions.IgnoreCase);
        sql = Regex.Replace(sql, @"^\s*DELETE\s+(?!FROM\b)", "DELETE FROM ", RegexOptions.IgnoreCase);
        // TOP becomes LIMIT only when the whole text starts with SELECT TOP, so a TOP in a
        // subquery or in a later statement reaches PostgreSQL unchanged and fails there.
        var top = Regex.Match(sql, @"^\s*SELECT\s+TOP\s*\(?\s*(\d+)\s*\)?", RegexOptions.IgnoreCase);
        if (top.Success)
            sql = "SELECT " + sql.Substring(top.Length).TrimEnd().TrimEnd(';') + " LIMIT " + top.Groups[1].Value;
        return sql;
    }
}
