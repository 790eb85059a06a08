// Stand-in for Microsoft SQL Server: listens for TDS on 127.0.0.1, keeps the database in a SQLite file.
// Usage: dotnet SqlServerStandIn.dll [--port 14330] [--db data/vtpdm.db] [--schema db/vtpdm.sql] [--name vtonepdm]
using System.Net;
using System.Net.Sockets;
using Microsoft.Data.Sqlite;

static class Program
{
    public static string DbPath, DbName = "vtonepdm";
    static long tranIds;
    public static long NextTranId() => Interlocked.Increment(ref tranIds);

    static int Main(string[] args)
    {
        int port = 14330; string db = "data/vtpdm.db", schema = "db/vtpdm.sql";
        for (int i = 0; i + 1 < args.Length; i += 2)
            switch (args[i])
            {
                case "--port": port = int.Parse(args[i + 1]); break;
                case "--db": db = args[i + 1]; break;
                case "--schema": schema = args[i + 1]; break;
                case "--name": DbName = args[i + 1]; break;
                default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
            }
        DbPath = Path.GetFullPath(db);
        if (!File.Exists(DbPath))
        {
            try { Create(schema); }
            catch (Exception e) { Console.Error.WriteLine("cannot create the database: " + e.Message); File.Delete(DbPath); return 1; }
        }
        using (var c = Open()) LoadSchema(c);
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{port}, database '{DbName}' in {DbPath}");
        while (true)
        {
            var client = listener.AcceptTcpClient();
            new Thread(() => new Session(client).Run()) { IsBackground = true }.Start();
        }
    }

    /// <summary>A connection to the database file, with SQL Server's text comparison.</summary>
    public static SqliteConnection Open()
    {
        var c = new SqliteConnection($"Data Source={DbPath};Default Timeout=30");
        c.Open();
        using (var cmd = c.CreateCommand()) { cmd.CommandText = "PRAGMA journal_mode=WAL; PRAGMA busy_timeout=30000"; cmd.ExecuteNonQuery(); }
        // text compares as SQL Server's default collation: case-insensitive, trailing blanks ignored
        c.CreateCollation("SQLSERVER", (a, b) => string.Compare(a.TrimEnd(' '), b.TrimEnd(' '), StringComparison.OrdinalIgnoreCase));
        return c;
    }

    /// <summary>Creates the database file from the T-SQL schema file.</summary>
    static void Create(string schema)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(DbPath));
        using var c = Open();
        using var tx = c.BeginTransaction();
        foreach (var st in TSql.Split(File.ReadAllText(schema)))
        {
            using var cmd = c.CreateCommand();
            cmd.Transaction = tx;
            cmd.CommandText = TSql.Rewrite(st, null);
            try { cmd.ExecuteNonQuery(); }
            catch (SqliteException e) { throw new Exception(e.Message + " in: " + st.Text); }
            if (st.Verb is "create" or "alter" or "drop") LoadSchema(c, tx);
        }
        tx.Commit();
        Console.WriteLine("created " + DbPath + " from " + schema);
    }

    /// <summary>Reads the declared column types of every table (see TSql.CreateTable for their spelling).</summary>
    public static void LoadSchema(SqliteConnection c, SqliteTransaction tx = null)
    {
        var map = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
        var tables = new List<string>();
        using (var cmd = c.CreateCommand())
        {
            cmd.Transaction = tx;
            cmd.CommandText = "select name from sqlite_master where type in ('table','view') and name not like 'sqlite%'";
            using var r = cmd.ExecuteReader();
            while (r.Read()) tables.Add(r.GetString(0));
        }
        foreach (var t in tables)
        {
            var cols = map[t] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            using var cmd = c.CreateCommand();
            cmd.Transaction = tx;
            cmd.CommandText = "select name, type from pragma_table_info($t)";
            cmd.Parameters.AddWithValue("$t", t);
            using var r = cmd.ExecuteReader();
            while (r.Read()) cols[r.GetString(0)] = r.GetString(1).ToLowerInvariant();
        }
        TSql.Schema = map;
    }
}
