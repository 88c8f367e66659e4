// Stand-in for SQL Server (not the product): writes the TDS tokens of a response.
using System.Numerics;
using System.Text;

namespace SqlServerStandIn;

public enum Kind { Int8, Int16, Int32, Int64, Bool, Decimal, Double, Single, DateTime, Guid, Bytes, String, Time }

public sealed class Column
{
    public string Name;
    public Kind Kind;
    public int Scale;
    public bool Max;
}

public sealed class ResultSet
{
    public List<Column> Columns = new();
    public List<object[]> Rows = new();
    public long RecordsAffected;
}

public sealed class TdsWriter
{
    public const byte DoneToken = 0xFD, DoneProcToken = 0xFE, DoneInProcToken = 0xFF;
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    static readonly DateTime SqlEpoch = new(1900, 1, 1);

    readonly MemoryStream buffer = new();

    public byte[] ToArray() => buffer.ToArray();
    public void Byte(byte b) => buffer.WriteByte(b);
    public void Bytes(byte[] b) => buffer.Write(b);
    public void UInt16(ushort v) => Bytes(BitConverter.GetBytes(v));
    public void UInt16BE(ushort v) { Byte((byte)(v >> 8)); Byte((byte)v); }
    public void Int32(int v) => Bytes(BitConverter.GetBytes(v));
    public void Int64(long v) => Bytes(BitConverter.GetBytes(v));

    void BVarChar(string s) { Byte((byte)s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
    void UsVarChar(string s) { UInt16((ushort)s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

    /// <summary>Writes a token whose body is preceded by its USHORT length.</summary>
    void Token(byte token, Action<TdsWriter> body)
    {
        var inner = new TdsWriter();
        body(inner);
        var bytes = inner.ToArray();
        Byte(token); UInt16((ushort)bytes.Length); Bytes(bytes);
    }

    public void EnvChange(byte type, string newValue, string oldValue) =>
        Token(0xE3, t => { t.Byte(type); t.BVarChar(newValue); t.BVarChar(oldValue); });

    public void EnvChangeBytes(byte type, byte[] newValue, byte[] oldValue) =>
        Token(0xE3, t => { t.Byte(type); t.Byte((byte)newValue.Length); t.Bytes(newValue); t.Byte((byte)oldValue.Length); t.Bytes(oldValue); });

    public void EnvChangeCollation() => EnvChangeBytes(7, Collation, Array.Empty<byte>());

    public void LoginAck() => Token(0xAD, t =>
    {
        t.Byte(1);
        t.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
        t.BVarChar("Microsoft SQL Server");
        t.Bytes(new byte[] { 15, 0, 0x07, 0xD0 });
    });

    public void Error(string message) => Token(0xAA, t =>
    {
        t.Int32(50000); t.Byte(1); t.Byte(16);
        t.UsVarChar(message.Length > 4000 ? message[..4000] : message);
        t.BVarChar("SOLRANEX"); t.BVarChar(""); t.Int32(1);
    });

    // command: SqlClient adds the count to the rows affected only when it is not 0xC1 (SELECT).
    public void Done(byte token, ushort status, long count, ushort command = 0xC1)
    {
        Byte(token); UInt16(status); UInt16(command); Int64(count);
    }

    public void ReturnStatus(int value) { Byte(0x79); Int32(value); }

    public void Result(ResultSet result, byte doneToken, bool batch)
    {
        if (result.Columns.Count > 0)
        {
            Byte(0x81);
            UInt16((ushort)result.Columns.Count);
            foreach (var c in result.Columns)
            {
                Int32(0); UInt16(0x0001);
                TypeInfo(c);
                BVarChar(c.Name);
            }
            foreach (var row in result.Rows)
            {
                Byte(0xD1);
                for (var i = 0; i < row.Length; i++) Value(result.Columns[i], row[i]);
            }
        }
        var count = result.Columns.Count > 0 ? result.Rows.Count : result.RecordsAffected;
        // a procedure's rows and a statement's changes are rows affected; a batch query's rows are not
        Done(doneToken, 0x11, count, batch && result.Columns.Count > 0 ? (ushort)0xC1 : (ushort)0xC5);
    }

    public void ReturnValue(ushort ordinal, RpcParameter p, object value)
    {
        var column = new Column { Name = p.Name, Kind = p.Kind, Scale = p.Scale, Max = p.Max };
        if (column.Kind == Kind.Decimal && value is decimal d) column.Scale = Math.Max(column.Scale, d.Scale);
        Byte(0xAC); UInt16(ordinal); BVarChar(p.Name); Byte(0x01); Int32(0); UInt16(0x0001);
        TypeInfo(column);
        Value(column, value);
    }

    void TypeInfo(Column c)
    {
        switch (c.Kind)
        {
            case Kind.Int8: Byte(0x26); Byte(1); break;
            case Kind.Int16: Byte(0x26); Byte(2); break;
            case Kind.Int32: Byte(0x26); Byte(4); break;
            case Kind.Int64: Byte(0x26); Byte(8); break;
            case Kind.Bool: Byte(0x68); Byte(1); break;
            case Kind.Decimal: Byte(0x6A); Byte(17); Byte(38); Byte((byte)c.Scale); break;
            case Kind.Double: Byte(0x6D); Byte(8); break;
            case Kind.Single: Byte(0x6D); Byte(4); break;
            case Kind.DateTime: Byte(0x6F); Byte(8); break;
            case Kind.Time: Byte(0x29); Byte(7); break;
            case Kind.Guid: Byte(0x24); Byte(16); break;
            case Kind.Bytes: Byte(0xA5); UInt16(c.Max ? (ushort)0xFFFF : (ushort)8000); break;
            default: Byte(0xE7); UInt16(c.Max ? (ushort)0xFFFF : (ushort)8000); Bytes(Collation); break;
        }
    }

    void Value(Column c, object value)
    {
        if (value == null || value is DBNull)
        {
            if (c.Kind is Kind.String or Kind.Bytes)
            {
                if (c.Max) Int64(-1); else UInt16(0xFFFF);
            }
            else Byte(0);
            return;
        }
        switch (c.Kind)
        {
            case Kind.Int8: Byte(1); Byte(Convert.ToByte(value)); break;
            case Kind.Int16: Byte(2); Bytes(BitConverter.GetBytes(Convert.ToInt16(value))); break;
            case Kind.Int32: Byte(4); Int32(Convert.ToInt32(value)); break;
            case Kind.Int64: Byte(8); Int64(Convert.ToInt64(value)); break;
            case Kind.Bool: Byte(1); Byte(Convert.ToBoolean(value) ? (byte)1 : (byte)0); break;
            case Kind.Double: Byte(8); Bytes(BitConverter.GetBytes(Convert.ToDouble(value))); break;
            case Kind.Single: Byte(4); Bytes(BitConverter.GetBytes(Convert.ToSingle(value))); break;
            case Kind.Guid: Byte(16); Bytes((value is Guid g ? g : Guid.Parse(value.ToString())).ToByteArray()); break;
            case Kind.Decimal:
            {
                var d = Convert.ToDecimal(value);
                var scaled = BigInteger.Parse(Math.Abs(d).ToString("F" + c.Scale, System.Globalization.CultureInfo.InvariantCulture).Replace(".", ""));
                var magnitude = new byte[16];
                var raw = scaled.ToByteArray();
                Array.Copy(raw, magnitude, Math.Min(raw.Length, 16));
                Byte(17); Byte(d < 0 ? (byte)0 : (byte)1); Bytes(magnitude);
                break;
            }
            case Kind.DateTime:
            {
                var t = value is DateTimeOffset o ? o.UtcDateTime : Convert.ToDateTime(value);
                var days = (int)(t.Date - SqlEpoch).TotalDays;
                var ticks = (uint)Math.Round((t - t.Date).TotalMilliseconds * 0.3);
                Byte(8); Int32(days); Bytes(BitConverter.GetBytes(ticks));
                break;
            }
            case Kind.Time: Byte(5); Bytes(BitConverter.GetBytes(value is TimeOnly time ? time.Ticks : ((TimeSpan)value).Ticks)[..5]); break;
            case Kind.Bytes: Long(c, (byte[])value); break;
            default: Long(c, Encoding.Unicode.GetBytes(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture))); break;
        }
    }

    void Long(Column c, byte[] data)
    {
        if (!c.Max) { UInt16((ushort)data.Length); Bytes(data); return; }
        Int64(data.Length);
        if (data.Length > 0) { Int32(data.Length); Bytes(data); }
        Int32(0);
    }
}
