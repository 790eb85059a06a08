// Example for the SyroRa library: its XML-config and query helpers, reading the
// site's web/vtConfig.xml and the database of the SQL Server stand-in that examples/run.sh starts.
// Usage: mono SyroRa-example.exe [path of vtConfig.xml]
using System;
using System.Data;
using SyroRa;

class Program
{
    static int Main(string[] args)
    {
        LDBcon.conStr = "Data Source=127.0.0.1,14330;Initial Catalog=vtonepdm;User ID=sa;Password=vtpdm";
        string xml = args.Length > 0 ? args[0] : "web/vtConfig.xml";

        Console.WriteLine("config " + xml + ": fileSaveIn = " + LDBcon.GetElement(xml, "fileSaveIn") + ", smtp = " + LDBcon.GetElement(xml, "smtp"));
        Console.WriteLine("users: " + LDBcon.SelectCount("select count(*) from vtUser"));
        Console.WriteLine("admin's role: " + LDBcon.comClassRetStr("select roleName from vtUser where loginId='admin'", "roleName")
            + ", system management right: " + LDBcon.comClassRetBool("select sysMgt from vtrole where rolename='db_owner'", "sysMgt"));
        LDBcon.executeQry("insert into vtLog (uname, logContent, logObject) values ('admin', 'SyroRa example', 'example')");
        DataSet ds = LDBcon.SelectVfile("select uname, logContent from vtLog where logObject='example'");
        foreach (DataRow row in ds.Tables[0].Rows)
            Console.WriteLine("log row: " + row["uname"] + " / " + row["logContent"]);
        return ds.Tables[0].Rows.Count > 0 ? 0 : 1;
    }
}
