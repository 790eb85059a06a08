/*
 * Holds the data of one file record, with each property reading and writing its own backing field
 * and no validation or other logic.
 */
using System;
using System.Web;

/// <summary>
/// VtFile 实体类 对应 vtFile
/// </summary>
public class VtFile
{

    /// <summary>
    /// Until set, Cdate holds DateTime.MinValue, the ints 0 and the strings null, so a partly
    /// filled object carries these defaults.
    /// </summary>
    private DateTime cdate;
    private int id;
    private string fileno;
    private string fname;
    private int uid;
    private string sector;
    private string people;
    private string fileState;
    private string version;


    public DateTime Cdate
    {
        get { return cdate; }
        set { cdate = value; }
    }

    public int Id
    {
        get { return id; }
        set { id = value; }
    }

    public string Fileno
    {
        get { return fileno; }
        set { fileno = value; }
    }

    public string Fname
    {
        get { return fname; }
        set { fname = value; }
    }

    public int Uid
    {
        get { return uid; }
        set { uid = value; }
    }

    public string Sector
    {
        get { return sector; }
        set { sector = value; }
    }

    public string People
    {
        get { return people; }
        set { people = value; }
    }

    public string FileState
    {
        get { return fileState; }
        set { fileState = value; }
    }

    public string Version
    {
        get { return version; }
        set { version = value; }
    }
}
