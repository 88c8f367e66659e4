// Stand-in for SQL Server (not the product): listens on 127.0.0.1 and speaks enough TDS for SqlClient,
// running each stored-procedure call as the PostgreSQL function of the same name.
// Usage: SqlServerStandIn <port> "<Npgsql connection string>"
using System.Net;
using System.Net.Sockets;
using SqlServerStandIn;

var port = args.Length > 0 ? int.Parse(args[0]) : 14330;
var pg = args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("STANDIN_PG")
    ?? "Host=127.0.0.1;Port=5432;Username=solranex;Password=solranex;Database=solranex";
// T-SQL's SUM keeps its argument's integer type (PostgreSQL's widens it): the rewritten SQL text calls tsql_sum
await using (var setup = new Npgsql.NpgsqlConnection(pg))
{
    await setup.OpenAsync();
    foreach (var (type, step) in new[] { ("int4", "int4pl"), ("int8", "int8pl"), ("numeric", "numeric_add"), ("float8", "float8pl") })
        await new Npgsql.NpgsqlCommand($"CREATE OR REPLACE AGGREGATE tsql_sum({type}) (SFUNC = {step}, STYPE = {type})", setup).ExecuteNonQueryAsync();
    // a bit column compared with 1 or 0 (Entity Framework's "IsDeleted <> 1"): boolean = and <> integer
    foreach (var (name, op) in new[] { ("eq", "="), ("ne", "<>") })
        await new Npgsql.NpgsqlCommand($"CREATE OR REPLACE FUNCTION tsql_bit_{name}(boolean, integer) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT $1 {op} ($2 <> 0)'; "
            + $"CREATE OR REPLACE FUNCTION tsql_bit_{name}(integer, boolean) RETURNS boolean LANGUAGE sql IMMUTABLE AS 'SELECT ($1 <> 0) {op} $2'; "
            + $"DO $$ BEGIN CREATE OPERATOR {op} (LEFTARG = boolean, RIGHTARG = integer, FUNCTION = tsql_bit_{name}); "
            + $"CREATE OPERATOR {op} (LEFTARG = integer, RIGHTARG = boolean, FUNCTION = tsql_bit_{name}); EXCEPTION WHEN duplicate_function THEN NULL; END $$", setup).ExecuteNonQueryAsync();
}
var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{port}");
while (true)
{
    var client = await listener.AcceptTcpClientAsync();
    _ = Task.Run(async () =>
    {
        try { await new TdsSession(client, pg).RunAsync(); }
        catch (Exception e) { Console.Error.WriteLine($"session ended: {e.Message}"); }
        finally { client.Dispose(); }
    });
}
