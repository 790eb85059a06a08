// Example for the briledor library: a category's document numbering, the
// approval queue, and the encrypted FTP upload and download, against the SQL Server stand-in
// and the FTP server that examples/run.sh starts.
// Usage: mono briledor-example.exe [download-folder]
using System;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Text;
using briledor;
using briledor.dbClass;

class Program
{
    const string Ftp = "ftp://127.0.0.1:2121";

    static int Main(string[] args)
    {
        LDBcon.conStr = "Data Source=127.0.0.1,14330;Initial Catalog=vtonepdm;User ID=sa;Password=vtpdm";
        string folder = Path.GetFullPath(args.Length > 0 ? args[0] : "download");
        Directory.CreateDirectory(folder);

        // a category under the top one whose documents are numbered HT0001, HT0002, ...
        int treeid = Convert.ToInt32(Exec("insert into vttree (treeName, fatherTreeName, fatherTreeid, fc, intnum, saveWay) values (@p0, @p1, 1, 'HT', '0001', 'ftp');select @@identity", "合同" + DateTime.Now.Ticks, "文件类别"));
        string fileno = document.getFrule(treeid);
        Console.WriteLine("number issued: " + fileno);
        Exec("insert into vtFile (loginid, fileno, fname, treeid, filestate, ftype, saveWay) values ('admin', @p0, 'contract', @p1, '待审', 'txt', 'ftp')", fileno, treeid);
        document.updateFrule(treeid);
        Console.WriteLine("next number of the category: " + document.getFrule(treeid));

        // the document waits for two reviewers at once
        using (SqlConnection con = LDBcon.getcon())
        {
            con.Open();
            SqlTransaction tra = con.BeginTransaction();
            document.addToApproveFile(fileno, "admin;lisi;", "待审", con, tra);
            tra.Commit();
        }
        Console.WriteLine("approval queue of " + fileno + ": " + Exec("select count(*) from toapproveFile where fileno=@p0 and state='待审'", fileno) + " reviewers waiting");

        // the document stored encrypted in the FTP server's ftpFiles folder (the fresh install's
        // default FTP server) and fetched back
        byte[] content = Encoding.UTF8.GetBytes("合同 " + fileno + ", " + DateTime.Now + "\n");
        string stored = Ftp + "/ftpFiles/" + fileno + ".txt";
        CryptoHelp.uploadfile(stored, new MemoryStream(content), "example-password");
        string local = Path.Combine(folder, fileno + ".txt");
        CryptoHelp.downloadfile("vtftp", "vtftp", stored, local, "example-password");
        bool same = File.ReadAllBytes(local).SequenceEqual(content);
        Console.WriteLine("stored " + stored + " encrypted (" + content.Length + " bytes); downloaded " + local + ", equal to the stored file: " + same);
        return same ? 0 : 1;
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
