// Stand-in for Microsoft SQL Server: splits T-SQL batches and rewrites the T-SQL the site sends into SQLite SQL.
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

enum K { Space, Word, Str, Num, Param, Punct }

sealed class Tok
{
    public K Kind; public string Text;
    public string Ctx;  // declared type of the column a literal or parameter is compared with or stored into
    public Tok(K k, string t) { Kind = k; Text = t; }
    public bool Is(string w) => Kind == K.Word && Text.Equals(w, StringComparison.OrdinalIgnoreCase);
    public bool P(string p) => Kind == K.Punct && Text == p;
    public override string ToString() => Text;
}

/// <summary>One statement of a batch: its tokens and what kind it is.</summary>
sealed class Stmt
{
    public List<Tok> T = new();
    public string Verb => T.Count > 0 && T[0].Kind == K.Word ? T[0].Text.ToLowerInvariant() : "";
    public string Text => string.Concat(T.Select(t => t.Text));
    public IEnumerable<int> Sig() { for (int i = 0; i < T.Count; i++) if (T[i].Kind != K.Space) yield return i; }
}

static class TSql
{
    public static List<Tok> Lex(string s)
    {
        var r = new List<Tok>();
        int i = 0;
        while (i < s.Length)
        {
            char c = s[i]; int st = i;
            if (char.IsWhiteSpace(c)) { while (i < s.Length && char.IsWhiteSpace(s[i])) i++; r.Add(new Tok(K.Space, " ")); }
            else if (c == '-' && i + 1 < s.Length && s[i + 1] == '-') { while (i < s.Length && s[i] != '\n') i++; r.Add(new Tok(K.Space, " ")); }
            else if (c == '/' && i + 1 < s.Length && s[i + 1] == '*') { int e = s.IndexOf("*/", i + 2); i = e < 0 ? s.Length : e + 2; r.Add(new Tok(K.Space, " ")); }
            else if (c == '\'' || ((c == 'N' || c == 'n') && i + 1 < s.Length && s[i + 1] == '\''))
            {
                if (c != '\'') i++;
                var sb = new StringBuilder(); i++;
                while (i < s.Length) { if (s[i] == '\'') { if (i + 1 < s.Length && s[i + 1] == '\'') { sb.Append('\''); i += 2; continue; } i++; break; } sb.Append(s[i++]); }
                r.Add(new Tok(K.Str, sb.ToString()));
            }
            else if (c == '[' || c == '"')
            {
                char end = c == '[' ? ']' : '"'; int e = s.IndexOf(end, i + 1); if (e < 0) e = s.Length;
                r.Add(new Tok(K.Word, s.Substring(i + 1, e - i - 1)) { Ctx = "quoted" }); i = e + 1;
            }
            else if (char.IsDigit(c) || (c == '.' && i + 1 < s.Length && char.IsDigit(s[i + 1])))
            {
                while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '.')) i++;
                r.Add(new Tok(K.Num, s[st..i]));
            }
            else if (c == '@' || char.IsLetter(c) || c == '_' || c == '#')
            {
                i++; while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] is '_' or '@' or '#' or '$')) i++;
                var w = s[st..i];
                r.Add(new Tok(w.StartsWith("@") && !w.StartsWith("@@") ? K.Param : K.Word, w));
            }
            else
            {
                string two = i + 1 < s.Length ? s.Substring(i, 2) : "";
                if (two is "<=" or ">=" or "<>" or "!=" or "||" or "!<" or "!>") { r.Add(new Tok(K.Punct, two)); i += 2; }
                else { r.Add(new Tok(K.Punct, c.ToString())); i++; }
            }
        }
        return r;
    }

    static readonly HashSet<string> Starters = new(StringComparer.OrdinalIgnoreCase)
    { "select", "insert", "update", "delete", "set", "backup", "begin", "commit", "rollback", "create", "drop", "alter", "truncate", "declare", "exec", "execute", "use", "print" };

    /// <summary>Splits a batch into statements at ';' and where a new statement starts (T-SQL needs no separator).</summary>
    public static List<Stmt> Split(string sql)
    {
        var list = new List<Stmt>(); var cur = new Stmt(); int depth = 0; Tok prev = null;
        foreach (var t in Lex(sql))
        {
            if (t.P("(")) depth++; else if (t.P(")")) depth--;
            bool start = false;
            if (depth == 0 && t.Kind == K.Word && Starters.Contains(t.Text) && cur.T.Any(x => x.Kind != K.Space))
            {
                var sig = cur.T.Where(x => x.Kind != K.Space).ToList();
                string v = sig[0].Text.ToLowerInvariant();
                start = t.Text.ToLowerInvariant() switch
                {
                    "select" => v != "with" && !(v == "insert" && !cur.T.Any(x => x.Is("values") || x.Is("select"))) && !(prev != null && (prev.Is("union") || prev.Is("all") || prev.Is("except") || prev.Is("intersect") || prev.P("("))),
                    "set" => v != "update",
                    "update" or "delete" => !(prev != null && prev.Is("on")),
                    _ => v != "begin" && v != "commit" && v != "rollback" || !(prev != null && (prev.Is("begin") || prev.Is("commit") || prev.Is("rollback"))),
                };
            }
            if (t.P(";") && depth == 0) { Add(list, cur); cur = new Stmt(); prev = null; continue; }
            if (start) { Add(list, cur); cur = new Stmt(); }
            if (cur.T.Count > 0 || t.Kind != K.Space) cur.T.Add(t);
            if (t.Kind != K.Space) prev = t;
        }
        Add(list, cur);
        return list;
    }
    static void Add(List<Stmt> l, Stmt s) { while (s.T.Count > 0 && s.T[^1].Kind == K.Space) s.T.RemoveAt(s.T.Count - 1); if (s.T.Count > 0) l.Add(s); }

    // ---------- datetime and bit values ----------
    static readonly Regex DateRx = new(@"^\s*(?:(?<y>\d{4})[-/.](?<m>\d{1,2})[-/.](?<d>\d{1,2})|(?<m>\d{1,2})/(?<d>\d{1,2})/(?<y>\d{4}))" +
        @"(?:[ T]+(?<ap1>AM|PM|上午|下午)?\s*(?<H>\d{1,2}):(?<M>\d{1,2})(?::(?<S>\d{1,2})(?:\.(?<F>\d{1,7}))?)?\s*(?<ap>AM|PM|上午|下午)?)?\s*$", RegexOptions.IgnoreCase);

    /// <summary>Parses the date strings SQL Server accepts that the site sends: yyyy-M-d, yyyy/M/d, M/d/yyyy, with optional time and AM/PM.</summary>
    public static DateTime? ParseDate(string s)
    {
        var m = DateRx.Match(s);
        if (!m.Success) return null;
        int H = m.Groups["H"].Success ? int.Parse(m.Groups["H"].Value) : 0;
        string ap = m.Groups["ap"].Success ? m.Groups["ap"].Value : m.Groups["ap1"].Value;
        if (ap.Length > 0) { bool pm = ap.Equals("PM", StringComparison.OrdinalIgnoreCase) || ap == "下午"; if (H == 12) H = 0; if (pm) H += 12; }
        try
        {
            var dt = new DateTime(int.Parse(m.Groups["y"].Value), int.Parse(m.Groups["m"].Value), int.Parse(m.Groups["d"].Value), H,
                m.Groups["M"].Success ? int.Parse(m.Groups["M"].Value) : 0, m.Groups["S"].Success ? int.Parse(m.Groups["S"].Value) : 0);
            if (m.Groups["F"].Success) dt = dt.AddTicks(long.Parse(m.Groups["F"].Value.PadRight(7, '0')));
            return dt;
        }
        catch (ArgumentOutOfRangeException) { return null; }
    }
    public static string DateText(DateTime d) => d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);

    public static bool IsDateType(string decl) => decl != null && (decl.Contains("date") || decl.StartsWith("time"));
    public static bool IsTextType(string decl) => decl != null && (decl.Contains("char") || decl.Contains("text"));

    /// <summary>A string bound for a datetime or bit column is stored as SQL Server would read it.</summary>
    public static object ForColumn(string decl, object v)
    {
        if (v is not string s || decl == null) return v;
        if (IsDateType(decl)) { var d = ParseDate(s); return d == null ? v : DateText(d.Value); }
        if (decl == "bit") return s.Trim().ToLowerInvariant() switch { "true" or "1" => 1L, "false" or "0" => 0L, _ => v };
        return v;
    }

    // ---------- rewriting ----------
    /// <summary>Column types of the database: table -> column -> declared type (lower case, SQL Server spelling).</summary>
    public static Dictionary<string, Dictionary<string, string>> Schema = new(StringComparer.OrdinalIgnoreCase);

    static string ColumnType(Stmt s, string col)
    {
        if (col == null) return null;
        foreach (var t in s.T) if (t.Kind == K.Word && Schema.TryGetValue(t.Text, out var cols) && cols.TryGetValue(col, out var d)) return d;
        foreach (var cols in Schema.Values) if (cols.TryGetValue(col, out var d)) return d;
        return null;
    }

    /// <summary>Marks each literal and parameter with the declared type of the column it meets (comparison, BETWEEN, IN, SET, INSERT VALUES).</summary>
    static void MarkContexts(Stmt s)
    {
        var sig = s.Sig().ToList();
        string NameAt(int k) => k >= 0 && s.T[sig[k]].Kind == K.Word ? s.T[sig[k]].Text : null;
        for (int k = 0; k < sig.Count; k++)
        {
            var t = s.T[sig[k]];
            if (t.Kind is not (K.Str or K.Param)) continue;
            string col = null;
            if (k >= 2 && s.T[sig[k - 1]].Kind == K.Punct && s.T[sig[k - 1]].Text is "=" or "<>" or "!=" or "<" or ">" or "<=" or ">=") col = NameAt(k - 2);
            else if (k >= 2 && s.T[sig[k - 1]].Is("between")) col = NameAt(k - 2);
            else if (k >= 4 && s.T[sig[k - 1]].Is("and") && s.T[sig[k - 3]].Is("between")) col = NameAt(k - 4);
            else if (k >= 1 && (s.T[sig[k - 1]].P("(") || s.T[sig[k - 1]].P(",")))
            {
                int j = k - 1, d = 0;
                for (; j >= 0; j--) { var x = s.T[sig[j]]; if (x.P(")")) d++; else if (x.P("(")) { if (d == 0) break; d--; } }
                if (j >= 2 && s.T[sig[j - 1]].Is("in")) col = NameAt(j - (s.T[sig[j - 2]].Is("not") ? 3 : 2));
            }
            if (col != null && s.T[sig[k + 1 < sig.Count ? k + 1 : k]].P("(")) col = null;
            t.Ctx = ColumnType(s, col) ?? t.Ctx;
        }
        // INSERT INTO t (c1, c2 ...) VALUES (v1, v2 ...)
        if (s.Verb != "insert") return;
        int p = sig.FindIndex(i => s.T[i].P("(")), vi = sig.FindIndex(i => s.T[i].Is("values"));
        if (p < 0 || vi < p) return;
        var cols = new List<string>();
        for (int k = p + 1; k < vi && !s.T[sig[k]].P(")"); k++) if (s.T[sig[k]].Kind == K.Word) cols.Add(s.T[sig[k]].Text);
        int n = 0, depth = 0; var items = new List<List<Tok>> { new() };
        for (int k = vi + 2; k < sig.Count; k++)
        {
            var x = s.T[sig[k]];
            if (x.P("(")) depth++;
            if (x.P(")")) { if (depth == 0) break; depth--; }
            if (x.P(",") && depth == 0) { items.Add(new()); n++; continue; }
            items[n].Add(x);
        }
        for (int i = 0; i < items.Count && i < cols.Count; i++)
            if (items[i].Count == 1 && items[i][0].Kind is K.Str or K.Param) items[i][0].Ctx = ColumnType(s, cols[i]);
    }

    static string Quote(string s) => "'" + s.Replace("'", "''") + "'";
    static string Ident(string s) => "\"" + s.Replace("\"", "\"\"") + "\"";

    /// <summary>Rewrites one T-SQL statement into SQLite SQL. Parameter names come out lower case.</summary>
    public static string Rewrite(Stmt s, IDictionary<string, object> prms)
    {
        if (s.Verb == "create" && s.T.Any(t => t.Is("table"))) return CreateTable(s);
        MarkContexts(s);
        var T = s.T; var o = new StringBuilder();
        var limits = new List<(int depth, string n)>(); int depth = 0;
        for (int i = 0; i < T.Count; i++)
        {
            var t = T[i];
            Tok Next(int from = 0) { for (int j = i + 1 + from; j < T.Count; j++) if (T[j].Kind != K.Space) return T[j]; return null; }
            int NextIdx() { for (int j = i + 1; j < T.Count; j++) if (T[j].Kind != K.Space) return j; return T.Count; }
            switch (t.Kind)
            {
                case K.Str:
                    o.Append(Quote(ForColumn(t.Ctx, t.Text).ToString()));
                    continue;
                case K.Param:
                    var pn = t.Text.ToLowerInvariant();
                    if (prms != null && prms.TryGetValue(pn, out var pv)) prms[pn] = ForColumn(t.Ctx, pv);
                    o.Append(pn); continue;
                case K.Punct:
                    if (t.P("(")) depth++;
                    if (t.P(")"))
                    {
                        for (int l = limits.Count - 1; l >= 0; l--) if (limits[l].depth == depth) { o.Append(" LIMIT " + limits[l].n + " "); limits.RemoveAt(l); }
                        depth--;
                    }
                    if (t.P("+") && IsStringy(s, T, i, -1) | IsStringy(s, T, i, 1, prms)) { o.Append("||"); continue; }
                    o.Append(t.Text); continue;
                case K.Word:
                    string w = t.Text.ToLowerInvariant();
                    if (w == "dbo" && Next()?.P(".") == true) { i = NextIdx(); continue; }
                    if (t.Ctx == "quoted") { o.Append(Ident(t.Text)); continue; }
                    if (w is "@@identity") { o.Append("last_insert_rowid()"); continue; }
                    if (w == "isnull" && Next()?.P("(") == true) { o.Append("ifnull"); continue; }
                    if (w == "getdate" && Next()?.P("(") == true) { o.Append("strftime('%Y-%m-%d %H:%M:%f','now','localtime')"); i = NextIdx(); i = NextIdx(); continue; }
                    if (w == "top" && Next()?.Kind == K.Num)
                    {
                        limits.Add((depth, Next().Text)); i = NextIdx();
                        continue;
                    }
                    o.Append(t.Text); continue;
                default: o.Append(t.Text); continue;
            }
        }
        foreach (var l in limits) o.Append(" LIMIT " + l.n);
        return o.ToString();
    }

    /// <summary>Whether the operand next to a '+' is a string: a literal, a text column, or a string parameter.</summary>
    static bool IsStringy(Stmt s, List<Tok> T, int i, int dir, IDictionary<string, object> prms = null)
    {
        int j = i + dir; while (j >= 0 && j < T.Count && T[j].Kind == K.Space) j += dir;
        if (j < 0 || j >= T.Count) return false;
        var t = T[j];
        if (t.Kind == K.Str) return true;
        if (t.Kind == K.Param) return prms != null && prms.TryGetValue(t.Text.ToLowerInvariant(), out var v) && v is string;
        return t.Kind == K.Word && IsTextType(ColumnType(s, t.Text));
    }

    /// <summary>CREATE TABLE: keeps each column's SQL Server type as its declared type (parentheses as '_': nvarchar_50,
    /// decimal_18_2) for result typing, IDENTITY(1,1) becomes INTEGER PRIMARY KEY AUTOINCREMENT, text columns compare as SQL Server does.</summary>
    static string CreateTable(Stmt s)
    {
        var T = s.T.Where(t => t.Kind != K.Space).ToList();
        int open = T.FindIndex(t => t.P("("));
        var head = string.Join(" ", T.Take(open).Select(t => t.Ctx == "quoted" ? Ident(t.Text) : t.Text.Equals("dbo", StringComparison.OrdinalIgnoreCase) ? "" : t.Text)).Replace(" . ", "");
        var defs = new List<List<Tok>> { new() }; int depth = 0;
        for (int i = open + 1; i < T.Count; i++)
        {
            if (T[i].P("(")) depth++;
            if (T[i].P(")")) { if (depth == 0) break; depth--; }
            if (T[i].P(",") && depth == 0) { defs.Add(new()); continue; }
            defs[^1].Add(T[i]);
        }
        string identity = defs.Where(d => d.Any(t => t.Is("identity"))).Select(d => d[0].Text).FirstOrDefault();
        var outDefs = new List<string>();
        foreach (var d in defs.Where(d => d.Count > 0))
        {
            if (d[0].Is("constraint") || d[0].Is("primary") || d[0].Is("unique"))
            {
                var cols = d.SkipWhile(t => !t.P("(")).Where(t => t.Kind == K.Word && !t.Is("asc") && !t.Is("desc")).Select(t => Ident(t.Text)).ToList();
                bool pk = d.Any(t => t.Is("primary"));
                if (pk && identity != null && cols.Count == 1 && cols[0] == Ident(identity)) continue;
                outDefs.Add((pk && identity == null ? "PRIMARY KEY (" : "UNIQUE (") + string.Join(", ", cols) + ")");
                continue;
            }
            var sb = new StringBuilder(Ident(d[0].Text) + " ");
            int k = 1;
            string type = d.Count > 1 ? d[1].Text.ToLowerInvariant() : "nvarchar"; k = 2;
            if (k < d.Count && d[k].P("(")) { var args = new List<string>(); for (k++; k < d.Count && !d[k].P(")"); k++) if (!d[k].P(",")) args.Add(d[k].Text.ToLowerInvariant()); k++; type += "_" + string.Join("_", args); }
            bool isId = d[0].Text == identity;
            sb.Append(isId ? "integer PRIMARY KEY AUTOINCREMENT" : type);
            if (IsTextType(type)) sb.Append(" COLLATE SQLSERVER");
            for (; k < d.Count; k++)
            {
                var t = d[k];
                if (t.Is("identity")) { if (k + 1 < d.Count && d[k + 1].P("(")) while (!d[k].P(")")) k++; continue; }
                if (t.Is("clustered") || t.Is("nonclustered")) continue;
                if (isId && (t.Is("primary") || t.Is("key"))) continue;
                if (t.Is("default") && k + 1 < d.Count)
                {
                    var rest = new Stmt(); int e = k + 1, dd = 0;
                    do { if (d[e].P("(")) dd++; if (d[e].P(")")) dd--; rest.T.Add(d[e++]); } while (e < d.Count && (dd > 0 || d[e - 1].P("-")));
                    var lit = rest.T.FirstOrDefault(x => x.Kind == K.Str);
                    if (lit != null) lit.Ctx = type;
                    var dv = Rewrite(rest, null);
                    sb.Append(" DEFAULT ").Append(dv.StartsWith("(") ? dv : "(" + dv + ")");
                    k = e - 1; continue;
                }
                sb.Append(' ').Append(t.Kind == K.Str ? Quote(t.Text) : t.Ctx == "quoted" ? Ident(t.Text) : t.Text);
            }
            outDefs.Add(sb.ToString());
        }
        return head + " (\n  " + string.Join(",\n  ", outDefs) + "\n)";
    }
}
