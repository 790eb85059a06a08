/*
 * Shows one stored file in a list and downloads it to a folder the user picks. A host must call
 * Cstc first. Cstc decrypts the connection string into LDBcon, reads the row for tblId from the
 * table named by tblName, adds it as one list row, and keeps the file's name, type, number,
 * storage mode and source path in protected fields. button1_Click reads only those fields: it asks
 * for a folder, checks for a same-named file, copies the file by FTP, database blob or folder
 * path, and for three of the tables logs the action through insertvtLog. The two IObjectSafety
 * methods answer a COM host's option queries.
 */
using System;
using System.IO;
using System.Net;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Runtime.InteropServices;
namespace eltenor
{
    /// <summary>
    /// UserControl1 的摘要说明。
    /// </summary>
    [Guid("7FDC248B-EA43-4f28-9194-3CB5A2D737B4")] //让该类可以在web上被调用
    public partial class UserControl1 : System.Windows.Forms.UserControl, IObjectSafety
    {
        //**加入接口安全选项**
        // GUIDs of IObjectSafety properties
        private const string _IID_IDispatch = "{00020400-0000-0000-C000-000000000046}";
        /// <summary>
        /// Together with _IID_IDispatch these strings are the case labels that both safety methods
        /// match against riid.ToString("B"). The IDispatch pair is tied to the scripting flag and
        /// the three persistence ids to the initialization flag.
        /// </summary>
        private const string _IID_IDispatchEx = "{a6ef9860-c720-11d0-9337-00a0c90dcaa9}";
        private const string _IID_IPersistStorage = "{0000010A-0000-0000-C000-000000000046}";
        private const string _IID_IPersistStream = "{00000109-0000-0000-C000-000000000046}";
        private const string _IID_IPersistPropertyBag = "{37D84F60-42CB-11CE-8135-00AA004BB851}";
        // Option set constants
        private const int INTERFACESAFE_FOR_UNTRUSTED_CALLER = 0x00000001;
        /// <summary>
        /// These are bit flags, so they can be ORed: GetInterfaceSafetyOptions reports 1 | 2 = 3 as
        /// supported for every riid.
        /// </summary>
        private const int INTERFACESAFE_FOR_UNTRUSTED_DATA = 0x00000002;
        /// <summary>
        /// These are the HRESULTs returned to the COM caller.
        /// </summary>
        private const int S_OK = 0;
        /// <summary>
        /// E_FAIL remains the result of SetInterfaceSafetyOptions when a known interface is asked
        /// for anything but its own single flag. unchecked is needed because 0x80004005 is larger
        /// than int.MaxValue.
        /// </summary>
        private const int E_FAIL = unchecked((int)0x80004005);
        /// <summary>
        /// Returned for any riid that matches none of the five labels.
        /// </summary>
        private const int E_NOINTERFACE = unchecked((int)0x80004002);
        //** End Interface safety declarations**

        //加入：分别用于IE下和VB下的初始化和安全脚本选项   
        private bool _fSafeForScripting = true;
        /// <summary>
        /// Nothing in this class assigns these two fields after they start as true, so the flag
        /// checks in both safety methods always pass.
        /// </summary>
        private bool _fSafeForInitializing = true;

        //文件保存方式
        protected string savetype = "";
        //文件编号
        protected string filenoo = "";
        //文件记录ID
        protected string recordId = "";
        //ftp文件的路径（用于htpp下载）
        protected string fileftp = "";
        //文件上载到ftp服务器时的真实路径
        protected string ftpFile_path = "";
        //文件名
        protected string filename = "";
        //文件类型
        protected string filelx = "";
        //用户名
        protected string uname = "";
        //表名
        protected string tableName = "";
        //计算机保存的方式下使用的文件路径
        protected string folderFile_path = "";
        //判断是否中文版还是英文版["false"中文版，"true"英文版]
        protected bool english_ver = false;

        /// <summary>
        /// Builds only the designer layout. The columns are added in UserControl1_Load and the data
        /// row in Cstc, so the list is empty until the host calls Cstc.
        /// </summary>
        public UserControl1()
        {
            // 该调用是 Windows.Forms 窗体设计器所必需的。
            InitializeComponent();
		}

        /// <summary>
        /// Adds seven columns. Their order must match the seven cells of strArray in every Cstc
        /// branch: 0 number, 1 name, 2 version, 3 author, 4 date, 5 size, 6 type. Reordering them
        /// means changing every branch.
        /// </summary>
        private void UserControl1_Load(object sender, System.EventArgs e)
        {
            // Columns and grid lines are drawn only in Details view.
            listView1.View = View.Details;
            listView1.GridLines = true;

            // Each Cstc call adds one row, and button1_Click works from the stored fields rather
            // than from the selection, so selecting rows has no effect on what is downloaded.
            listView1.MultiSelect = true;
            ColumnHeader c1 = new ColumnHeader();
            c1.Text = "文件编号(File No.)";
            c1.Width = 90;
            listView1.Columns.Add(c1);
            c1 = new ColumnHeader();
            c1.Text = "文件名称(File Name)";
            c1.Width = 120;
            listView1.Columns.Add(c1);
            c1 = new ColumnHeader();
            c1.Text = "版本号(Version)";
            c1.Width = 100;
            listView1.Columns.Add(c1);
            c1 = new ColumnHeader();
            c1.Text = "编制人(Author)";
            c1.Width = 90;
            listView1.Columns.Add(c1);
            c1 = new ColumnHeader();
            c1.Text = "创建日期(Adding Date)";
            c1.Width = 100;
            listView1.Columns.Add(c1);
            c1 = new ColumnHeader();
            c1.Text = "文件大小(Size)";
            c1.Width = 100;
            listView1.Columns.Add(c1);
            c1 = new ColumnHeader();
            c1.Text = "文件类型(Type)";
            c1.Width = 67;
            listView1.Columns.Add(c1);

           
            
        }

        //插入控件后，建立与数据库的连接,并加载下载的信息
        public void Cstc(string sqlconn, string key, string tblId, string filepwd, string u_name, string tblName, string encrypYes, string folderFile_serverPath)
        {
            // Runs before any try block, so a failed decryption leaves Cstc through an exception.
            // The decrypted string is stored in static fields of LDBcon and Fileupload, so every
            // later query here and in button1_Click uses it.
            LDBcon.conStr = DESHelper.DecryptDES(sqlconn, key);  
            Fileupload.conStr = LDBcon.conStr;
            // Given to CryptoHelp as a static value before any download call is made.
            CryptoHelp.password = filepwd;
            //记录当前的记录ID
            recordId = tblId;
            // button1_Click branches on this value, so it must equal one of the five table names,
            // ignoring case and surrounding spaces.
            tableName = tblName;

            //操作员姓名
            uname = u_name;

            //判断是中文版还是英文版
            if (encrypYes == "yes" || encrypYes == "no")
            {
                english_ver = true;
            }
            //ftp下载文件的路径
            string ftpPath = LDBcon.comClassRetStr("select ftppath from ftplogin where ftpdefault=1", "ftppath");

            // Opened once here. Each table branch closes it in its own finally.
            SqlConnection con = new SqlConnection(LDBcon.conStr);
            con.Open();
            //判断并加载正常发文中的文件下载信息
            if (tblName.Trim().ToLower() == "vtfile")
            {
                // Every branch follows the same pattern: read at most one row by id, fill the
                // seven display cells and the download fields, close the reader, then add the row.
                try
                {
                    SqlCommand myCommand = con.CreateCommand();
                    // The reader indices below follow this column order. For example, 7 is
                    // saveway, 8 ftppath, 9 fpath and 10 treeid.
                    myCommand.CommandText = "select fileno,fname,version,loginid,cdate,bytes,ftype,saveway,ftppath ,fpath,treeid from vtfile where id=@id";
                    myCommand.Parameters.AddWithValue("@id", recordId);
                    SqlDataReader myData = myCommand.ExecuteReader();
                    string[] strArray = new string[7];
                  
                    // When no row matches, strArray stays all null and the fields keep their
                    // previous values, yet a row is still added below.
                    if (myData.Read())
                    {
                        
                        //赋值给几个参数
                        strArray[0] = Convert.ToString(myData[0]).Trim();
                        filenoo = Convert.ToString(myData[0]).Trim();
                        strArray[1] = Convert.ToString(myData[1]).Trim();
                        strArray[2] = Convert.ToString(myData[2]).Trim();
                        strArray[3] = Convert.ToString(myData[3]).Trim();
                        // NULL or blank dates give an empty cell. Any other value is parsed and
                        // shown as yyyy-MM-dd, and a value that cannot be parsed drops into the
                        // catch.
                        if (myData[4].ToString().Trim() != "")
                        {
                            strArray[4] = Convert.ToDateTime(myData[4]).ToString("yyyy-MM-dd");
                        }
                        else
                        {
                            strArray[4]="";
                        }
                        strArray[5] = Convert.ToString(myData[5]).Trim();
                        strArray[6] = Convert.ToString(myData[6]).Trim();
                        filename = strArray[1];
                        filelx = strArray[6];
                        // Kept in its stored case. The button handler lowercases it when it
                        // compares.
                        savetype = Convert.ToString(myData[7]).Trim();
                        fileftp = Convert.ToString(myData[8]).Trim();
                        //判断文件是保存在服务器还是boss机里
                        if (savetype.ToLower() == "folder")
                        {
                            // Joins three parts: the default ftppath with cutftpTail applied, the
                            // tree node's folder path with its first two characters removed and
                            // cutftpTail applied, and the row's fpath. For example, a folder path
                            // "abcd" contributes "cd". A result shorter than two characters makes
                            // Substring throw, and the catch handles it.
                            folderFile_path = sysftp.cutftpTail(ftpPath)+sysftp.cutftpTail(LDBcon.getTotalPath(Convert.ToString(myData[10]).Trim(), "folder").Substring(2)) + Convert.ToString(myData[9]).Trim();
                        }
                        else if (savetype.ToLower() == "ftp")
                        {
                            // The FTP source is the tree node's ftp path, with cutftpTail applied,
                            // followed by the row's ftppath column.
                            ftpFile_path = sysftp.cutftpTail(LDBcon.getTotalPath(Convert.ToString(myData[10]).Trim(), "ftp")) + Convert.ToString(myData[8]).Trim();
                        }


                    }
                    // The reader is closed before the author lookup. That lookup replaces the
                    // login id in cell 3 with the name from vtuser, passing the id through
                    // sqlQuote.
                    myData.Close();
                    //获取编制人的真实姓名并赋值
                    strArray[3] = LDBcon.comClassRetStr("select uname from vtuser where loginid=" + sqlQuote(strArray[3]), "uname").Trim();
                    
                    

                    // Adds the one row for this record. A second Cstc call adds a second row
                    // instead of replacing the first.
                    ListViewItem item1 = new ListViewItem(strArray);
                    listView1.Items.Add(item1);
                }
                catch
                {
                    // Any failure in the branch lands here, such as a bad date or a short path.
                    // Fields assigned before the failure keep their new values, and no row is
                    // added.
                    if (english_ver == false)
                    {
                        MessageBox.Show("下载出错,请检查文件是否存在！");
                    }
                    else
                    {
                        MessageBox.Show("Error in downloading ! Please check its existing .");
                    }
                }
                finally
                {
                    // Runs whether or not the read succeeded.
                    con.Close();
                }
            }
            else if (tblName.Trim().ToLower() == "pfile")
            {
                // Personal files have no author or storage-mode columns. The author cell stays
                // empty, and the storage mode is fixed to folder below.
                try
                {
                    SqlCommand myCommand = con.CreateCommand();
                    // The indices shift against vtfile: 3 cdate, 4 bytes, 5 ftype, 6 fpath, 7
                    // folderno.
                    myCommand.CommandText = "select fileno,fname,version,cdate,bytes,ftype ,fpath ,folderno from pfile where id=@id";
                    myCommand.Parameters.AddWithValue("@id", recordId);
                    SqlDataReader myData = myCommand.ExecuteReader();
                    string[] strArray = new string[7];
                   

                    if (myData.Read())
                    {

                        //赋值给几个参数
                        strArray[0] = Convert.ToString(myData[0]).Trim();
                        filenoo = Convert.ToString(myData[0]).Trim();
                        strArray[1] = Convert.ToString(myData[1]).Trim();
                        strArray[2] = Convert.ToString(myData[2]).Trim();
                        // There is no author column in this query.
                        strArray[3] = "";
                        if (myData[3].ToString().Trim() != "")
                        {
                            strArray[4] = Convert.ToDateTime(myData[3]).ToString("yyyy-MM-dd");
                        }
                        else
                        {
                            strArray[4] = "";
                        }
                        strArray[5] = Convert.ToString(myData[4]).Trim();
                        strArray[6] = Convert.ToString(myData[5]).Trim();
                        filename = strArray[1];
                        filelx = strArray[6];
                        // Forcing folder means only folderFile_path is built. The pfile branch of
                        // button1_Click uses that path and nothing else.
                        savetype = "folder";
                       // Uses the same join as vtfile, but the folder path comes from
                       // getTotalPath_pfile keyed by folderno instead of treeid.
                       folderFile_path = sysftp.cutftpTail(ftpPath)+sysftp.cutftpTail(LDBcon.getTotalPath_pfile(Convert.ToString(myData[7]).Trim(), "folder").Substring(2)) + Convert.ToString(myData[6]).Trim();
                       
                    }
                    myData.Close();
                    
                    ListViewItem item1 = new ListViewItem(strArray);
                    listView1.Items.Add(item1);
                }
                catch
                {
                    if (english_ver == false)
                    {
                        MessageBox.Show("下载出错,请检查文件是否存在！");
                    }
                    else
                    {
                        MessageBox.Show("Error in downloading ! Please check its existing .");
                    }
                }
                finally
                {
                    con.Close();
                }
            }
            //判断并加载oldVersion中的文件下载信息
            else if (tblName.Trim().ToLower() == "oldversion")
            {
                // Old versions carry no treeid, so the tree node is looked up through the matching
                // vtfile row.
                try
                {
                    SqlCommand myCommand = con.CreateCommand();
                    // people2 fills the author cell and udate the date cell. The remaining indices
                    // are 7 saveway, 8 ftppath and 9 fpath.
                    myCommand.CommandText = "select fileno,fname,version,people2,udate,bytes,ftype,saveway,ftppath,fpath from oldVersion where id=@id";
                    myCommand.Parameters.AddWithValue("@id", recordId);
                    SqlDataReader myData = myCommand.ExecuteReader();
                    string[] strArray = new string[7];
                    //存放treeId
                    string treeId = "";
                    
                    if (myData.Read())
                    {
                        strArray[0] = Convert.ToString(myData[0]).Trim();
                        // The tree id comes from vtfile by file number, with the number passed
                        // through sqlQuote. Both path formulas below depend on this value.
                        treeId = LDBcon.comClassRetStr("select treeid from vtfile where fileno=" + sqlQuote(strArray[0]), "treeid").Trim();
                        //赋值给几个参数
                        filenoo = Convert.ToString(myData[0]).Trim();
                        strArray[1] = Convert.ToString(myData[1]).Trim();
                        strArray[2] = Convert.ToString(myData[2]).Trim();
                        strArray[3] = Convert.ToString(myData[3]).Trim();
                        if (myData[4].ToString().Trim() != "")
                        {
                            strArray[4] = Convert.ToDateTime(myData[4]).ToString("yyyy-MM-dd");
                        }
                        else
                        {
                            strArray[4] = "";
                        }
                        strArray[5] = Convert.ToString(myData[5]).Trim();
                        strArray[6] = Convert.ToString(myData[6]).Trim();
                        filename = strArray[1];
                        filelx = strArray[6];
                        // Lowercased here, so the comparisons below need no ToLower.
                        savetype = Convert.ToString(myData[7]).Trim().ToLower();
                        fileftp = Convert.ToString(myData[8]).Trim();
                        //判断文件是保存在服务器还是boss机里
                        if (savetype == "folder")
                        {
                            // Same three-part join as in the vtfile branch, with the looked-up
                            // treeId.
                            folderFile_path = sysftp.cutftpTail(ftpPath) + sysftp.cutftpTail(LDBcon.getTotalPath(treeId, "folder").Substring(2)) + Convert.ToString(myData[9]).Trim();
                        }
                        else if (savetype == "ftp")
                        {

                            // FTP source: the tree node's ftp path followed by this row's ftppath
                            // column.
                            ftpFile_path = sysftp.cutftpTail(LDBcon.getTotalPath(treeId, "ftp")) + Convert.ToString(myData[8]).Trim();
                        }

                    }
                    myData.Close();
                   
                    ListViewItem item1 = new ListViewItem(strArray);
                    listView1.Items.Add(item1);
                }
                catch
                {
                    if (english_ver == false)
                    {
                        MessageBox.Show("下载出错,请检查文件是否存在！");
                    }
                    else
                    {
                        MessageBox.Show("Error in downloading ! Please check its existing .");
                    }
                }
                finally
                {
                    con.Close();
                }

            }

            //判断并加载msgAttachs中的文件下载信息
            else  if (tableName.Trim().ToLower() == "msgattachs")
            {
                // Message attachments store only an id, a name and a storage mode. The other five
                // cells are blank, and filenoo and filelx are not set here.
                try
                {
                    SqlCommand myCommand = con.CreateCommand();
                    myCommand.CommandText = "select id,attname ,saveWay from msgattachs where id=@id";
                    myCommand.Parameters.AddWithValue("@id", recordId);
                    SqlDataReader myData = myCommand.ExecuteReader();
                    string[] strArray = new string[7];
                   
                    if (myData.Read())
                    {

                        //赋值给几个参数
                        strArray[0] = Convert.ToString(myData[0]).Trim();
                        strArray[1] = Convert.ToString(myData[1]).Trim();
                        // Not lowercased. button1_Click accepts only "database" for this table, in
                        // any case.
                        savetype = Convert.ToString(myData[2]).Trim();
                        // There is no type column, so button1_Click saves the attachment under
                        // this name alone, without adding an extension.
                        filename = strArray[1];
                        strArray[2] = "";
                        strArray[3] = "";
                        strArray[4] = "";
                        strArray[5] = "";
                        strArray[6] = "";
                    }
                    myData.Close();
                   
                    ListViewItem item1 = new ListViewItem(strArray);
                    listView1.Items.Add(item1);

                }
                catch
                {
                    if (english_ver == false)
                    {
                        MessageBox.Show("下载出错,请检查文件是否存在！");
                    }
                    else
                    {
                        MessageBox.Show("Error in downloading ! Please check its existing .");
                    }
                }
                finally
                {
                    con.Close();
                }
            }
            //判断并加载attachment中的文件下载信息
            else if (tableName.Trim().ToLower() == "attfile")
            {
                // Declared outside the try because it is filled inside the Read block.
                string treeId = "";
                try
                {
                    SqlCommand myCommand = con.CreateCommand();
                    // The indices are 0 fileno, 1 attfname, 2 adder, 3 cdate, 4 bytes, 5 ftype, 6
                    // saveway, 7 ftppath, 8 fpath.
                    myCommand.CommandText = "select fileno,attfname,adder,cdate,bytes,ftype,saveway,ftppath,fpath from attfile where id=@id";
                    myCommand.Parameters.AddWithValue("@id", recordId);
                    
                    SqlDataReader myData = myCommand.ExecuteReader();
                    string[] strArray = new string[7];
                   
                    if (myData.Read())
                    {
                        strArray[0] = Convert.ToString(myData[0]).Trim();
                        // As with old versions, the tree node is found through the parent vtfile
                        // row with the same file number.
                        treeId = LDBcon.comClassRetStr("select treeid from vtfile where fileno=" + sqlQuote(strArray[0]), "treeid").Trim();
                        //赋值给几个参数
                        filenoo = Convert.ToString(myData[0]).Trim();
                        strArray[1] = Convert.ToString(myData[1]).Trim();
                        // adder is shown in the third column, and the fourth stays empty.
                        strArray[2] = Convert.ToString(myData[2]).Trim();
                        strArray[3] = "";
                        if (myData[3].ToString().Trim() != "")
                        {
                            strArray[4] = Convert.ToDateTime(myData[3]).ToString("yyyy-MM-dd");
                        }
                        else
                        {
                            strArray[4] = "";
                        }
                        strArray[5] = Convert.ToString(myData[4]).Trim();
                        strArray[6] = Convert.ToString(myData[5]).Trim();
                        filename = strArray[1];
                        filelx = strArray[6];
                        // Lowercased here, so the comparisons below need no ToLower.
                        savetype = Convert.ToString(myData[6]).Trim().ToLower();
                        fileftp = Convert.ToString(myData[7]).Trim();
                        //判断文件是保存在服务器还是boss机里
                        if (savetype == "folder")
                        {

                            // Same three-part join as in the vtfile branch, with fpath at index 8.
                            folderFile_path = sysftp.cutftpTail(ftpPath) + sysftp.cutftpTail(LDBcon.getTotalPath(treeId, "folder").Substring(2)) + Convert.ToString(myData[8]).Trim();
                        }
                        else if (savetype == "ftp")
                        {
                            // FTP source: the tree node's ftp path followed by ftppath at index 7.
                            ftpFile_path = sysftp.cutftpTail(LDBcon.getTotalPath(treeId, "ftp")) + Convert.ToString(myData[7]).Trim();
                        }

                    }
                    myData.Close();
                   
                    ListViewItem item1 = new ListViewItem(strArray);
                    listView1.Items.Add(item1);

                }
                catch
                {
                    if (english_ver == false)
                    {
                        MessageBox.Show("下载出错,请检查文件是否存在！");
                    }
                    else
                    {
                        MessageBox.Show("Error in downloading ! Please check its existing .");
                    }
                }
                finally
                {
                    con.Close();
                }
            }

        }

        /*加入：以下接口安全操作均是COM Objects for Initializing and Scripting Safety */
        public int GetInterfaceSafetyOptions(ref System.Guid riid, ref int pdwSupportedOptions, ref int pdwEnabledOptions)
        {
            // Placeholder only: each case of the switch below assigns retval.
            int retval = E_FAIL;
            //make sure we have the correct GUID:
            string strGUID = riid.ToString("B");

            //always return the supported options:
            pdwSupportedOptions = INTERFACESAFE_FOR_UNTRUSTED_CALLER | INTERFACESAFE_FOR_UNTRUSTED_DATA;

            // The Guid is turned into its "B" string form, and that string is compared exactly
            // against the constant labels.
            switch (strGUID)
            {
                case _IID_IDispatch:
                case _IID_IDispatchEx:
                    retval = S_OK;
                    // Cleared first so that a false flag reports no enabled options.
                    pdwEnabledOptions = 0x0;

                    //we are a COM visible .NET assembly, and support IDispatch
                    //enable safe for scripting if _fSafeForScripting is true:
                    if (_fSafeForScripting == true)
                        pdwEnabledOptions = INTERFACESAFE_FOR_UNTRUSTED_CALLER;
                    // Enables only the caller bit, never the data bit.
                    break;

                case _IID_IPersistStorage:
                case _IID_IPersistStream:
                case _IID_IPersistPropertyBag:
                    retval = S_OK;
                    // Cleared first, then only the data bit is enabled.
                    pdwEnabledOptions = 0x0;

                    //we are a COM visible .NET assembly, and support the various
                    //persistence interfaces
                    //enable safe initializing if _fSafeForInitializing is true:
                    if (_fSafeForInitializing == true)
                        pdwEnabledOptions = INTERFACESAFE_FOR_UNTRUSTED_DATA;
                    break;
                default:
                    // pdwEnabledOptions is left as the caller passed it, but pdwSupportedOptions
                    // was already set to 3 above.
                    retval = E_NOINTERFACE;
                    break;
            }
            return retval;
        }

        public int SetInterfaceSafetyOptions(ref System.Guid riid, int dwOptionSetMask, int dwEnabledOptions)
        {
            // Stays E_FAIL when a known interface asks for the wrong options.
            int retval = E_FAIL;
            //make sure we have the correct GUID:
            string strGUID = riid.ToString("B");

            switch (strGUID)
            {
                case _IID_IDispatch:
                case _IID_IDispatchEx:
                    // Only the bits selected by the mask are compared, and they must be exactly
                    // the caller bit. Mask 3 with enabled 1 gives 1, which is accepted. Mask 3
                    // with enabled 3 gives 3, which returns E_FAIL.
                    if (((dwEnabledOptions & dwOptionSetMask) == INTERFACESAFE_FOR_UNTRUSTED_CALLER) &&
                        (_fSafeForScripting == true))
                        retval = S_OK;
                    break;
                case _IID_IPersistStorage:
                case _IID_IPersistStream:
                case _IID_IPersistPropertyBag:
                    // The same test for the data bit. Mask 2 with enabled 2 gives 2, which is
                    // accepted. Mask 3 with enabled 1 gives 1, which returns E_FAIL.
                    if (((dwEnabledOptions & dwOptionSetMask) == INTERFACESAFE_FOR_UNTRUSTED_DATA) &&
                        (_fSafeForInitializing == true))
                        retval = S_OK;
                    break;
                default:
                    retval = E_NOINTERFACE;
                    break;
            }
            return retval;
        }

        //插入操作日志
        protected void insertvtLog(string uName, string LogContent, string LogObject, DateTime LogDate)
        {

            //获取登录的IP段
            IPHostEntry ipEntry = System.Net.Dns.Resolve(System.Environment.MachineName);
            // Records the first address that the machine name resolves to, or an empty string when
            // the list is empty.
            string ip = "";
            if (ipEntry.AddressList.Length > 0)
                ip = ipEntry.AddressList[0].ToString();

            // All five values are sent as parameters. Null strings become empty strings below.
            string str = "insert into vtLog (uname,ip, logContent, logObject,logDate) values (@uname,@ip,@logContent,@logObject,@logDate)";
            // Uses its own connection from LDBcon and closes it in the finally.
            SqlConnection conn = LDBcon.getcon();
            conn.Open();
            // A transaction around one insert, so a failed insert is rolled back.
            SqlTransaction myTran = conn.BeginTransaction();
            try
            {
                SqlCommand mycmd = new SqlCommand(str, conn, myTran);
                mycmd.CommandType = System.Data.CommandType.Text;
                mycmd.Parameters.AddWithValue("@uname", uName ?? "");
                mycmd.Parameters.AddWithValue("@ip", ip);
                mycmd.Parameters.AddWithValue("@logContent", LogContent ?? "");
                mycmd.Parameters.AddWithValue("@logObject", LogObject ?? "");
                mycmd.Parameters.AddWithValue("@logDate", LogDate);
                mycmd.ExecuteNonQuery();
                myTran.Commit();
            }
            catch
            {
                // The exception is swallowed here, so a failed log insert never reaches
                // button1_Click and the success message still appears.
                myTran.Rollback();
            }
            finally
            {
                conn.Close();
            }

        }
        //判断当前选择路径下是否有重复的文件名
        protected bool checkSameFile(string path, string fname)
        {
            // Lists the files directly in path only, not in subfolders. A missing folder throws,
            // and the caller's catch shows the error.
            string[] sa = System.IO.Directory.GetFiles(path);
            foreach (string s in sa)
            {
                // Compares the text after the last backslash with the == operator, so the match is
                // case-sensitive: "A.doc" does not match "a.doc".
                if (fname == s.Substring(s.LastIndexOf("\\") + 1))
                {
                    return true;
                }
            }
            return false;
        }

        //取得保存到所选目录下的本地文件完整路径
        private static string localTarget(string folder, string name)
        {
            // Normalizes the folder and ensures exactly one trailing separator. For example,
            // "D:\Docs" and "D:\Docs\" both become "D:\Docs\".
            string baseDir = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            // GetFileName keeps only the last part of name, so "..\x.doc" becomes "x.doc". A null
            // name becomes empty.
            string target = Path.GetFullPath(Path.Combine(baseDir, Path.GetFileName(name ?? "")));
            // Rejects any result outside the folder, or equal to the folder itself (an empty
            // name). The IOException reaches the button handler's catch, which displays its
            // message.
            if (!target.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase) || target.Length == baseDir.Length)
            {
                throw new IOException("Invalid file name: " + name);
            }
            return target;
        }

        //将值转为SQL字符串常量
        protected static string sqlQuote(string value)
        {
            // Doubles each single quote and wraps the value, so it's becomes 'it''s' and null
            // becomes ''. Used wherever a value is concatenated into SQL text.
            return "'" + (value == null ? "" : value.Replace("'", "''")) + "'";
        }

        /// <summary>
        /// Uses only the fields set by Cstc, branching on tableName. For the three FTP-capable
        /// tables, savetype selects FTP, database blob or folder copy. Any exception is shown as a
        /// message and the success message is skipped.
        /// </summary>
        private void button1_Click(object sender, System.EventArgs e)
        {
            if (tableName.Trim().ToLower() == "vtfile") //判断并执行正常发文件的下载过程
            {
                try
                {
                    FolderBrowserDialog mydialog = new FolderBrowserDialog();
                    // The dialog result is not checked. A cancel leaves SelectedPath empty, and
                    // the check below returns.
                    mydialog.ShowDialog();
                    string selectPath = mydialog.SelectedPath;
                    // The FTP login and password are read before the folder check, so they are
                    // fetched even when the user cancels.
                    string ftpUser = sysftp.getFtpUserPwd("ftplogin");
                    string ftpPwd = sysftp.getFtpUserPwd("ftppwd");


                    //判断是否选择下载路径
                    if (selectPath.Trim() == "")
                    {
                        return;
                    }

                    //判断所选路径下是否有重复文件名
                    if (checkSameFile(selectPath, filename + "." + filelx) == true)
                    {
                        if (english_ver == false)
                        {
                            DialogResult dr = MessageBox.Show("路径下存在相同名称的文件，覆盖该文件吗?", "系统提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                            // Yes falls through to overwrite. Any other answer ends the click with
                            // no download.
                            if (dr == DialogResult.Yes)
                            {
                            }
                            else
                                return;
                        }
                        else
                        {
                            DialogResult dr = MessageBox.Show("File with a same file name is  existing, overwrite it ?", "Reminder", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                            if (dr == DialogResult.Yes)
                            {
                            }
                            else
                                return;
                        }

                    }

                    if (savetype.ToLower() == "ftp")
                    {
                        // FTP copy from ftpFile_path, built in Cstc from the tree node's ftp path.
                        CryptoHelp.downloadfile(ftpUser, ftpPwd, ftpFile_path, localTarget(selectPath, filename + "." + filelx));

                    }
                    else if (savetype.ToLower() == "database")
                    {
                        // Reads the fcontents blob of this record. The id is passed through
                        // sqlQuote because the query is built as text.
                        Fileupload.SqlBlobToLocal("select fcontents from vtfile where id=" + sqlQuote(recordId), localTarget(selectPath, filename + "." + filelx));
                    }
                    //文件保存在指定的计算机上
                    else if (savetype.ToLower() == "folder")
                    {
                        // Folder mode copies from folderFile_path through Download_ftpFile.
                        CryptoHelp.Download_ftpFile(folderFile_path, localTarget(selectPath, filename + "." + filelx));
                    }
                    //将用户下载文件的操作写入操作日志
                    if (english_ver == false)
                    {
                        // The log entry records the file number kept by Cstc.
                        insertvtLog(uname, "下载文件： " + filenoo, "文件下载操作", System.DateTime.Now);
                    }
                    else
                    {
                        insertvtLog(uname, "Download : " + filenoo, "Operation of downloading file", System.DateTime.Now);
                    }
                }
                catch (Exception ex)
                {
                    // Returning here skips the success message.
                    MessageBox.Show(ex.Message);
                    return;
                }
                if (english_ver == false)
                {
                    MessageBox.Show("下载成功！");
                }
                else
                {
                    MessageBox.Show("Download file successfully !");
                }
            }
            else if (tableName.Trim().ToLower() == "pfile") //判断并执行下载个人文件的过程
            {
                // Personal files are always in folder mode, need no FTP login, and are not logged.
                try
                {
                    FolderBrowserDialog mydialog = new FolderBrowserDialog();
                    mydialog.ShowDialog();
                    string selectPath = mydialog.SelectedPath;

                    //判断是否选择下载路径
                    if (selectPath.Trim() == "")
                    {
                        return;
                    }

                    //判断所选路径下是否有重复文件名
                    if (checkSameFile(selectPath, filename + "." + filelx) == true)
                    {
                        if (english_ver == false)
                        {
                            DialogResult dr = MessageBox.Show("路径下存在相同名称的文件，覆盖该文件吗?", "系统提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                            if (dr == DialogResult.Yes)
                            {
                            }
                            else
                                return;
                        }
                        else
                        {
                            DialogResult dr = MessageBox.Show("File with a same file name is  existing, overwrite it ?", "Reminder", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                            if (dr == DialogResult.Yes)
                            {
                            }
                            else
                                return;
                        }

                    }

                    // Uses folderFile_path, which Cstc builds through getTotalPath_pfile.
                    CryptoHelp.Download_ftpFile(folderFile_path, localTarget(selectPath, filename + "." + filelx));
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    return;
                }
                if (english_ver == false)
                {
                    MessageBox.Show("下载成功！");
                }
                else
                {
                    MessageBox.Show("Download file successfully !");
                }

            }
            else if (tableName.Trim().ToLower() == "oldversion")  //判断并执行下载oldVersion表中文件的过程
            {
                // Same flow as vtfile, except that the FTP login is fetched after the overwrite
                // check and the log also records the version.
                try
                {
                    FolderBrowserDialog mydialog = new FolderBrowserDialog();
                    mydialog.ShowDialog();
                    string selectPath = mydialog.SelectedPath;




                    //判断是否选择下载路径
                    if (selectPath.Trim() == "")
                    {
                        return;
                    }
                    //判断所选路径下是否有重复文件名
                    if (checkSameFile(selectPath, filename + "." + filelx) == true)
                    {
                        if (english_ver == false)
                        {
                            DialogResult dr = MessageBox.Show("路径下存在相同名称的文件，覆盖该文件吗?", "系统提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                            if (dr == DialogResult.Yes)
                            {
                            }
                            else
                                return;
                        }
                        else
                        {
                            DialogResult dr = MessageBox.Show("File with a same file name is  existing, overwrite it ?", "Reminder", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                            if (dr == DialogResult.Yes)
                            {
                            }
                            else
                                return;
                        }

                    }
                    string ftpUser = sysftp.getFtpUserPwd("ftplogin");
                    string ftpPwd = sysftp.getFtpUserPwd("ftppwd");
                    //文件保存在ftp服务器上
                    if (savetype.ToLower() == "ftp")
                    {
                        CryptoHelp.downloadfile(ftpUser, ftpPwd, ftpFile_path, localTarget(selectPath, filename + "." + filelx));

                    }
                    else if (savetype.ToLower() == "database")
                    {
                        // The blob comes from oldVersion instead of vtfile.
                        Fileupload.SqlBlobToLocal("select fcontents from oldVersion where id=" + sqlQuote(recordId), localTarget(selectPath, filename + "." + filelx));
                    }
                    //文件保存在指定的计算机上
                    else if (savetype.ToLower() == "folder")
                    {
                        CryptoHelp.Download_ftpFile(folderFile_path, localTarget(selectPath, filename + "." + filelx));
                    }
                    //将用户下载历史版本文件的操作写入操作日志
                    if (english_ver == false)
                    {
                        // Makes an extra query to read this record's version for the log text.
                        insertvtLog(uname, "下载文件：" + filenoo + " 的历史版本,版本号：" + LDBcon.comClassRetStr("select version from oldVersion where id=" + sqlQuote(recordId), "version"), "文件下载操作", System.DateTime.Now);
                    }
                    else
                    {
                        insertvtLog(uname, "Download the old version of :" + filenoo + " ,Version No. is " + LDBcon.comClassRetStr("select version from oldVersion where id=" + sqlQuote(recordId), "version"), "Operation of downloading file", System.DateTime.Now);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    return;
                }
                if (english_ver == false)
                {
                    MessageBox.Show("下载成功！");
                }
                else
                {
                    MessageBox.Show("Download file successfully !");
                }
            }

            //判断并执行下载msgAttachs表中文件的过程
            else if (tableName.Trim().ToLower() == "msgattachs")
            {
                // There is no overwrite check for attachments. localTarget uses filename alone,
                // because Cstc stores no type for this table.
                try
                {
                    FolderBrowserDialog mydialog = new FolderBrowserDialog();
                    mydialog.ShowDialog();
                    string selectPath = mydialog.SelectedPath;

                    //判断是否选择下载路径
                    if (selectPath.Trim() == "")
                    {
                        return;
                    }

                    //服务器上只能是保存在数据中
                    if (savetype.ToLower() == "database")
                    {
                        // Only database storage is handled for this table.
                        Fileupload.SqlBlobToLocal("select fcontents from msgattachs where id=" + sqlQuote(recordId), localTarget(selectPath, filename));
                    }
                    else
                    {
                        // Any other mode shows a message and returns before the success message.
                        if (english_ver == false)
                        {
                            MessageBox.Show("文件保存方式有误");
                        }
                        else
                        {
                            MessageBox.Show("Wrong file saving way !");
                        }
                        return;
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    return;
                }
                if (english_ver == false)
                {
                    MessageBox.Show("下载成功！");
                }
                else
                {
                    MessageBox.Show("Download file successfully !");
                }
            }

            //判断并执行下载attfile中文件的过程
            else if (tableName.Trim().ToLower() == "attfile")
            {
                // Same flow as vtfile, reading the blob from attfile and logging the attachment
                // name.
                try
                {
                    FolderBrowserDialog mydialog = new FolderBrowserDialog();
                    mydialog.ShowDialog();
                    string selectPath = mydialog.SelectedPath;
                    string ftpUser = sysftp.getFtpUserPwd("ftplogin");
                    string ftpPwd = sysftp.getFtpUserPwd("ftppwd");
                    //判断是否选择下载路径
                    if (selectPath.Trim() == "")
                    {
                        return;
                    }

                    //判断所选路径下是否有重复文件名
                    if (checkSameFile(selectPath, filename + "." + filelx) == true)
                    {
                        if (english_ver == false)
                        {
                            DialogResult dr = MessageBox.Show("路径下存在相同名称的文件，覆盖该文件吗?", "系统提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                            if (dr == DialogResult.Yes)
                            {
                            }
                            else
                                return;
                        }
                        else
                        {
                            DialogResult dr = MessageBox.Show("File with a same file name is  existing, overwrite it ?", "Reminder", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                            if (dr == DialogResult.Yes)
                            {
                            }
                            else
                                return;
                        }

                    }
                    //文件保存在ftp服务器上
                    if (savetype.ToLower() == "ftp")
                    {

                        CryptoHelp.downloadfile(ftpUser, ftpPwd, ftpFile_path, localTarget(selectPath, filename + "." + filelx));

                    }
                    else if (savetype.ToLower() == "database")
                    {
                        Fileupload.SqlBlobToLocal("select fcontents from attfile where id=" + sqlQuote(recordId), localTarget(selectPath, filename + "." + filelx));
                    }
                    //文件保存在指定的计算机上
                    else if (savetype.ToLower() == "folder")
                    {
                        CryptoHelp.Download_ftpFile(folderFile_path, localTarget(selectPath, filename + "." + filelx));
                    }

                    //将用户下载附件文件的操作写入操作日志
                    if (english_ver == false)
                    {
                        // Makes an extra query for attfname so the log names the attachment as
                        // well as its parent file number.
                        insertvtLog(uname, "下载文件：" + filenoo + " 的附件,附件名称：" + LDBcon.comClassRetStr("select attfname from attfile where id=" + sqlQuote(recordId), "attfname"), "文件下载操作", System.DateTime.Now);
                    }
                    else
                    {
                        insertvtLog(uname, "Download the attachment of " + filenoo + ",attachment name is " + LDBcon.comClassRetStr("select attfname from attfile where id=" + sqlQuote(recordId), "attfname"), "Operation of downloading file", System.DateTime.Now);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    return;
                }
                if (english_ver == false)
                {
                    MessageBox.Show("下载成功！");
                }
                else
                {
                    MessageBox.Show("Download file successfully !");
                }
            }
        }
    }
}
