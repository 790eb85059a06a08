// Stand-in for Microsoft SQL Server: TDS 7.4 packets, tokens and data types (the part SqlClient uses).
using System.Buffers.Binary;
using System.Globalization;
using System.Numerics;
using System.Text;

/// <summary>A column type as sent in COLMETADATA.</summary>
sealed class ColType
{
    public byte Tds;        // TDS type byte (INTN, NVARCHAR ...)
    public int Len;         // fixed length, or max bytes; -1 = MAX (PLP)
    public byte Prec, Scale;
    public static ColType Int(int len) => new ColType { Tds = 0x26, Len = len };
    public static readonly ColType Bit = new() { Tds = 0x68, Len = 1 }, DateTime = new() { Tds = 0x6F, Len = 8 },
        Float = new() { Tds = 0x6D, Len = 8 }, Money = new() { Tds = 0x6E, Len = 8 }, Guid = new() { Tds = 0x24, Len = 16 };
    public static ColType Dec(int p, int s) => new ColType { Tds = 0x6C, Prec = (byte)p, Scale = (byte)s, Len = p <= 9 ? 5 : p <= 19 ? 9 : p <= 28 ? 13 : 17 };
    public static ColType NVarChar(int chars) => new ColType { Tds = 0xE7, Len = chars < 0 || chars > 4000 ? -1 : Math.Max(chars, 1) * 2 };
    public static ColType VarBinary(int len) => new ColType { Tds = 0xA5, Len = len < 0 || len > 8000 ? -1 : Math.Max(len, 1) };
}

/// <summary>Builds a server response: tokens in a buffer, sent as packets.</summary>
sealed class TdsOut
{
    public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // SQL_Latin1_General_CP1_CI_AS
    readonly MemoryStream ms = new();
    int lastDone = -1;
    public int Length => (int)ms.Length;
    public void B(byte b) => ms.WriteByte(b);
    public void U16(int v) { B((byte)v); B((byte)(v >> 8)); }
    public void I32(int v) { Span<byte> b = stackalloc byte[4]; BinaryPrimitives.WriteInt32LittleEndian(b, v); ms.Write(b); }
    public void I64(long v) { Span<byte> b = stackalloc byte[8]; BinaryPrimitives.WriteInt64LittleEndian(b, v); ms.Write(b); }
    public void Bytes(byte[] b) => ms.Write(b);
    public void BVarChar(string s) { B((byte)s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

    public void EnvChange(byte type, byte[] nv, byte[] ov)
    {
        B(0xE3); U16(3 + nv.Length + ov.Length); B(type);
        B((byte)(type is 1 or 2 or 4 ? nv.Length / 2 : nv.Length)); Bytes(nv);
        B((byte)(type is 1 or 2 or 4 ? ov.Length / 2 : ov.Length)); Bytes(ov);
    }
    public void EnvChange(byte type, string nv, string ov) => EnvChange(type, Encoding.Unicode.GetBytes(nv), Encoding.Unicode.GetBytes(ov));

    public void LoginAck(string prog)
    {
        B(0xAD); U16(1 + 4 + 1 + prog.Length * 2 + 4);
        B(1); Bytes(new byte[] { 0x74, 0, 0, 4 }); BVarChar(prog); Bytes(new byte[] { 12, 0, 0x0F, 0xA0 });
    }

    public void Error(int number, int state, int cls, string msg, string server)
    {
        B(0xAA); U16(4 + 1 + 1 + 2 + msg.Length * 2 + 1 + server.Length * 2 + 1 + 4);
        I32(number); B((byte)state); B((byte)cls); U16(msg.Length); Bytes(Encoding.Unicode.GetBytes(msg));
        BVarChar(server); B(0); I32(1);
    }

    /// <summary>DONE (0xFD), DONEPROC (0xFE), DONEINPROC (0xFF). Status: 1 more, 2 error, 0x10 count, 0x20 attention.</summary>
    public void Done(byte token, int status, int curCmd, long rows)
    {
        lastDone = Length; B(token); U16(status | 1); U16(curCmd); I64(rows);
    }
    public void ReturnStatus(int v) { B(0x79); I32(v); }

    /// <summary>The last DONE sent becomes the final one (MORE bit cleared).</summary>
    public byte[] Finish()
    {
        var a = ms.ToArray();
        if (lastDone >= 0) a[lastDone + 1] &= 0xFE;
        return a;
    }

    public void ColMetadata(IList<(string name, ColType t)> cols)
    {
        B(0x81); U16(cols.Count);
        foreach (var (name, t) in cols)
        {
            I32(0); U16(0x0001 | 0x0008);   // user type; nullable, updatable
            B(t.Tds);
            switch (t.Tds)
            {
                case 0xE7: U16(t.Len < 0 ? 0xFFFF : t.Len); Bytes(Collation); break;
                case 0xA5: U16(t.Len < 0 ? 0xFFFF : t.Len); break;
                case 0x6C: B((byte)t.Len); B(t.Prec); B(t.Scale); break;
                default: B((byte)t.Len); break;
            }
            BVarChar(name);
        }
    }

    public void Row(ColType[] types, object[] vals)
    {
        B(0xD1);
        for (int i = 0; i < types.Length; i++) Value(types[i], vals[i]);
    }

    void Value(ColType t, object v)
    {
        bool isNull = v == null || v is DBNull;
        if (t.Len < 0) { Plp(isNull ? null : t.Tds == 0xE7 ? Encoding.Unicode.GetBytes((string)v) : (byte[])v); return; }
        if (t.Tds is 0xE7 or 0xA5)
        {
            if (isNull) { U16(0xFFFF); return; }
            var b = t.Tds == 0xE7 ? Encoding.Unicode.GetBytes((string)v) : (byte[])v;
            U16(b.Length); Bytes(b); return;
        }
        if (isNull) { B(0); return; }
        B((byte)t.Len);
        switch (t.Tds)
        {
            case 0x26:
                long l = (long)v;
                for (int i = 0; i < t.Len; i++) B((byte)(l >> (8 * i)));
                break;
            case 0x68: B((bool)v ? (byte)1 : (byte)0); break;
            case 0x6D: I64(BitConverter.DoubleToInt64Bits((double)v)); break;
            case 0x6E: long m = (long)decimal.Round((decimal)v * 10000m); I32((int)(m >> 32)); I32((int)m); break;
            case 0x24: Bytes(((Guid)v).ToByteArray()); break;
            case 0x6F:
                var dt = (DateTime)v;
                int days = (dt.Date - new DateTime(1900, 1, 1)).Days;
                long ticks = (long)Math.Round(dt.TimeOfDay.Ticks / 10000m * 0.3m);
                if (ticks >= 300L * 86400) { days++; ticks = 0; }
                I32(days); I32((int)ticks);
                break;
            case 0x6C:
                var d = (decimal)v;
                var mag = new BigInteger(decimal.Round(Math.Abs(d) * (decimal)Math.Pow(10, t.Scale)));
                B(d < 0 ? (byte)0 : (byte)1);
                var mb = mag.ToByteArray(isUnsigned: true, isBigEndian: false);
                for (int i = 0; i < t.Len - 1; i++) B(i < mb.Length ? mb[i] : (byte)0);
                break;
        }
    }

    void Plp(byte[] b)
    {
        if (b == null) { I64(-1); return; }
        I64(b.Length);
        for (int off = 0; off < b.Length; off += 8000)
        {
            int n = Math.Min(8000, b.Length - off);
            I32(n); ms.Write(b, off, n);
        }
        I32(0);
    }

    /// <summary>Sends a message split into packets of the agreed size.</summary>
    public static void Send(Stream s, byte type, byte[] data, int packetSize)
    {
        int chunk = packetSize - 8, off = 0;
        byte id = 1;
        do
        {
            int n = Math.Min(chunk, data.Length - off);
            bool last = off + n >= data.Length;
            var pkt = new byte[n + 8];
            pkt[0] = type; pkt[1] = (byte)(last ? 1 : 0);
            BinaryPrimitives.WriteUInt16BigEndian(pkt.AsSpan(2), (ushort)(n + 8));
            pkt[6] = id++;
            Array.Copy(data, off, pkt, 8, n);
            s.Write(pkt);
            off += n;
        } while (off < data.Length);
        s.Flush();
    }
}

/// <summary>Reads a client message payload.</summary>
sealed class TdsIn
{
    readonly byte[] b;
    public int Pos;
    public TdsIn(byte[] data, int pos = 0) { b = data; Pos = pos; }
    public bool More => Pos < b.Length;
    public byte B() => b[Pos++];
    public int U16() { int v = BinaryPrimitives.ReadUInt16LittleEndian(b.AsSpan(Pos)); Pos += 2; return v; }
    public int I32() { int v = BinaryPrimitives.ReadInt32LittleEndian(b.AsSpan(Pos)); Pos += 4; return v; }
    public long I64() { long v = BinaryPrimitives.ReadInt64LittleEndian(b.AsSpan(Pos)); Pos += 8; return v; }
    public byte[] Take(int n) { var r = b.AsSpan(Pos, n).ToArray(); Pos += n; return r; }
    public string UStr(int chars) => Encoding.Unicode.GetString(Take(chars * 2));
    public string BVarChar() => UStr(B());

    /// <summary>Reads one client message (all its packets): type, status of its first packet, payload.</summary>
    public static (int type, int status, byte[] data) ReadMessage(Stream s)
    {
        var ms = new MemoryStream();
        int type = -1, status0 = 0;
        var hdr = new byte[8];
        while (true)
        {
            if (!ReadFull(s, hdr, 8)) return (-1, 0, null);
            if (type < 0) { type = hdr[0]; status0 = hdr[1]; }
            int len = BinaryPrimitives.ReadUInt16BigEndian(hdr.AsSpan(2)) - 8;
            var body = new byte[len];
            if (!ReadFull(s, body, len)) return (-1, 0, null);
            ms.Write(body);
            if ((hdr[1] & 1) != 0) return (type, status0, ms.ToArray());
        }
    }
    static bool ReadFull(Stream s, byte[] buf, int n)
    {
        int got = 0;
        while (got < n) { int r = s.Read(buf, got, n - got); if (r <= 0) return false; got += r; }
        return true;
    }

    /// <summary>Skips ALL_HEADERS at the start of SQL batch, RPC and transaction-manager requests.</summary>
    public void SkipAllHeaders() { int total = BinaryPrimitives.ReadInt32LittleEndian(b.AsSpan(Pos)); Pos += total; }

    static readonly Dictionary<byte, int> Fixed = new()
    { [0x1F] = 0, [0x30] = 1, [0x32] = 1, [0x34] = 2, [0x38] = 4, [0x3A] = 4, [0x3B] = 4, [0x3C] = 8, [0x3D] = 8, [0x3E] = 8, [0x7A] = 4, [0x7F] = 8 };

    /// <summary>Reads one typed RPC parameter value (TYPE_INFO then data) as a .NET value (null for NULL).</summary>
    public object TypedValue()
    {
        byte t = B();
        if (Fixed.TryGetValue(t, out int flen)) return flen == 0 ? null : Scalar(t, Take(flen));
        switch (t)
        {
            case 0x24: case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F:
                B(); { int n = B(); return n == 0 ? null : Scalar(t, Take(n)); }
            case 0x6A: case 0x6C:
                { B(); B(); int scale = B(); int n = B(); if (n == 0) return null; var raw = Take(n);
                  var mag = new BigInteger(raw.AsSpan(1), isUnsigned: true);
                  var d = (decimal)mag / (decimal)BigInteger.Pow(10, scale);
                  return raw[0] == 0 ? -d : d; }
            case 0x28:
                { int n = B(); return n == 0 ? null : Date(Take(3), 0); }
            case 0x29: case 0x2A: case 0x2B:
                {
                    int scale = B(), n = B(); if (n == 0) return null; var raw = Take(n);
                    int tl = scale <= 2 ? 3 : scale <= 4 ? 4 : 5;
                    long tv = 0; for (int i = tl - 1; i >= 0; i--) tv = tv * 256 + raw[i];
                    long ticks = tv * (long)Math.Pow(10, 7 - scale);
                    if (t == 0x29) return new DateTime(ticks);
                    var dt = Date(raw.AsSpan(tl, 3).ToArray(), ticks);
                    return t == 0x2B ? dt.AddMinutes(BinaryPrimitives.ReadInt16LittleEndian(raw.AsSpan(tl + 3))) : dt;
                }
            case 0xA5: case 0xA7: case 0xAD: case 0xAF: case 0xE7: case 0xEF:
                {
                    int max = U16(); if (t is 0xA7 or 0xAF or 0xE7 or 0xEF) Take(5);
                    byte[] data;
                    if (max == 0xFFFF) data = ReadPlp();
                    else { int n = U16(); data = n == 0xFFFF ? null : Take(n); }
                    return data == null ? null : Chars(t, data);
                }
            case 0x22: case 0x23: case 0x63:
                {
                    I32(); if (t != 0x22) Take(5);
                    int n = I32(); if (n == -1) return null;
                    return Chars(t, Take(n));
                }
            default: throw new NotSupportedException($"parameter type 0x{t:X2}");
        }
    }

    static object Chars(byte t, byte[] data) => t switch
    {
        0xE7 or 0xEF or 0x63 => Encoding.Unicode.GetString(data),
        0xA7 or 0xAF or 0x23 => Encoding.Latin1.GetString(data),
        _ => data
    };

    byte[] ReadPlp()
    {
        long total = I64(); if (total == -1) return null;
        var ms = new MemoryStream();
        for (int n; (n = I32()) != 0;) ms.Write(Take(n));
        return ms.ToArray();
    }

    static DateTime Date(byte[] d, long ticks) => new DateTime(1, 1, 1).AddDays(d[0] | d[1] << 8 | d[2] << 16).AddTicks(ticks);

    static object Scalar(byte t, byte[] v)
    {
        switch (t)
        {
            case 0x30: case 0x32: case 0x34: case 0x38: case 0x7F: case 0x26:
                if (t == 0x32) return v[0] != 0;
                return v.Length switch { 1 => (long)v[0], 2 => (long)BitConverter.ToInt16(v), 4 => (long)BitConverter.ToInt32(v), _ => BitConverter.ToInt64(v) };
            case 0x68: return v[0] != 0;
            case 0x3B: case 0x3E: case 0x6D: return v.Length == 4 ? (double)BitConverter.ToSingle(v) : BitConverter.ToDouble(v);
            case 0x3C: case 0x7A: case 0x6E:
                return v.Length == 4 ? BitConverter.ToInt32(v) / 10000m : ((long)BitConverter.ToInt32(v, 0) << 32 | BitConverter.ToUInt32(v, 4)) / 10000m;
            case 0x24: return new Guid(v);
            default: // DATETIME, DATETIM4, DATETIMN
                if (v.Length == 4) return new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(v)).AddMinutes(BitConverter.ToUInt16(v, 2));
                return new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(v)).AddTicks((long)Math.Round(BitConverter.ToUInt32(v, 4) / 0.3m) * 10000);
        }
    }
}
