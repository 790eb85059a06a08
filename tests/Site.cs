using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

/// <summary>
/// Starts the site as start.sh does (SQL Server stand-in on a fresh database, FTP and SMTP
/// sinks, fastcgi-mono-server4 and nginx on 127.0.0.1:8080) and stops it afterwards.
/// </summary>
public class SiteFixture : IDisposable
{
    public const string BaseUrl = "http://127.0.0.1:8080/";
    public static readonly string RepoRoot = FindRoot();
    public readonly string RunDir = Path.Combine(Path.GetTempPath(), "vtpdm-test-" + Guid.NewGuid().ToString("N").Substring(0, 8));
    readonly Process process;

    public SiteFixture()
    {
        BatchControl.EnsureDisplay();
        var psi = new ProcessStartInfo("setsid", "bash start.sh")
        {
            WorkingDirectory = RepoRoot,
            UseShellExecute = false,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        psi.EnvironmentVariables["RUN_DIR"] = RunDir;
        process = Process.Start(psi);
        process.OutputDataReceived += (s, e) => { };
        process.ErrorDataReceived += (s, e) => { };
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        var deadline = DateTime.Now.AddSeconds(180);
        using (var http = new HttpClient())
        {
            while (true)
            {
                try
                {
                    if (http.GetAsync(BaseUrl + "NoAuthority.aspx").Result.StatusCode == HttpStatusCode.OK
                        && File.Exists(Path.Combine(RunDir, "vtpdm.db")))
                        break;
                }
                catch (Exception) { }
                if (process.HasExited || DateTime.Now > deadline)
                    throw new Exception("site did not start; see " + RunDir + "/logs");
                Thread.Sleep(500);
            }
        }
        // let the stand-in finish creating the database
        while (DateTime.Now < deadline)
        {
            try { LDBcon.comClassRetStr("select loginId from vtUser where loginId='admin'", "loginId"); break; }
            catch (Exception) { Thread.Sleep(500); }
        }
    }

    public string Mailbox { get { return Path.Combine(RunDir, "mailbox"); } }
    /// <summary>The FTP server's folder: the site folder web/, as start.sh serves it.</summary>
    public string FtpRoot { get { return Path.Combine(RepoRoot, "web"); } }

    static string FindRoot()
    {
        string dir = AppDomain.CurrentDomain.BaseDirectory;
        while (!File.Exists(Path.Combine(dir, "start.sh"))) dir = Path.GetDirectoryName(dir);
        return dir;
    }

    public void Dispose()
    {
        try { Process.Start("kill", "-TERM -- -" + process.Id).WaitForExit(); } catch (Exception) { }
        process.WaitForExit(20000);
    }
}

[CollectionDefinition("site")]
public class SiteCollection : ICollectionFixture<SiteFixture> { }

/// <summary>
/// A user's browser: keeps the session cookie, GETs pages and posts their form back
/// with the hidden fields and the current control values, as a browser does.
/// </summary>
public class Browser
{
    readonly HttpClient http;
    public string Html = "";
    public Uri Url;

    public Browser()
    {
        http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() })
        { BaseAddress = new Uri(SiteFixture.BaseUrl), Timeout = TimeSpan.FromSeconds(120) };
    }

    public static Browser Login(string loginId = "admin", string password = "admin")
    {
        var b = new Browser().Get("relogin.aspx");
        b.Post("btnLogin", "txtLoginId", loginId, "txtPassword", password);
        return b;
    }

    public Browser Get(string path)
    {
        return Send(http.GetAsync(new Uri(Url ?? http.BaseAddress, path)).Result);
    }

    /// <summary>Posts the page's first form: button is the clicked button's name (or null),
    /// then name/value pairs that set or add fields (a name is matched by its end, as
    /// WebForms prefixes names of controls inside containers).</summary>
    public Browser Post(string button, params string[] nameValues)
    {
        var fields = Fields(nameValues);
        if (button != null)
            fields.Add(new KeyValuePair<string, string>(FullName(fields, button), Attr(Regex.Match(Html, "<input[^>]*name=\"[^\"]*" + Regex.Escape(button) + "\"[^>]*>").Value, "value") ?? ""));
        return PostFields(fields);
    }

    /// <summary>Posts the form back as __doPostBack(target, argument) does.</summary>
    public Browser PostBack(string target, string argument = "", params string[] nameValues)
    {
        var fields = Fields(nameValues);
        Set(fields, "__EVENTTARGET", target);
        Set(fields, "__EVENTARGUMENT", argument);
        return PostFields(fields);
    }

    public Browser PostFields(List<KeyValuePair<string, string>> fields, string fileField = null, string fileName = null, byte[] fileContent = null)
    {
        string action = WebUtility.HtmlDecode(Attr(Regex.Match(Html, "<form[^>]*>", RegexOptions.IgnoreCase).Value, "action") ?? "");
        var target = new Uri(Url, action);
        HttpContent content;
        if (fileField == null)
            content = new FormUrlEncodedContent(fields);
        else
        {
            var multi = new MultipartFormDataContent();
            foreach (var f in fields) multi.Add(new StringContent(f.Value), f.Key);
            multi.Add(new ByteArrayContent(fileContent), FullName(fields, fileField, true), fileName);
            content = multi;
        }
        return Send(http.PostAsync(target, content).Result);
    }

    /// <summary>Posts the form with a file in its file input.</summary>
    public Browser Upload(string button, string fileField, string fileName, byte[] content, params string[] nameValues)
    {
        var fields = Fields(nameValues);
        if (button != null)
            fields.Add(new KeyValuePair<string, string>(FullName(fields, button), "x"));
        return PostFields(fields, fileField, fileName, content);
    }

    /// <summary>Clicks the image button whose name ends with name (posts name.x and name.y as a browser does).</summary>
    public Browser ClickImage(string name)
    {
        var fields = Fields();
        string full = FullName(fields, name);
        fields.Add(new KeyValuePair<string, string>(full + ".x", "1"));
        fields.Add(new KeyValuePair<string, string>(full + ".y", "1"));
        return PostFields(fields);
    }

    public byte[] Download(string path)
    {
        return http.GetByteArrayAsync(new Uri(Url ?? http.BaseAddress, path)).Result;
    }

    Browser Send(HttpResponseMessage response)
    {
        Url = response.RequestMessage.RequestUri;
        Html = response.Content.ReadAsStringAsync().Result;
        if (response.StatusCode == HttpStatusCode.InternalServerError)
            throw new Exception("server error at " + Url + ":\n" + Regex.Replace(Html, "<[^>]+>", " "));
        return this;
    }

    public List<KeyValuePair<string, string>> Fields()
    {
        var list = new List<KeyValuePair<string, string>>();
        string form = Regex.Match(Html, "<form.*?</form>", RegexOptions.Singleline | RegexOptions.IgnoreCase).Value;
        foreach (Match m in Regex.Matches(form, "<input[^>]*>", RegexOptions.IgnoreCase))
        {
            string name = Attr(m.Value, "name"), type = (Attr(m.Value, "type") ?? "text").ToLower();
            if (name == null || type == "submit" || type == "button" || type == "image" || type == "file") continue;
            if ((type == "checkbox" || type == "radio") && !Regex.IsMatch(m.Value, "\\bchecked\\b", RegexOptions.IgnoreCase)) continue;
            list.Add(new KeyValuePair<string, string>(name, WebUtility.HtmlDecode(Attr(m.Value, "value") ?? (type == "checkbox" ? "on" : ""))));
        }
        foreach (Match m in Regex.Matches(form, "<select[^>]*>(.*?)</select>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
        {
            string name = Attr(m.Value, "name");
            var options = Regex.Matches(m.Groups[1].Value, "<option[^>]*>", RegexOptions.IgnoreCase).Cast<Match>().Select(o => o.Value).ToList();
            string chosen = options.FirstOrDefault(o => Regex.IsMatch(o, "selected", RegexOptions.IgnoreCase)) ?? options.FirstOrDefault();
            if (name != null && chosen != null)
                list.Add(new KeyValuePair<string, string>(name, WebUtility.HtmlDecode(Attr(chosen, "value") ?? "")));
        }
        foreach (Match m in Regex.Matches(form, "<textarea[^>]*>(.*?)</textarea>", RegexOptions.Singleline | RegexOptions.IgnoreCase))
        {
            string name = Attr(m.Value, "name");
            if (name != null) list.Add(new KeyValuePair<string, string>(name, WebUtility.HtmlDecode(m.Groups[1].Value.TrimStart('\r', '\n'))));
        }
        return list;
    }

    /// <summary>The form's fields with the name/value pairs set.</summary>
    List<KeyValuePair<string, string>> Fields(string[] nameValues)
    {
        var fields = Fields();
        for (int i = 0; i < nameValues.Length; i += 2)
            Set(fields, nameValues[i], nameValues[i + 1]);
        return fields;
    }

    void Set(List<KeyValuePair<string, string>> fields, string name, string value)
    {
        string full = FullName(fields, name);
        fields.RemoveAll(f => f.Key == full && !name.EndsWith("[]"));
        if (value != null) fields.Add(new KeyValuePair<string, string>(full.TrimEnd('[', ']'), value));
    }

    string FullName(List<KeyValuePair<string, string>> fields, string name, bool file = false)
    {
        string bare = name.TrimEnd('[', ']');
        var known = fields.Select(f => f.Key)
            .Concat(Regex.Matches(Html, "name=\"([^\"]+)\"").Cast<Match>().Select(m => WebUtility.HtmlDecode(m.Groups[1].Value)));
        return known.FirstOrDefault(k => k == bare) ?? known.FirstOrDefault(k => k.EndsWith("$" + bare)) ?? bare;
    }

    static string Attr(string tag, string name)
    {
        var m = Regex.Match(tag, "\\b" + name + "\\s*=\\s*(\"([^\"]*)\"|'([^']*)'|([^\\s>]+))", RegexOptions.IgnoreCase);
        return m.Success ? (m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Success ? m.Groups[3].Value : m.Groups[4].Value) : null;
    }
}

/// <summary>Database helpers of the tests (new SQL takes its values as parameters).</summary>
public static class Db
{
    public static string Str(string sql, string col) { return LDBcon.comClassRetStr(sql, col); }

    /// <summary>Runs sql with @name/value pairs; returns the first column of the first row as a number (0 when there is none).</summary>
    public static int Exec(string sql, params object[] nameValues)
    {
        using (SqlConnection con = LDBcon.getcon())
        using (SqlCommand cmd = new SqlCommand(sql, con))
        {
            for (int i = 0; i < nameValues.Length; i += 2) cmd.Parameters.AddWithValue((string)nameValues[i], nameValues[i + 1]);
            con.Open();
            return Convert.ToInt32(cmd.ExecuteScalar() ?? 0);
        }
    }

    /// <summary>Adds a user with the insert of SystemManagement/addUser.aspx (its licence check refuses new users here),
    /// unless loginid is taken; the role name is the role's, uname defaults to loginid + "名". Returns the uid.</summary>
    public static int AddUser(string loginid, string password = "pw", int roleid = 1, string dept = "", string uname = null, int approverYes = 1)
    {
        if (Exec("select count(*) from vtUser where loginid=@l", "@l", loginid) == 0)
            Exec("insert into vtUser (loginid, password,workno,roleid,roleName,uname,company,dept,duty,email,udate,fpath,phone,state,approverYes,pspace)"
                + " select @loginid,@password,@loginid,roleid,rolename,@uname,'',@dept,'','',@udate,@fpath,'',1,@approverYes,100 from vtRole where roleid=@roleid",
                "@loginid", loginid, "@password", DESHelper.EncryptDES(password, LDBcon.crppwd), "@roleid", roleid, "@uname", uname ?? loginid + "名",
                "@dept", dept, "@udate", DateTime.Now, "@fpath", "../users/" + loginid, "@approverYes", approverYes);
        return Exec("select uid from vtUser where loginid=@l", "@l", loginid);
    }
}
