using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using Xunit;

/// <summary>The program's own database helpers against the SQL Server stand-in.</summary>
[Collection("site")]
public class DbTests
{
    [Fact]
    public void QueryHelpersReadWhatExecuteQryWrites()
    {
        LDBcon.executeQry("insert into notice (theme, contents) values ('db-helper-test', 'x')");
        Assert.Equal("db-helper-test", LDBcon.comClassRetStr("select theme from notice where theme='db-helper-test'", "theme"));
        int id = LDBcon.comClassRetInt("select id from notice where theme='db-helper-test'", "id");
        Assert.True(id > 0);
        Assert.True(LDBcon.checkexit("select id from notice where id=" + id));
        Assert.False(LDBcon.checkexit("select id from notice where id=-1"));
        // text compares as SQL Server's does: case and trailing blanks ignored
        Assert.True(LDBcon.checkexit("select id from notice where theme='DB-Helper-Test  '"));
        Assert.Equal("", LDBcon.comClassRetStr("select theme from notice where id=-1", "theme"));
        var table = BelveTia.getSelectLike("select id, theme from notice where id=" + id);
        Assert.Equal(typeof(int), table.Columns["id"].DataType);
        Assert.Equal("db-helper-test", table.Rows.Cast<System.Data.DataRow>().Single()["theme"]);
    }

    [Fact]
    public void HelpersAnswerEmptyResultsAndFailedFtpCallsAsSuch()
    {
        Assert.Equal(0, LDBcon.getmax("select max(id) from notice where id=-1"));
        Assert.Empty(VtService.SelectUser(""));
        // no FTP server listens on port 1: the folder is not made, and the caller is told
        Assert.False(sysftp.createPfolderBool("ftp://127.0.0.1:1/none", Path.Combine(SiteFixture.RepoRoot, "web/vtConfig.xml")));
    }

    [Fact]
    public void IdentityOfTheInsertedRowIsReturned()
    {
        string first = LDBcon.GetIdentity("insert into notice (theme) values ('ident-a');select @@identity");
        string second = LDBcon.GetIdentity("insert into notice (theme) values ('ident-b');select @@identity");
        Assert.Equal(int.Parse(first) + 1, int.Parse(second));
        Assert.Equal("ident-b", LDBcon.comClassRetStr("select theme from notice where id=" + second, "theme"));
    }

    [Fact]
    public void FileStoredAsImageBlobReadsBackTheSame()
    {
        byte[] content = Enumerable.Range(0, 70000).Select(i => (byte)(i * 7)).ToArray();
        Fileupload.insertFileToSqlBl("insert into vtFile (fileno, fname, fcontents) values ('BLOB-1', 'b.bin', @fcontents)", "@fcontents", content);
        Assert.Equal(content, Fileupload.SqlBlobToFileByte("BLOB-1"));
        string id = LDBcon.comClassRetStr("select id from vtFile where fileno='BLOB-1'", "id");
        var copy = new MemoryStream();
        Assert.True(Fileupload.SqlBlobToFile1(id, copy));
        Assert.Equal(content, copy.ToArray());
        Assert.Null(Fileupload.SqlBlobToFileByte("NO-SUCH-FILE"));
    }

    [Fact]
    public void InitialiseCommitsOrRollsBackAsOneTransaction()
    {
        LDBcon.executeQry("insert into bom (fileno) values ('init-test')");
        LDBcon.executeQry("update vtrole set rolename='renamed_owner' where rolename='db_owner'");
        try
        {
            // with no db_owner role the power lookup fails after bom was emptied: all is rolled back
            Assert.ThrowsAny<Exception>(() => sysInitialDAL.sysInitalAll(new List<string> { "bom", "vtfile_power" }));
            Assert.True(LDBcon.checkexit("select id from bom where fileno='init-test'"));
        }
        finally
        {
            LDBcon.executeQry("update vtrole set rolename='db_owner' where rolename='renamed_owner'");
        }
        Assert.True(sysInitialDAL.sysInitalAll(new List<string> { "bom" }));
        Assert.False(LDBcon.checkexit("select id from bom"));
    }

    [Fact]
    public void LogEntryIsWrittenInItsTransaction()
    {
        var when = new DateTime(2026, 3, 4, 5, 6, 7);
        BelveTia.insertvtLog("admin", "log-test", "obj", when, "127.0.0.1");
        Assert.Equal(when.ToString(), LDBcon.comClassRetStr("select logDate from vtLog where logContent='log-test'", "logDate"));
    }

    [Fact]
    public void WrongStatementRaisesSqlExceptionWithServerNumber()
    {
        var e = Assert.Throws<SqlException>(() => LDBcon.executeQry("select * from noSuchTable"));
        Assert.Equal(208, e.Number);
        Assert.Equal(207, Assert.Throws<SqlException>(() => LDBcon.executeQry("select noSuchColumn from vtUser")).Number);
    }
}
