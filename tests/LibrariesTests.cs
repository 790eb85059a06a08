extern alias bri;
extern alias elt;
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using Xunit;
using BriDb = bri::briledor.dbClass.LDBcon;
using BriDocument = bri::briledor.document;
using Syro = SyroRa.LDBcon;

/// <summary>The libraries 011 briledor, 012 SyroRa and 013 eltenor against the SQL Server
/// stand-in and the FTP server of the site fixture.</summary>
[Collection("site")]
public class LibrariesTests
{
    // the FTP folder of the fresh install's default FTP server
    const string Ftp = "ftp://127.0.0.1:2121/ftpFiles";
    readonly SiteFixture site;

    public LibrariesTests(SiteFixture site)
    {
        this.site = site;
        BriDb.conStr = Syro.conStr = ConfigurationManager.ConnectionStrings["vtPdmConnectionString"].ConnectionString;
    }

    [Fact]
    public void BriledorIssuesACategorysNumbersInTurn()
    {
        int tree = NewCategory("LA", "0009");
        string fileno = BriDocument.getFrule(tree);
        Assert.Equal("LA0009", fileno);
        BriDb.executeQry("insert into vtFile (fileno, fname, treeid) values ('" + fileno + "', 'n', " + tree + ")");
        BriDocument.updateFrule(tree);
        Assert.Equal("0010", BriDb.comClassRetStr("select intnum from vttree where treeid=" + tree, "intnum"));
        Assert.Equal("LA0010", BriDocument.getFrule(tree));
    }

    [Fact]
    public void BriledorSkipsNumbersAlreadyTakenAndKeepsTheWidth()
    {
        int tree = NewCategory("LB", "0099");
        BriDb.executeQry("insert into vtFile (fileno, treeid) values ('LB0099', " + tree + ")");
        BriDb.executeQry("insert into vtFile (fileno, treeid) values ('LB0100', " + tree + ")");
        Assert.Equal("LB0101", BriDocument.getFrule(tree));
        Assert.Equal("LB0101", BriDocument.getNextFileno("LB", "LB0099"));
        Assert.Equal("", BriDocument.getFrule(-1));
        Assert.Equal("0100", BriDocument.getFileno_rule(" GetID ", "admin", tree.ToString()));
        Assert.Equal("admin", BriDocument.getFileno_rule("UserName", "admin", ""));
        Assert.Equal("-X-", BriDocument.getFileno_rule("-X-", "admin", ""));
    }

    [Fact]
    public void BriledorQueuesADocumentForEachReviewer()
    {
        Queue("LQ-1", "admin;lisi;", true);
        Assert.Equal(2, Syro.SelectCount("select count(*) from toapproveFile where fileno='LQ-1' and state='待审'"));
    }

    [Fact]
    public void BriledorQueuesOnlyTheFirstOfAChainAndNothingWhenRolledBack()
    {
        Queue("LQ-2", " >wang>zhao", true);
        Assert.Equal("wang", BriDb.comClassRetStr("select leaderid from toapproveFile where fileno='LQ-2'", "leaderid"));
        Assert.Equal(1, Syro.SelectCount("select count(*) from toapproveFile where fileno='LQ-2'"));
        Queue("LQ-3", "admin;lisi", false);
        Assert.False(BriDb.checkexit("select id from toapproveFile where fileno='LQ-3'"));
    }

    [Fact]
    public void BriledorStoresAFileEncryptedOnFtpAndFetchesItBack()
    {
        byte[] content = Enumerable.Range(0, 300000).Select(i => (byte)(i * 31)).ToArray();
        bri::CryptoHelp.uploadfile(Ftp + "/lib-bri.bin", new MemoryStream(content), "pw-1");
        byte[] stored = File.ReadAllBytes(Path.Combine(site.FtpRoot, "ftpFiles/lib-bri.bin"));
        Assert.True(stored.Length > content.Length);
        Assert.NotEqual(content.Take(1000), stored.Skip(32).Take(1000));
        string local = Path.GetTempFileName();
        bri::CryptoHelp.downloadfile("vtftp", "vtftp", Ftp + "/lib-bri.bin", local, "pw-1");
        Assert.Equal(content, File.ReadAllBytes(local));
    }

    [Fact]
    public void BriledorRefusesAWrongPasswordAndAnUnregisteredServer()
    {
        bri::CryptoHelp.uploadfile(Ftp + "/lib-bri2.bin", new MemoryStream(new byte[] { 1, 2, 3 }), "pw-1");
        // the wrong key fails the header check (or the padding, as the stream is closed)
        string local = Path.GetTempFileName();
        Assert.ThrowsAny<Exception>(() => bri::CryptoHelp.downloadfile("vtftp", "vtftp", Ftp + "/lib-bri2.bin", local, "pw-2"));
        Assert.Equal(0, new FileInfo(local).Length);
        // no ftplogin row holds this server, so no login is found for it
        Assert.Throws<WebException>(() => bri::CryptoHelp.uploadfile("ftp://localhost:2121/lib-bri3.bin", new MemoryStream(new byte[1]), "pw-1"));
    }

    [Fact]
    public void SyroRaReadsConfigAndQueriesTheDatabase()
    {
        string xml = Path.GetTempFileName();
        File.WriteAllText(xml, "<configuration><fileSaveIn> ftp </fileSaveIn><smtp>a</smtp><smtp>b</smtp></configuration>");
        Assert.Equal("ftp", Syro.GetElement(xml, "fileSaveIn"));
        Assert.Equal("a", Syro.GetElement(xml, "smtp"));
        Assert.Equal("", Syro.GetElement(xml, "pspace"));
        Assert.Equal("db_owner", Syro.comClassRetStr("select roleName from vtUser where loginId='admin'", "roleName"));
        Assert.True(Syro.comClassRetBool("select sysMgt from vtrole where rolename='db_owner'", "sysMgt"));
        Syro.executeQry("insert into vtLog (uname, logContent) values ('syrora', 'syrora-test')");
        Assert.Equal(1, Syro.SelectCount("select count(*) from vtLog where logContent='syrora-test'"));
        DataSet ds = Syro.SelectVfile("select uname from vtLog where logContent='syrora-test'");
        Assert.Equal("syrora", ds.Tables[0].Rows[0]["uname"]);
    }

    [Fact]
    public void SyroRaSwallowsOrRaisesErrorsAsEachHelperDoes()
    {
        Assert.Equal(208, Assert.Throws<SqlException>(() => Syro.executeQry("insert into noSuchTable (a) values (1)")).Number);
        Assert.Equal("", Syro.comClassRetStr("select x from noSuchTable", "x"));
        Assert.False(Syro.comClassRetBool("select x from noSuchTable", "x"));
        Assert.Equal(0, Syro.SelectVfile("select x from noSuchTable").Tables.Count);
        Assert.Equal(208, Assert.Throws<SqlException>(() => Syro.SelectCount("select count(*) from noSuchTable")).Number);
        Assert.ThrowsAny<IOException>(() => Syro.GetElement("/no/such/vtConfig.xml", "smtp"));
    }

    [Fact]
    public void EltenorControlDownloadsAStoredDocumentIntoAFolder()
    {
        string folder = Path.Combine(site.RunDir, "eltenor-download");
        int lastFile = LDBcon.comClassRetInt("select isnull(max(id), 0) as id from vtFile", "id");
        try
        {
            // the example hosts UserControl1 in a window, calls Cstc and presses Download
            var psi = new ProcessStartInfo("xvfb-run", "-a -n " + new Random().Next(100, 900) + " mono "
                + Path.Combine(SiteFixture.RepoRoot, "examples/eltenor/bin/eltenor-example.exe") + " " + folder)
            { UseShellExecute = false, RedirectStandardOutput = true };
            var p = Process.Start(psi);
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            Assert.True(p.ExitCode == 0, output);
            Assert.Contains("message: Download file successfully !", output);
            Assert.Contains("equal to the stored file: True", output);
            Assert.Single(Directory.GetFiles(folder));
            Assert.True(LDBcon.checkexit("select logid from vtLog where uname='admin' and logContent like 'Download : EX%'"));
        }
        finally
        {
            LDBcon.executeQry("delete from vtFile where id>" + lastFile);
        }
    }

    [Fact]
    public void EltenorDownloadWithTheWrongFilePasswordIsRefused()
    {
        string source = Path.GetTempFileName();
        File.WriteAllText(source, "eltenor");
        elt::CryptoHelp.password = "pw-1";
        elt::CryptoHelp.uploadfile2("vtftp", "vtftp", Ftp + "/lib-elt.bin", File.OpenRead(source));
        string local = Path.GetTempFileName();
        elt::CryptoHelp.downloadfile("vtftp", "vtftp", Ftp + "/lib-elt.bin", local);
        Assert.Equal("eltenor", File.ReadAllText(local));
        elt::CryptoHelp.password = "pw-2";
        Assert.ThrowsAny<Exception>(() => elt::CryptoHelp.downloadfile("vtftp", "vtftp", Ftp + "/lib-elt.bin", local));
        Assert.Equal(0, new FileInfo(local).Length);
    }

    static int NewCategory(string fc, string intnum)
    {
        return BriDb.executeQry_returnid("insert into vttree (treeName, fatherTreeName, fatherTreeid, fc, intnum) values ('lib-test', '文件类别', 1, '" + fc + "', '" + intnum + "')");
    }

    static void Queue(string fileno, string reviewers, bool commit)
    {
        using (SqlConnection con = BriDb.getcon())
        {
            con.Open();
            SqlTransaction tra = con.BeginTransaction();
            BriDocument.addToApproveFile(fileno, reviewers, "待审", con, tra);
            if (commit) tra.Commit(); else tra.Rollback();
        }
    }
}
