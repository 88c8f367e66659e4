// Stand-in for SQL Server (not the product): one TDS client connection, served over one PostgreSQL connection.
using System.Net.Sockets;
using System.Text;
using Npgsql;

namespace SqlServerStandIn;

public sealed class TdsSession
{
    const byte SqlBatch = 0x01, Rpc = 0x03, Attention = 0x06, TransactionManager = 0x0E, Login7 = 0x10, PreLogin = 0x12;
    const int PacketSize = 4096;

    readonly NetworkStream stream;
    readonly string pgConnectionString;
    NpgsqlConnection pg;
    NpgsqlTransaction transaction;
    byte packetId;

    public TdsSession(TcpClient client, string pgConnectionString)
    {
        stream = client.GetStream();
        this.pgConnectionString = pgConnectionString;
    }

    public async Task RunAsync()
    {
        try
        {
            while (true)
            {
                var (type, payload) = await ReadMessageAsync();
                if (type == 0) return;
                var response = new TdsWriter();
                switch (type)
                {
                    case PreLogin: WritePreLoginResponse(response); break;
                    case Login7: await LoginAsync(response); break;
                    case SqlBatch: await RunBatchAsync(payload, response); break;
                    case Rpc: await RunRpcAsync(payload, response); break;
                    case TransactionManager: await RunTransactionRequestAsync(payload, response); break;
                    // Attention is answered with a DONE carrying the attention flag and cancels
                    // nothing, since each request has already run to its end before the next
                    // message is read. SQL Server cancels the running request.
                    case Attention: response.Done(TdsWriter.DoneToken, 0x20, 0); break;
                    default: response.Error($"TDS packet type {type} is not supported by the stand-in"); response.Done(TdsWriter.DoneToken, 0x02, 0); break;
                }
                await WriteMessageAsync(response.ToArray());
            }
        }
        finally
        {
            if (pg != null) await pg.DisposeAsync();
        }
    }

    async Task<(byte type, byte[] payload)> ReadMessageAsync()
    {
        var message = new MemoryStream();
        byte type = 0;
        var header = new byte[8];
        while (true)
        {
            if (!await ReadExactAsync(header)) return (0, null);
            type = header[0];
            var length = (header[2] << 8) | header[3];
            var body = new byte[length - 8];
            if (!await ReadExactAsync(body)) return (0, null);
            message.Write(body);
            if ((header[1] & 0x01) != 0) return (type, message.ToArray());
        }
    }

    async Task<bool> ReadExactAsync(byte[] buffer)
    {
        var read = 0;
        while (read < buffer.Length)
        {
            var n = await stream.ReadAsync(buffer.AsMemory(read));
            if (n == 0) return false;
            read += n;
        }
        return true;
    }

    async Task WriteMessageAsync(byte[] data)
    {
        var offset = 0;
        do
        {
            var chunk = Math.Min(PacketSize - 8, data.Length - offset);
            var last = offset + chunk >= data.Length;
            var packet = new byte[chunk + 8];
            packet[0] = 0x04;
            packet[1] = (byte)(last ? 0x01 : 0x00);
            packet[2] = (byte)((chunk + 8) >> 8);
            packet[3] = (byte)(chunk + 8);
            // Bytes 4 and 5 carry the SPID, fixed here at 0x33 for every session, whereas SQL
            // Server writes the session's own ID.
            packet[5] = 0x33;
            packet[6] = ++packetId;
            Buffer.BlockCopy(data, offset, packet, 8, chunk);
            await stream.WriteAsync(packet);
            offset += chunk;
        } while (offset < data.Length);
        await stream.FlushAsync();
    }

    static void WritePreLoginResponse(TdsWriter w)
    {
        // options: VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS, terminator
        byte[] data = { 0x0F, 0x00, 0x07, 0xD0, 0x00, 0x00, 0x02, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };
        var options = new (byte token, int length)[] { (0, 6), (1, 1), (2, 1), (3, 4), (4, 1) };
        var offset = options.Length * 5 + 1;
        foreach (var (token, length) in options)
        {
            w.Byte(token); w.UInt16BE((ushort)offset); w.UInt16BE((ushort)length);
            offset += length;
        }
        w.Byte(0xFF);
        w.Bytes(data[..6]); w.Byte(data[6]); w.Byte(0); w.Bytes(new byte[4]); w.Byte(0);
    }

    async Task LoginAsync(TdsWriter w)
    {
        // The login record is not parsed: user, password and requested database are ignored and
        // every login succeeds, unlike SQL Server, which checks credentials.
        pg = new NpgsqlConnection(pgConnectionString);
        await pg.OpenAsync();
        w.EnvChange(1, "solranex", "master");
        w.EnvChangeCollation();
        w.EnvChange(4, PacketSize.ToString(), PacketSize.ToString());
        w.LoginAck();
        w.Done(TdsWriter.DoneToken, 0, 0);
    }

    async Task RunBatchAsync(byte[] payload, TdsWriter w)
    {
        var headers = BitConverter.ToInt32(payload, 0);
        var sql = Encoding.Unicode.GetString(payload, headers, payload.Length - headers);
        try
        {
            var results = await new PgRunner(pg, transaction).RunTextAsync(sql, new List<RpcParameter>());
            foreach (var result in results) w.Result(result, TdsWriter.DoneToken, true);
            w.Done(TdsWriter.DoneToken, 0, 0);
        }
        catch (Exception e)
        {
            w.Error(e.Message);
            w.Done(TdsWriter.DoneToken, 0x02, 0);
        }
    }

    async Task RunRpcAsync(byte[] payload, TdsWriter w)
    {
        var call = RpcReader.Read(payload);
        try
        {
            var runner = new PgRunner(pg, transaction);
            var results = call.ProcName == "sp_executesql"
                ? await runner.RunTextAsync((string)call.Parameters[0].Value, call.Parameters.Skip(2).ToList())
                : await runner.RunProcedureAsync(call.ProcName, call.Parameters);
            foreach (var result in results) w.Result(result, TdsWriter.DoneInProcToken, false);
            // The return status is always 0, and output parameters come from a same-named column
            // of the first non-empty result set or else echo their input. SQL Server instead
            // returns the procedure's own status and output values.
            w.ReturnStatus(0);
            var first = results.FirstOrDefault(r => r.Rows.Count > 0);
            for (var i = 0; i < call.Parameters.Count; i++)
            {
                var p = call.Parameters[i];
                if (!p.IsOutput) continue;
                w.ReturnValue((ushort)i, p, OutputValue(p, first));
            }
            w.Done(TdsWriter.DoneProcToken, 0, 0);
        }
        catch (Exception e)
        {
            Console.WriteLine($"{call.ProcName} failed: {e.Message}\n{(call.ProcName == "sp_executesql" ? call.Parameters[0].Value : "")}");
            w.Error(e is PostgresException pe ? pe.MessageText : e.Message);
            w.Done(TdsWriter.DoneProcToken, 0x02, 0);
        }
    }

    static object OutputValue(RpcParameter p, ResultSet first)
    {
        var name = p.Name.TrimStart('@');
        if (first == null) return p.Value;
        var index = first.Columns.FindIndex(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
        return index < 0 ? p.Value : first.Rows[0][index];
    }

    async Task RunTransactionRequestAsync(byte[] payload, TdsWriter w)
    {
        var headers = BitConverter.ToInt32(payload, 0);
        var request = BitConverter.ToUInt16(payload, headers);
        var descriptor = BitConverter.GetBytes(1L);
        switch (request)
        {
            case 5: // begin
                transaction = await pg.BeginTransactionAsync();
                w.EnvChangeBytes(8, descriptor, Array.Empty<byte>());
                break;
            case 7: // commit
                if (transaction != null) await transaction.CommitAsync();
                transaction = null;
                w.EnvChangeBytes(9, Array.Empty<byte>(), descriptor);
                break;
            case 8: // rollback
                if (transaction != null) await transaction.RollbackAsync();
                transaction = null;
                w.EnvChangeBytes(10, Array.Empty<byte>(), descriptor);
                break;
            default:
                w.Error("distributed transactions are not supported by the stand-in");
                w.Done(TdsWriter.DoneToken, 0x02, 0);
                return;
        }
        w.Done(TdsWriter.DoneToken, 0, 0);
    }
}
