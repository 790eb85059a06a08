// Example for briledor's batch-add control (briledor.UserControl1), doing the
// browser's part that IE does with the <object> of Document/lotAdd.aspx and pfile/createpfile.aspx:
// it logs in to the running site, opens those pages, reads their hidden values, hosts the control
// in a window with them, adds two local files (answering the file dialog as a user would) and
// clicks its upload button, then clicks lotAdd's 完成. Needs the site (start.sh) and an X display:
//   xvfb-run -a mono lotAdd-example.exe [http://127.0.0.1:8080/]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using briledor;

class Program
{
    static HttpClient http;
    static string html = "";
    static Uri root, url;

    [STAThread]
    static int Main(string[] args)
    {
        http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });
        root = new Uri(args.Length > 0 ? args[0] : "http://127.0.0.1:8080/");
        string dir = Path.Combine(Path.GetTempPath(), "lotAdd-example-" + DateTime.Now.Ticks);
        Directory.CreateDirectory(dir);
        Func<string, string> local = name => { string p = Path.Combine(dir, name); File.WriteAllText(p, name + " written " + DateTime.Now + "\n"); return p; };

        Get("relogin.aspx");
        Post("btnLogin", "txtLoginId", "admin", "txtPassword", "admin");

        // personal files: my files -> a folder -> 新增文件 (lotAdd.aspx?pfile_treeid=)
        string folder = Regex.Match(Get("pfile/myfileLeft.aspx"), "pfiles.aspx\\?id=(\\d+)").Groups[1].Value;
        string add = Regex.Match(Get("pfile/pfiles.aspx?id=" + folder), "lotAdd.aspx\\?pfile_treeid=\\d+").Value;
        Host(Fields(Get("Document/" + add)), local("plan.txt"), local("notes.txt"));
        Console.WriteLine("完成: " + Regex.Match(Post("Button1"), "<script>.*?</script>").Value);
        Console.WriteLine("pfiles.aspx lists: " + string.Join(", ", Listed(Get("pfile/pfiles.aspx?id=" + folder), ">(plan|notes)<")));

        // documents: a category whose documents are numbered HT0001, HT0002, ..., added from the
        // document list (folderMgt.aspx) with db_owner's add right (addRoleQX.aspx) -> 批量添加 (lotAdd.aspx?treeid=)
        string tree = Category("合同" + DateTime.Now.Ticks);
        Host(Fields(Get("Document/lotAdd.aspx?treeid=" + tree)), local("contract-a.txt"), local("contract-b.txt"));
        Console.WriteLine("完成: " + Regex.Match(Post("Button1"), "<script>.*?</script>").Value);
        string list = Get("Document/docList.aspx?id=" + tree);
        Console.WriteLine("docList.aspx lists: " + string.Join(", ", Listed(list, "\\b(HT\\d{4})\\b")) + (list.Contains("待审核文件") ? " (待审核文件)" : ""));

        // an old version of the first document: its detail page -> 添加旧版本 (lotAdd.aspx?fileno=)
        string detail = "Document/docpage2.aspx?id=" + Regex.Match(list, "docpage2.aspx\\?id=(\\d+)").Groups[1].Value;
        Host(Fields(Get(Regex.Match(Get(detail), "lotAdd.aspx\\?fileno=[^']*").Value.Replace("lotAdd", "Document/lotAdd"))), local("contract-a-draft.txt"));
        Post("Button1");
        Console.WriteLine("docpage2.aspx lists old versions: " + string.Join(", ", Listed(Get(detail), "<br />(0\\.\\d+ \\S+)")));

        // the upload page of a personal folder (createpfile.aspx), which hands its values to the same control
        Dictionary<string, string> f = Fields(Get("pfile/createpfile.aspx?id=" + folder));
        Host(new[] { f["sqlcon"], f["log"], f["pwd"], f["treeid"], "notDel", "", "pfile" }, local("photo-list.txt"));
        Console.WriteLine("pfiles.aspx lists: " + string.Join(", ", Listed(Get("pfile/pfiles.aspx?id=" + folder), ">(plan|notes|photo-list)<")));
        return 0;
    }

    // the window with the control: Cstc(...) with the page's values, 添加文件 (the file dialog is
    // answered with the given files), then 上传
    static void Host(string[] values, params string[] files)
    {
        Form form = new Form();
        form.Text = "lotAdd example";
        form.Size = new System.Drawing.Size(700, 300);
        UserControl1 control = new UserControl1();
        form.Controls.Add(control);
        Timer user = new Timer();
        user.Interval = 100;
        user.Tick += delegate { Answer(form, files); };
        form.Shown += delegate
        {
            control.Cstc(values[0], values[1], values[2], values[3], values[4], values[5], values[6]);
            user.Start();
            ((Button)control.Controls["button1"]).PerformClick();
            ((Button)control.Controls["button2"]).PerformClick();
            foreach (ListViewItem item in ((ListView)control.Controls["listView1"]).Items)
                Console.WriteLine("  " + item.SubItems[0].Text + ": " + item.SubItems[3].Text);
            user.Stop();
            form.Close();
        };
        Application.Run(form);
    }

    static void Host(Dictionary<string, string> h, params string[] files)
    {
        Console.WriteLine(h["Hidden7"] + " " + h["Hidden4"] + ":");
        Host(Enumerable.Range(1, 7).Select(i => h["Hidden" + i]).ToArray(), files);
    }

    // Answers the dialog open over the window (Mono's Windows Forms): the file dialog with the
    // files, a message box with OK after printing its text.
    static void Answer(Form main, string[] files)
    {
        foreach (Form open in Application.OpenForms)
        {
            if (open == main)
                continue;
            FieldInfo owner = open.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic);
            FileDialog dialog = owner == null ? null : owner.GetValue(open) as FileDialog;
            if (dialog != null)
                typeof(FileDialog).GetField("fileNames", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(dialog, files);
            FieldInfo text = open.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
            if (text != null)
                Console.WriteLine("  message: " + text.GetValue(open));
            open.DialogResult = DialogResult.OK;
            return;
        }
    }

    static string Category(string name)
    {
        string top = Regex.Match(Get("Document/docListLeft.aspx"), "docList.aspx\\?id=(\\d+)").Groups[1].Value;
        Get("SystemManagement/folderMgt.aspx?id=" + top);
        Post("btn_save", "txt_treeName", name, "txt_folder", "ht" + DateTime.Now.Ticks, "txt_fc", "HT", "txt_intnum", "0001");
        Get("SystemManagement/addRoleQX.aspx?id=1");
        Post(null, "__EVENTTARGET", "TreeView1", "__EVENTARGUMENT",
            Regex.Match(WebUtility.HtmlDecode(html), "__doPostBack\\('TreeView1','([^']*)'\\)[^>]*>" + name + "<").Groups[1].Value);
        Post("Button1", "chk_adds", "on", "chk_reads", "on");
        return Regex.Match(Get("Document/docListLeft.aspx"), "docList.aspx\\?id=(\\d+)[^>]*>" + name + "<").Groups[1].Value;
    }

    static IEnumerable<string> Listed(string page, string pattern)
    {
        return Regex.Matches(page, pattern).Cast<Match>().Select(m => m.Groups[1].Value).Distinct();
    }

    static string Get(string path)
    {
        return Send(http.GetAsync(new Uri(root, path)).Result);
    }

    // posts the page's form with its fields, the given ones set, and the clicked button
    static string Post(string button, params string[] nameValues)
    {
        Dictionary<string, string> fields = Fields(html);
        for (int i = 0; i < nameValues.Length; i += 2)
            fields[nameValues[i]] = nameValues[i + 1];
        if (button != null)
            fields[button] = "x";
        string action = WebUtility.HtmlDecode(Regex.Match(html, "<form[^>]*action=\"([^\"]*)\"").Groups[1].Value);
        return Send(http.PostAsync(new Uri(url, action), new FormUrlEncodedContent(fields)).Result);
    }

    static string Send(HttpResponseMessage response)
    {
        url = response.RequestMessage.RequestUri;
        return html = response.Content.ReadAsStringAsync().Result;
    }

    static Dictionary<string, string> Fields(string page)
    {
        Dictionary<string, string> fields = new Dictionary<string, string>();
        foreach (Match m in Regex.Matches(page, "<input[^>]*type=\"(hidden|text)\"[^>]*>"))
        {
            string name = Regex.Match(m.Value, "name=\"([^\"]*)\"").Groups[1].Value;
            if (name != "")
                fields[name] = WebUtility.HtmlDecode(Regex.Match(m.Value, "value=\"([^\"]*)\"").Groups[1].Value);
        }
        return fields;
    }
}
