// Stand-in for Microsoft SQL Server: one client connection (login, batches, RPC, transactions, attention).
using System.Globalization;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

sealed class Session
{
    const string Server = "127.0.0.1";
    readonly TcpClient client;
    Stream net;
    SqliteConnection db;
    int packetSize = 4096;
    bool nocount, interrupted;
    long tranId;   // 0 = no open transaction
    // SQLite has one writer: the session whose transaction holds the write lock. A write from another session
    // outside a transaction runs on that transaction's connection instead of waiting for it (SQL Server would
    // let it through when it touches other rows, e.g. a message sent while a document update is open).
    static Session holder;
    // A transaction begun while another session's transaction holds the lock rides on that connection as a
    // savepoint (SQL Server would run both when they touch other rows, e.g. a log entry written in its own
    // transaction while a delete is open).
    Session host;

    static readonly bool Trace = Environment.GetEnvironmentVariable("SQLSTANDIN_TRACE") == "1";

    public Session(TcpClient c) { client = c; }

    public void Run()
    {
        try
        {
            net = client.GetStream();
            while (true)
            {
                var (type, status, data) = TdsIn.ReadMessage(net);
                if (type < 0) break;
                if (Trace) Console.Error.WriteLine($"[{client.Client.RemoteEndPoint}] message 0x{type:X2} status 0x{status:X2} {data.Length} bytes");
                if ((status & 0x08) != 0) Reset((status & 0x10) == 0);
                byte[] reply;
                switch (type)
                {
                    case 0x12: reply = PreLogin(); break;
                    case 0x10: reply = Login(data); break;
                    case 0x01: { var r = new TdsIn(data); r.SkipAllHeaders(); reply = Batch(r.UStr((data.Length - r.Pos) / 2), null, false); break; }
                    case 0x03: reply = Rpc(new TdsIn(data)); break;
                    case 0x0E: reply = TranRequest(new TdsIn(data)); break;
                    case 0x06: { var o = new TdsOut(); o.Done(0xFD, 0x20, 0, 0); reply = o.Finish(); break; }
                    default: throw new NotSupportedException("TDS message type " + type);
                }
                if (interrupted) { interrupted = false; TdsIn.ReadMessage(net); if (Trace) Console.Error.WriteLine("attention consumed, sending " + reply.Length + " bytes"); }
                TdsOut.Send(net, 4, reply, packetSize);
            }
        }
        catch (Exception e) when (e is IOException or SocketException or ObjectDisposedException) { }
        catch (Exception e) { Console.Error.WriteLine("session ended: " + e); }
        finally
        {
            if (tranId != 0) try { if (host != null) End(new TdsOut(), false); else Sql("ROLLBACK"); } catch (SqliteException) { }
            if (holder == this) holder = null;
            db?.Dispose(); client.Dispose();
        }
    }

    /// <summary>Connection reset from the pool: open transaction rolled back, session options back to their defaults.</summary>
    void Reset(bool rollback)
    {
        if (rollback && tranId != 0) { if (host != null) End(new TdsOut(), false); else Sql("ROLLBACK"); tranId = 0; if (holder == this) holder = null; }
        nocount = false;
    }

    void Sql(string sql) { var d = host?.db ?? db; lock (d) { using var c = d.CreateCommand(); c.CommandText = sql; c.ExecuteNonQuery(); } }

    static byte[] PreLogin()
    {
        // VERSION 12.0.4000, ENCRYPTION = ENCRYPT_NOT_SUP, INSTOPT = 0, MARS = off
        var opts = new (byte id, byte[] v)[] { (0, new byte[] { 12, 0, 0x0F, 0xA0, 0, 0 }), (1, new byte[] { 2 }), (2, new byte[] { 0 }), (4, new byte[] { 0 }) };
        var ms = new MemoryStream(); int off = opts.Length * 5 + 1;
        foreach (var (id, v) in opts) { ms.WriteByte(id); ms.WriteByte((byte)(off >> 8)); ms.WriteByte((byte)off); ms.WriteByte(0); ms.WriteByte((byte)v.Length); off += v.Length; }
        ms.WriteByte(0xFF);
        foreach (var (_, v) in opts) ms.Write(v);
        return ms.ToArray();
    }

    byte[] Login(byte[] d)
    {
        var r = new TdsIn(d);
        r.Pos = 8; int size = r.I32();
        string Field(int at) { r.Pos = at; int off = r.U16(), len = r.U16(); r.Pos = off; return r.UStr(len); }
        string user = Field(40), database = Field(68);
        var o = new TdsOut();
        if (database.Length > 0 && !database.Equals(Program.DbName, StringComparison.OrdinalIgnoreCase))
        {
            o.Error(4060, 1, 11, $"Cannot open database \"{database}\" requested by the login. The login failed.", Server);
            o.Error(18456, 1, 14, $"Login failed for user '{user}'.", Server);
            o.Done(0xFD, 0x02, 0, 0);
            return o.Finish();
        }
        if (size >= 512 && size <= 32767) packetSize = size;
        db = Program.Open();
        // An ATTENTION packet waiting on the socket (answered next), or the client gone, interrupts the running statement.
        var peek = new byte[1];
        SQLitePCL.raw.sqlite3_progress_handler(db.Handle, 10000, _ =>
            client.Client.Poll(0, SelectMode.SelectRead) && (client.Client.Receive(peek, 1, SocketFlags.Peek) == 0 || peek[0] == 6) ? 1 : 0, null);
        o.EnvChange(1, Program.DbName, "master");
        o.EnvChange(7, TdsOut.Collation, Array.Empty<byte>());
        o.EnvChange(2, "us_english", "");
        o.LoginAck("Microsoft SQL Server");
        o.EnvChange(4, packetSize.ToString(CultureInfo.InvariantCulture), "4096");
        o.Done(0xFD, 0, 0, 0);
        return o.Finish();
    }

    byte[] Rpc(TdsIn r)
    {
        r.SkipAllHeaders();
        var o = new TdsOut();
        while (r.More)
        {
            int nameLen = r.U16();
            string proc = nameLen == 0xFFFF ? (r.U16() == 10 ? "sp_executesql" : "?") : r.UStr(nameLen);
            r.U16(); // option flags
            var vals = new List<(string name, object v)>();
            while (r.More)
            {
                int save = r.Pos; byte b = r.B(); r.Pos = save;
                if (b is 0x80 or 0xFF) { r.B(); break; }   // next RPC of a batch
                string name = r.BVarChar(); r.B(); // status flags
                vals.Add((name.Trim(), r.TypedValue()));
            }
            var prms = new Dictionary<string, object>();
            string sql;
            if (proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) || proc.Equals("dbo.sp_executesql", StringComparison.OrdinalIgnoreCase))
            {
                sql = vals.Count > 0 ? vals[0].v as string ?? "" : "";
                foreach (var (n, v) in vals.Skip(2)) prms[n.ToLowerInvariant()] = v;
            }
            else
            {
                o.Error(2812, 62, 16, $"Could not find stored procedure '{proc}'.", Server);
                o.Done(0xFE, 0x02, 0, 0);
                continue;
            }
            bool ok = Run(sql, prms, true, o);
            if (interrupted) break;
            o.ReturnStatus(ok ? 0 : 1);
            o.Done(0xFE, ok ? 0 : 0x02, 0, 0);
        }
        return o.Finish();
    }

    byte[] Batch(string sql, Dictionary<string, object> prms, bool inProc)
    {
        var o = new TdsOut();
        Run(sql, prms, inProc, o);
        if (o.Length == 0) o.Done(0xFD, 0, 0, 0);
        return o.Finish();
    }

    /// <summary>Runs the statements of a batch; stops at the first error (it is sent as an ERROR token).</summary>
    bool Run(string sql, Dictionary<string, object> prms, bool inProc, TdsOut o)
    {
        foreach (var st in TSql.Split(sql))
            if (!Exec(st, prms ?? new Dictionary<string, object>(), inProc, o)) return false;
        return true;
    }

    static readonly Dictionary<string, int> CurCmd = new() { ["select"] = 0xC1, ["insert"] = 0xC3, ["delete"] = 0xC4, ["update"] = 0xC5 };

    bool Exec(Stmt st, Dictionary<string, object> prms, bool inProc, TdsOut o)
    {
        byte done = inProc ? (byte)0xFF : (byte)0xFD;
        var words = st.Sig().Select(i => st.T[i]).ToList();
        string w1 = words.Count > 1 ? words[1].Text.ToLowerInvariant() : "";
        var h = holder;
        var conn = host != null ? host.db : tranId == 0 && h != null && h != this && st.Verb is "insert" or "update" or "delete" ? h.db : db;
        Monitor.Enter(conn);
        try
        {
            switch (st.Verb)
            {
                case "set":
                    if (w1 == "nocount") nocount = words.Count > 2 && words[2].Is("on");
                    o.Done(done, 0, 0xC0, 0);   // other SET options change nothing here
                    return true;
                case "use":
                    if (!w1.Equals(Program.DbName, StringComparison.OrdinalIgnoreCase)) return Fail(o, done, 911, 1, 16, $"Database '{words[1].Text}' does not exist. Make sure that the name is entered correctly.");
                    o.Done(done, 0, 0, 0); return true;
                case "backup": return Backup(words, prms, o, done);
                case "begin" when w1 is "tran" or "transaction":
                    Begin(o); o.Done(done, 0, 0, 0); return true;
                case "commit" or "rollback":
                    if (tranId == 0) return Fail(o, done, st.Verb == "commit" ? 3902 : 3903, 1, 16, $"The {st.Verb.ToUpperInvariant()} TRANSACTION request has no corresponding BEGIN TRANSACTION.");
                    End(o, st.Verb == "commit"); o.Done(done, 0, 0, 0); return true;
            }
            foreach (var t in words.Where(t => t.Kind == K.Param))
                if (!prms.ContainsKey(t.Text.ToLowerInvariant())) return Fail(o, done, 137, 2, 15, $"Must declare the scalar variable \"{t.Text}\".");
            var p = new Dictionary<string, object>(prms);
            using var cmd = conn.CreateCommand();
            cmd.CommandText = TSql.Rewrite(st, p);
            cmd.CommandTimeout = 30;
            foreach (var kv in p)
            {
                var v = kv.Value switch { DateTime d => TSql.DateText(d), bool b => b ? 1L : 0L, decimal m => (double)m, Guid g => g.ToString().ToUpperInvariant(), null => DBNull.Value, var x => x };
                if (cmd.CommandText.Contains(kv.Key, StringComparison.Ordinal)) cmd.Parameters.AddWithValue(kv.Key, v);
            }
            using var r = cmd.ExecuteReader();
            int count = 0x10;
            if (r.FieldCount > 0)
            {
                long rows = Result.Write(r, o);
                o.Done(done, nocount ? 0 : count, 0xC1, rows);
            }
            else o.Done(done, nocount || !CurCmd.ContainsKey(st.Verb) ? 0 : count, CurCmd.GetValueOrDefault(st.Verb), Math.Max(r.RecordsAffected, 0));
            if (st.Verb is "create" or "alter" or "drop") Program.LoadSchema(db);
            return true;
        }
        catch (SqliteException e) when (e.SqliteErrorCode == 9)
        {
            if (Trace) Console.Error.WriteLine("statement interrupted by ATTENTION");
            o.Done(0xFD, 0x20, 0, 0);   // the response ends with the acknowledgement; the ATTENTION message is consumed in Run
            interrupted = true;
            return false;
        }
        catch (SqliteException e)
        {
            var (num, cls, msg) = Errors.Map(e);
            return Fail(o, done, num, 1, cls, msg);
        }
        finally { Monitor.Exit(conn); }
    }

    static bool Fail(TdsOut o, byte done, int num, int state, int cls, string msg)
    {
        o.Error(num, state, cls, msg, Server);
        o.Done(done, 0x02, 0, 0);
        return false;
    }

    bool Backup(List<Tok> w, Dictionary<string, object> prms, TdsOut o, byte done)
    {
        // BACKUP DATABASE name TO DISK = 'path' | @param [WITH ...]
        string name = w.Count > 2 ? w[2].Text : "";
        int at = w.FindIndex(t => t.Is("disk"));
        var pt = at >= 0 && at + 2 < w.Count ? w[at + 2] : null;
        string path = pt?.Kind == K.Str ? pt.Text : pt?.Kind == K.Param ? prms.GetValueOrDefault(pt.Text.ToLowerInvariant()) as string : null;
        if (!w[1].Is("database") || path == null) return Fail(o, done, 102, 1, 15, "Incorrect syntax near 'BACKUP'.");
        if (!name.Equals(Program.DbName, StringComparison.OrdinalIgnoreCase))
            return Fail(o, done, 911, 11, 16, $"Database '{name}' does not exist. Make sure that the name is entered correctly.");
        path = path.Trim().Replace('\\', '/');
        var dir = Path.GetDirectoryName(Path.GetFullPath(path));
        if (!Directory.Exists(dir))
        {
            o.Error(3201, 1, 16, $"Cannot open backup device '{path}'. Operating system error 3(The system cannot find the path specified.).", Server);
            return Fail(o, done, 3013, 1, 16, "BACKUP DATABASE is terminating abnormally.");
        }
        File.Delete(path);
        using (var c = db.CreateCommand()) { c.CommandText = "VACUUM INTO $p"; c.Parameters.AddWithValue("$p", path); c.ExecuteNonQuery(); }
        o.Done(done, 0, 0, 0);
        return true;
    }

    void Begin(TdsOut o)
    {
        long id = Program.NextTranId();
        var h = holder;
        if (h != null && h != this && h.tranId != 0) { host = h; try { Sql("SAVEPOINT s" + id); } catch { host = null; throw; } }
        else { Sql("BEGIN IMMEDIATE"); holder = this; }
        tranId = id;
        o.EnvChange(8, BitConverter.GetBytes(tranId), Array.Empty<byte>());
    }

    void End(TdsOut o, bool commit)
    {
        if (host != null) { Sql(commit ? "RELEASE s" + tranId : "ROLLBACK TO s" + tranId + "; RELEASE s" + tranId); host = null; }
        else Sql(commit ? "COMMIT" : "ROLLBACK");
        if (holder == this) holder = null;
        o.EnvChange(commit ? (byte)9 : (byte)10, Array.Empty<byte>(), BitConverter.GetBytes(tranId));
        tranId = 0;
    }

    /// <summary>Transaction manager request: begin (5), commit (7), rollback (8), save (9).</summary>
    byte[] TranRequest(TdsIn r)
    {
        r.SkipAllHeaders();
        int req = r.U16();
        var o = new TdsOut();
        try
        {
            switch (req)
            {
                case 5: Begin(o); break;
                case 7 or 8:
                    r.BVarChar(); int flags = r.More ? r.B() : 0;
                    if (tranId == 0) { o.Error(req == 7 ? 3902 : 3903, 1, 16, $"The {(req == 7 ? "COMMIT" : "ROLLBACK")} TRANSACTION request has no corresponding BEGIN TRANSACTION.", Server); o.Done(0xFD, 0x02, 0, 0); return o.Finish(); }
                    End(o, req == 7);
                    if ((flags & 1) != 0) Begin(o);
                    break;
                case 9: break;
                default: o.Error(50000, 1, 16, "Transaction request " + req + " is not supported.", Server); o.Done(0xFD, 0x02, 0, 0); return o.Finish();
            }
            o.Done(0xFD, 0, 0, 0);
        }
        catch (SqliteException e) { var (n, c, m) = Errors.Map(e); o.Error(n, 1, c, m, Server); o.Done(0xFD, 0x02, 0, 0); }
        return o.Finish();
    }
}

/// <summary>SQLite errors as the SQL Server errors the client expects (number, class, text).</summary>
static class Errors
{
    public static (int, int, string) Map(SqliteException e)
    {
        var m = Regex.Match(e.Message, @"SQLite Error \d+: '(.*)'\.?$", RegexOptions.Singleline);
        string s = m.Success ? m.Groups[1].Value : e.Message;
        Match x;
        if ((x = Regex.Match(s, @"^no such table: (?:\w+\.)?(.+)$")).Success) return (208, 16, $"Invalid object name '{x.Groups[1].Value}'.");
        if ((x = Regex.Match(s, @"^no such column: (?:.*\.)?(.+)$")).Success) return (207, 16, $"Invalid column name '{x.Groups[1].Value}'.");
        if ((x = Regex.Match(s, @"has no column named (.+)$")).Success) return (207, 16, $"Invalid column name '{x.Groups[1].Value}'.");
        if ((x = Regex.Match(s, @"^ambiguous column name: (?:.*\.)?(.+)$")).Success) return (209, 16, $"Ambiguous column name '{x.Groups[1].Value}'.");
        if ((x = Regex.Match(s, "^near \"(.*)\": syntax error")).Success) return (102, 15, $"Incorrect syntax near '{x.Groups[1].Value}'.");
        if (s.StartsWith("incomplete input") || s.Contains("syntax error")) return (102, 15, "Incorrect syntax near the end of the statement.");
        if ((x = Regex.Match(s, @"^UNIQUE constraint failed: (\w+)\.(\w+)")).Success)
        {
            string t = x.Groups[1].Value;
            bool pk = TSql.Schema.TryGetValue(t, out var cols) && cols.GetValueOrDefault(x.Groups[2].Value) == "integer";
            return (2627, 14, $"Violation of {(pk ? "PRIMARY KEY" : "UNIQUE KEY")} constraint '{(pk ? "PK" : "UQ")}_{t}'. Cannot insert duplicate key in object 'dbo.{t}'.");
        }
        if ((x = Regex.Match(s, @"^NOT NULL constraint failed: (\w+)\.(\w+)")).Success)
            return (515, 16, $"Cannot insert the value NULL into column '{x.Groups[2].Value}', table '{Program.DbName}.dbo.{x.Groups[1].Value}'; column does not allow nulls. INSERT fails.");
        if ((x = Regex.Match(s, @"^table (\S+) already exists")).Success) return (2714, 16, $"There is already an object named '{x.Groups[1].Value}' in the database.");
        if ((x = Regex.Match(s, @"^no such function: (\w+)")).Success) return (195, 15, $"'{x.Groups[1].Value}' is not a recognized built-in function name.");
        if (e.SqliteErrorCode is 5 or 6) return (1222, 16, "Lock request time out period exceeded.");
        return (50000, 16, s);
    }
}

/// <summary>A result set: COLMETADATA typed from the declared column types (or from the values), then ROW tokens.</summary>
static class Result
{
    public static long Write(SqliteDataReader r, TdsOut o)
    {
        int n = r.FieldCount;
        var decl = new string[n]; var rows = new List<object[]>();
        void Decl() { for (int i = 0; i < n; i++) { string d = null; try { d = r.GetDataTypeName(i); } catch (InvalidOperationException) { } decl[i] = d != null && d != d.ToUpperInvariant() ? d : null; } }
        while (r.Read()) { if (rows.Count == 0) Decl(); var v = new object[n]; r.GetValues(v); rows.Add(v); }
        if (rows.Count == 0) Decl();
        var cols = new List<(string, ColType)>(); var types = new ColType[n];
        for (int i = 0; i < n; i++)
        {
            string name = r.GetName(i);
            types[i] = name == "last_insert_rowid()" ? ColType.Dec(38, 0) : TypeOf(decl[i], rows.Select(x => x[i]));
            if (decl[i] is string d && (d.StartsWith("char") || d.StartsWith("nchar")) && int.TryParse(d.Split('_').Last(), out int w))
                foreach (var row in rows) if (row[i] is string s && s.Length < w) row[i] = s.PadRight(w);   // char(n) is blank-padded
            if (decl[i] == null && Regex.IsMatch(name, @"[()*+\-/'|,]|^\s|\s$")) name = "";
            cols.Add((name, types[i]));
        }
        o.ColMetadata(cols);
        foreach (var row in rows)
        {
            for (int i = 0; i < n; i++) row[i] = Convert(types[i], row[i]);
            o.Row(types, row);
        }
        return rows.Count;
    }

    static readonly Regex StoredDate = new(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3}$");

    static ColType TypeOf(string decl, IEnumerable<object> vals)
    {
        if (decl != null)
        {
            var parts = decl.Split('_');
            int Arg(int k, int dflt) => parts.Length > k && int.TryParse(parts[k], out var a) ? a : dflt;
            int longest = vals.Max(v => v is string s ? s.Length : v is byte[] b ? b.Length : 0 as int?) ?? 0;
            switch (parts[0])
            {
                case "int" or "integer": return ColType.Int(4);
                case "bigint": return ColType.Int(8);
                case "smallint": return ColType.Int(2);
                case "tinyint": return ColType.Int(1);
                case "bit": return ColType.Bit;
                case "float" or "real" or "double": return ColType.Float;
                case "decimal" or "numeric": return ColType.Dec(Arg(1, 18), Arg(2, 0));
                case "money" or "smallmoney": return ColType.Money;
                case "uniqueidentifier": return ColType.Guid;
                case "image": return ColType.VarBinary(-1);
                case "varbinary" or "binary" or "timestamp": return ColType.VarBinary(parts.Length > 1 && parts[1] == "max" ? -1 : Math.Max(Arg(1, 1), longest));
                case var t when TSql.IsDateType(t): return ColType.DateTime;
                case var t when t.Contains("text"): return ColType.NVarChar(-1);
                case var t when t.Contains("char"): return ColType.NVarChar(parts.Length > 1 && parts[1] == "max" ? -1 : Math.Max(Arg(1, 1), longest));
            }
        }
        var list = vals.Where(v => v != null && v is not DBNull).ToList();
        if (list.Count == 0) return ColType.Int(4);
        if (list.All(v => v is long)) return list.All(v => (long)v is >= int.MinValue and <= int.MaxValue) ? ColType.Int(4) : ColType.Int(8);
        if (list.All(v => v is long or double)) return ColType.Float;
        if (list.All(v => v is string s && StoredDate.IsMatch(s))) return ColType.DateTime;   // e.g. max(datetime column)
        if (list.Any(v => v is byte[])) return ColType.VarBinary(list.Max(v => v is byte[] b ? b.Length : 0) <= 8000 ? 8000 : -1);
        return ColType.NVarChar(list.Max(v => v.ToString().Length) <= 4000 ? 4000 : -1);
    }

    static object Convert(ColType t, object v)
    {
        if (v == null || v is DBNull) return null;
        var inv = CultureInfo.InvariantCulture;
        try
        {
            switch (t.Tds)
            {
                case 0x26: return v is string s ? long.Parse(s.Trim(), inv) : System.Convert.ToInt64(v, inv);
                case 0x68: return v is string b ? b.Trim() is "1" || b.Trim().Equals("true", StringComparison.OrdinalIgnoreCase) : System.Convert.ToDouble(v, inv) != 0;
                case 0x6D: return System.Convert.ToDouble(v, inv);
                case 0x6C: case 0x6E: return System.Convert.ToDecimal(v, inv);
                case 0x24: return Guid.Parse(v.ToString());
                case 0x6F: return v is string d ? TSql.ParseDate(d) : null;
                case 0xE7: return v is byte[] by ? Encoding.UTF8.GetString(by) : System.Convert.ToString(v, inv);
                case 0xA5: return v is byte[] ? v : Encoding.UTF8.GetBytes(System.Convert.ToString(v, inv));
            }
        }
        catch (Exception e) when (e is FormatException or OverflowException or InvalidCastException) { }
        return null;
    }
}
