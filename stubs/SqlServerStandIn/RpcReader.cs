// Stand-in for SQL Server (not the product): reads an RPC request (procedure name and typed parameters).
using System.Numerics;
using System.Text;

namespace SqlServerStandIn;

public sealed class RpcParameter
{
    public string Name;
    public bool IsOutput;
    public Kind Kind;
    public int Scale;
    public bool Max;
    public object Value;
}

public sealed class RpcCall
{
    public string ProcName;
    public List<RpcParameter> Parameters = new();
}

public sealed class RpcReader
{
    static readonly DateTime SqlEpoch = new(1900, 1, 1);
    readonly byte[] data;
    int pos;

    RpcReader(byte[] data, int pos) { this.data = data; this.pos = pos; }

    public static RpcCall Read(byte[] payload)
    {
        // The ALL_HEADERS block, including any transaction descriptor, is skipped by its length.
        // SQL Server reads that descriptor to bind the request to a transaction, but here the
        // session's own open transaction is used.
        var r = new RpcReader(payload, BitConverter.ToInt32(payload, 0));
        var call = new RpcCall();
        var nameLength = r.UInt16();
        if (nameLength == 0xFFFF)
        {
            var id = r.UInt16();
            // Only special procedure ID 10 gets a name; any other ID becomes the text "procid N"
            // rather than a procedure, whereas SQL Server accepts a set of such IDs.
            call.ProcName = id == 10 ? "sp_executesql" : $"procid {id}";
        }
        else call.ProcName = r.Unicode(nameLength);
        r.UInt16(); // option flags
        // Reading stops at the first batch-flag byte, so only the first call of a multi-call RPC
        // request is read, whereas SQL Server runs each call in turn.
        while (r.pos < payload.Length && payload[r.pos] is not (0x80 or 0xFF or 0xFE))
        {
            var p = new RpcParameter { Name = r.Unicode(r.Byte()) };
            p.IsOutput = (r.Byte() & 0x01) != 0;
            var type = r.TypeInfo(p);
            p.Value = r.Value(type, p);
            call.Parameters.Add(p);
        }
        return call;
    }

    byte Byte() => data[pos++];
    ushort UInt16() { var v = BitConverter.ToUInt16(data, pos); pos += 2; return v; }
    int Int32() { var v = BitConverter.ToInt32(data, pos); pos += 4; return v; }
    byte[] Take(int n) { var b = data[pos..(pos + n)]; pos += n; return b; }
    string Unicode(int chars) => Encoding.Unicode.GetString(Take(chars * 2));

    sealed class TypeDesc
    {
        public byte Id;
        public int Length;
        public int Scale;
        public List<(TypeDesc type, RpcParameter column)> TableColumns;
    }

    TypeDesc TypeInfo(RpcParameter p)
    {
        var t = new TypeDesc { Id = Byte() };
        switch (t.Id)
        {
            case 0x30: case 0x32: t.Length = 1; break;
            case 0x34: t.Length = 2; break;
            case 0x38: case 0x3A: case 0x3B: case 0x7A: t.Length = 4; break;
            case 0x3C: case 0x3D: case 0x3E: case 0x7F: t.Length = 8; break;
            case 0x24: case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x25: case 0x2D: case 0x27: case 0x2F:
                t.Length = Byte();
                if (t.Id is 0x27 or 0x2F) Take(5);
                break;
            case 0x37: case 0x3F: case 0x6A: case 0x6C: t.Length = Byte(); Byte(); t.Scale = Byte(); break;
            case 0x28: break;
            case 0x29: case 0x2A: case 0x2B: t.Scale = Byte(); break;
            case 0xA5: case 0xAD: t.Length = UInt16(); break;
            case 0xA7: case 0xAF: case 0xE7: case 0xEF: t.Length = UInt16(); Take(5); break;
            case 0x22: case 0x23: case 0x63: t.Length = Int32(); if (t.Id != 0x22) Take(5); break; // image, text, ntext
            case 0xF1: if (Byte() != 0) { Unicode(Byte()); Unicode(Byte()); Unicode(UInt16()); } t.Length = 0xFFFF; break;
            case 0xF3: TableTypeInfo(t); break;
            // An unlisted type, such as sql_variant (0x62), throws here, whereas SQL Server
            // accepts it.
            default: throw new NotSupportedException($"parameter type 0x{t.Id:X2} is not supported by the stand-in");
        }
        p.Kind = t.Id switch
        {
            0x30 => Kind.Int8, 0x34 => Kind.Int16, 0x38 => Kind.Int32, 0x7F => Kind.Int64,
            0x26 => t.Length switch { 1 => Kind.Int8, 2 => Kind.Int16, 4 => Kind.Int32, _ => Kind.Int64 },
            0x32 or 0x68 => Kind.Bool,
            0x37 or 0x3F or 0x6A or 0x6C or 0x3C or 0x7A or 0x6E => Kind.Decimal,
            0x3B => Kind.Single, 0x3E => Kind.Double, 0x6D => t.Length == 4 ? Kind.Single : Kind.Double,
            0x3A or 0x3D or 0x6F or 0x28 or 0x29 or 0x2A or 0x2B => Kind.DateTime,
            0x24 => Kind.Guid,
            0x25 or 0x2D or 0xA5 or 0xAD or 0x22 => Kind.Bytes,
            _ => Kind.String,
        };
        p.Scale = t.Id is 0x3C or 0x7A or 0x6E ? 4 : t.Scale;
        p.Max = t.Length == 0xFFFF;
        return t;
    }

    void TableTypeInfo(TypeDesc t)
    {
        Unicode(Byte()); Unicode(Byte()); Unicode(Byte());
        var count = UInt16();
        t.TableColumns = new();
        if (count != 0xFFFF)
            for (var i = 0; i < count; i++)
            {
                Int32(); UInt16();
                var column = new RpcParameter();
                var type = TypeInfo(column);
                column.Name = Unicode(Byte());
                t.TableColumns.Add((type, column));
            }
        while (true)
        {
            var token = Byte();
            if (token == 0x00) break;
            var n = UInt16();
            Take(token == 0x10 ? n * 2 : n * 3);
        }
    }

    object Value(TypeDesc t, RpcParameter p)
    {
        if (t.Id == 0xF3)
        {
            var rows = new List<object[]>();
            while (Byte() == 0x01)
                rows.Add(t.TableColumns.Select(c => Value(c.type, c.column)).ToArray());
            return rows;
        }
        byte[] bytes;
        if (t.Length == 0xFFFF && t.Id is 0xA5 or 0xA7 or 0xE7 or 0xF1)
        {
            var total = BitConverter.ToUInt64(data, pos); pos += 8;
            if (total == ulong.MaxValue) return null;
            var ms = new MemoryStream();
            for (var n = Int32(); n != 0; n = Int32()) ms.Write(Take(n));
            bytes = ms.ToArray();
        }
        else if (t.Id is 0x22 or 0x23 or 0x63)
        {
            var n = Int32();
            if (n == -1) return null;
            bytes = Take(n);
        }
        else if (t.Id is 0xA5 or 0xA7 or 0xAD or 0xAF or 0xE7 or 0xEF)
        {
            var n = UInt16();
            if (n == 0xFFFF) return null;
            bytes = Take(n);
        }
        else if (t.Id is 0x30 or 0x32 or 0x34 or 0x38 or 0x3A or 0x3B or 0x7A or 0x3C or 0x3D or 0x3E or 0x7F)
            bytes = Take(t.Length);
        else
        {
            var n = Byte();
            if (n == 0) return null;
            bytes = Take(n);
        }
        return Decode(t, bytes);
    }

    static object Decode(TypeDesc t, byte[] b)
    {
        switch (t.Id)
        {
            case 0x30: case 0x34: case 0x38: case 0x7F: case 0x26:
                return b.Length switch { 1 => (long)b[0], 2 => BitConverter.ToInt16(b), 4 => BitConverter.ToInt32(b), _ => BitConverter.ToInt64(b) };
            case 0x32: case 0x68: return b[0] != 0;
            case 0x3B: return (double)BitConverter.ToSingle(b);
            case 0x3E: return BitConverter.ToDouble(b);
            case 0x6D: return b.Length == 4 ? BitConverter.ToSingle(b) : BitConverter.ToDouble(b);
            case 0x3C: case 0x7A: case 0x6E:
            {
                var raw = b.Length == 4 ? BitConverter.ToInt32(b) : ((long)BitConverter.ToInt32(b) << 32) | BitConverter.ToUInt32(b, 4);
                return raw / 10000m;
            }
            case 0x37: case 0x3F: case 0x6A: case 0x6C:
            {
                var magnitude = new BigInteger(b.AsSpan(1), isUnsigned: true);
                var value = (decimal)magnitude / (decimal)Math.Pow(10, t.Scale);
                return b[0] == 0 ? -value : value;
            }
            case 0x3A: return SqlEpoch.AddDays(BitConverter.ToUInt16(b)).AddMinutes(BitConverter.ToUInt16(b, 2));
            case 0x3D: case 0x6F:
                if (b.Length == 4) return SqlEpoch.AddDays(BitConverter.ToUInt16(b)).AddMinutes(BitConverter.ToUInt16(b, 2));
                return SqlEpoch.AddDays(BitConverter.ToInt32(b)).AddMilliseconds(BitConverter.ToUInt32(b, 4) / 0.3);
            case 0x28: return DateFrom(b, 0);
            case 0x29: return new DateTime(TimeTicks(b, b.Length, t.Scale));
            case 0x2A: return DateFrom(b, b.Length - 3).AddTicks(TimeTicks(b, b.Length - 3, t.Scale));
            case 0x2B: return DateFrom(b, b.Length - 5).AddTicks(TimeTicks(b, b.Length - 5, t.Scale));
            case 0x24: return new Guid(b);
            case 0x25: case 0x2D: case 0xA5: case 0xAD: case 0x22: return b;
            case 0xE7: case 0xEF: case 0xF1: case 0x63: return Encoding.Unicode.GetString(b);
            // Non-Unicode text is decoded as Latin-1 whatever collation the skipped bytes named,
            // whereas SQL Server uses the collation's code page.
            default: return Encoding.Latin1.GetString(b);
        }
    }

    static DateTime DateFrom(byte[] b, int offset) => DateTime.MinValue.AddDays(b[offset] | (b[offset + 1] << 8) | (b[offset + 2] << 16));

    static long TimeTicks(byte[] b, int length, int scale)
    {
        long units = 0;
        for (var i = length - 1; i >= 0; i--) units = (units << 8) | b[i];
        for (var s = scale; s < 7; s++) units *= 10;
        return units;
    }
}
