// Example for the eltenor library: UserControl1, the download control, hosted in a
// Windows Forms window. A document is stored encrypted on the FTP server as the site stores one;
// the control gets its parameters through Cstc(...), lists the document, and its Download button
// fetches it into a local folder. The folder dialog and the message boxes it opens are answered
// by a timer, as a user would. Needs an X display: xvfb-run -a mono eltenor-example.exe [folder]
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using eltenor;

class Program
{
    const string ConStr = "Data Source=127.0.0.1,14330;Initial Catalog=vtonepdm;User ID=sa;Password=vtpdm";
    const string Key = "eltenor1";
    const string FilePassword = "example-password";

    [STAThread]
    static int Main(string[] args)
    {
        string folder = Path.GetFullPath(args.Length > 0 ? args[0] : "download");
        Directory.CreateDirectory(folder);
        LDBcon.conStr = ConStr;

        // the top category's FTP folder (the fresh install's default FTP server)
        string root = LDBcon.getTotalPath("1", "ftp");

        // a document of the top category, stored encrypted on the FTP server
        string name = "report" + DateTime.Now.Ticks;
        byte[] content = Encoding.UTF8.GetBytes("eltenor example, " + DateTime.Now + "\n");
        CryptoHelp.password = FilePassword;
        CryptoHelp.uploadfile(root + "/" + name + ".txt", new MemoryStream(content));
        object id = Exec("insert into vtFile (loginid, fileno, fname, treeid, version, ftype, bytes, saveWay, ftppath, filestate) values ('admin', @p0, @p1, 1, '1.0', 'txt', @p2, 'ftp', @p3, '归档');select @@identity",
            "EX" + DateTime.Now.Ticks % 100000, name, content.Length, "/" + name + ".txt");

        Form form = new Form();
        form.Text = "eltenor example";
        form.Size = new System.Drawing.Size(700, 160);
        UserControl1 control = new UserControl1();
        form.Controls.Add(control);
        Timer user = new Timer();
        user.Interval = 100;
        user.Tick += delegate { Answer(form, folder); };
        form.Shown += delegate
        {
            control.Cstc(DESHelper.EncryptDES(ConStr, Key), Key, Convert.ToString(id), FilePassword, "admin", "vtfile", "yes", "");
            ListViewItem item = control.Controls.OfType<ListView>().First().Items[0];
            Console.WriteLine("listed: " + string.Join(" | ", item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray()));
            user.Start();
            control.Controls.OfType<Button>().First().PerformClick();
            form.Close();
        };
        Application.Run(form);

        string local = Path.Combine(folder, name + ".txt");
        bool same = File.Exists(local) && File.ReadAllBytes(local).SequenceEqual(content);
        Console.WriteLine("downloaded " + local + ", equal to the stored file: " + same);
        return same ? 0 : 1;
    }

    // Answers the dialog open over the window (Mono's Windows Forms): the folder browser with the
    // download folder, a message box with OK after printing its text.
    static void Answer(Form main, string folder)
    {
        foreach (Form open in Application.OpenForms)
        {
            if (open == main)
                continue;
            FieldInfo owner = open.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic);
            FolderBrowserDialog browser = owner == null ? null : owner.GetValue(open) as FolderBrowserDialog;
            if (browser != null)
            {
                browser.SelectedPath = folder;
                Console.WriteLine("folder chosen: " + folder);
            }
            FieldInfo text = open.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
            if (text != null)
                Console.WriteLine("message: " + text.GetValue(open));
            open.DialogResult = DialogResult.OK;
            return;
        }
    }

    static object Exec(string sql, params object[] values)
    {
        using (SqlConnection con = LDBcon.getcon())
        {
            SqlCommand cmd = new SqlCommand(sql, con);
            for (int i = 0; i < values.Length; i++)
                cmd.Parameters.AddWithValue("@p" + i, values[i]);
            con.Open();
            return cmd.ExecuteScalar();
        }
    }
}
