using System;
using System.IO;
using System.Net;
using System.Data;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Runtime.InteropServices;
using briledor.dbClass;

namespace briledor
{
    /// <summary>
    /// 批量添加控件: Document/lotAdd.aspx 与 pfile/createpfile.aspx 把参数交给它,
    /// 用户选择本地文件后上传为受控文件(vtfile)、旧版本(oldversion)或个人文件(pfile)。
    /// </summary>
    [Guid("5D3B1B9E-6C1A-4F52-9E0C-2B8B7C1D4A61")] //让该类可以在web上被调用
    public partial class UserControl1 : System.Windows.Forms.UserControl, IObjectSafety
    {
        //**加入接口安全选项**
        private const string _IID_IDispatch = "{00020400-0000-0000-C000-000000000046}";
        private const string _IID_IDispatchEx = "{a6ef9860-c720-11d0-9337-00a0c90dcaa9}";
        private const string _IID_IPersistStorage = "{0000010A-0000-0000-C000-000000000046}";
        private const string _IID_IPersistStream = "{00000109-0000-0000-C000-000000000046}";
        private const string _IID_IPersistPropertyBag = "{37D84F60-42CB-11CE-8135-00AA004BB851}";
        private const int INTERFACESAFE_FOR_UNTRUSTED_CALLER = 0x00000001;
        private const int INTERFACESAFE_FOR_UNTRUSTED_DATA = 0x00000002;
        private const int S_OK = 0;
        private const int E_FAIL = unchecked((int)0x80004005);
        private const int E_NOINTERFACE = unchecked((int)0x80004002);
        private bool _fSafeForScripting = true;
        private bool _fSafeForInitializing = true;

        //登录用户
        protected string loginid = "";
        //文件加密口令
        protected string key = "";
        //类别ID / 旧文件的文件编号 / 个人文件夹ID
        protected string tblId = "";
        //添加后是否删除本地文件 ("del" / "notDel")
        protected string delLocal = "";
        //默认文件状态
        protected string fileState = "";
        //添加类型: "vtfile" / "oldversion" / "pfile"
        protected string kind = "";

        public UserControl1()
        {
            // 该调用是 Windows.Forms 窗体设计器所必需的。
            InitializeComponent();
        }

        private void UserControl1_Load(object sender, System.EventArgs e)
        {
            listView1.View = View.Details;
            listView1.GridLines = true;
            listView1.Columns.Add("文件名称(File Name)", 160);
            listView1.Columns.Add("文件大小(Size)", 90);
            listView1.Columns.Add("本地路径(Local Path)", 260);
            listView1.Columns.Add("状态(State)", 150);
        }

        //插入控件后，由页面的脚本交给控件连接数据库和添加文件所需的参数
        public void Cstc(string sqlconn, string u_loginid, string pwd, string id, string isdelLocal, string addFileState, string addKind)
        {
            LDBcon.conStr = DESHelper.DecryptDES(sqlconn, pwd);
            Fileupload.conStr = LDBcon.conStr;
            loginid = u_loginid;
            key = pwd;
            tblId = id;
            delLocal = isdelLocal;
            fileState = addFileState;
            kind = addKind.Trim().ToLower();
        }

        //选择本地文件
        private void button1_Click(object sender, EventArgs e)
        {
            OpenFileDialog mydialog = new OpenFileDialog();
            mydialog.Multiselect = true;
            mydialog.ShowDialog();
            //未选择文件时 FileNames 为空
            foreach (string f in mydialog.FileNames)
            {
                if (f.Trim() == "" || !File.Exists(f))
                    continue;
                listView1.Items.Add(new ListViewItem(new string[] { Path.GetFileName(f), new FileInfo(f).Length.ToString(), f, "" }));
            }
        }

        //上传列表中的文件
        private void button2_Click(object sender, EventArgs e)
        {
            int ok = 0, failed = 0;
            foreach (ListViewItem item in listView1.Items)
            {
                if (item.SubItems[3].Text.StartsWith("OK"))
                    continue;
                try
                {
                    item.SubItems[3].Text = "OK " + addFile(item.SubItems[2].Text);
                    ok++;
                }
                catch (Exception ex)
                {
                    item.SubItems[3].Text = ex.Message;
                    failed++;
                }
            }
            MessageBox.Show("添加成功 " + ok + " 个文件，失败 " + failed + " 个 (Added " + ok + ", failed " + failed + ")");
        }

        //按类型添加一个文件，返回其文件编号
        protected string addFile(string path)
        {
            string name = Path.GetFileName(path);
            string fname = Path.GetFileNameWithoutExtension(path);
            string ftype = Path.GetExtension(path).TrimStart('.').ToLower();
            byte[] content = File.ReadAllBytes(path);
            string fileno;
            if (kind == "vtfile")
                fileno = addVtfile(name, fname, ftype, content);
            else if (kind == "oldversion")
                fileno = addOldVersion(name, fname, ftype, content);
            else if (kind == "pfile")
                fileno = addPfile(name, fname, ftype, content);
            else
                throw new Exception("未知的添加类型 (Unknown kind): " + kind);
            if (delLocal == "del")
                File.Delete(path);
            return fileno;
        }

        //受控文件: 按类别的编号规则编号，按类别的保存方式保存，写入vtFile和审批表
        protected string addVtfile(string name, string fname, string ftype, byte[] content)
        {
            DataRow tree = getRow("select treename,fc,intnum,saveWay,checker,approver,sender,lendapprover,updateapprover,delapprover from vttree where treeid=@id", "@id", Convert.ToInt32(tblId));
            if (tree == null)
                throw new Exception("文件类别不存在 (No such category)");
            int treeid = Convert.ToInt32(tblId);
            string fc = Convert.ToString(tree["fc"]).Trim();
            string intnum = Convert.ToString(tree["intnum"]).Trim();
            string fileno = "";
            if (fc.Contains("$"))
            {
                foreach (string s in fc.Split('$'))
                    if (s.Trim() != "")
                        fileno += document.getFileno_rule(s, loginid, tblId);
            }
            else if (intnum != "")
                fileno = document.CheckNext(document.getFrule(treeid), treeid);
            if (fileno == "")
                throw new Exception("该类别没有设置编号规则 (No numbering rule)");
            if (getRow("select id from vtfile where fileno=@fileno", "@fileno", fileno) != null)
                throw new Exception("文件编号已存在 (File No. exists): " + fileno);

            string saveway = Convert.ToString(tree["saveWay"]).Trim().ToLower();
            if (saveway == "")
                saveway = "database";
            string ffname = fileno + "-" + name;
            store(saveway, document.getTotalPath(tblId, "ftp"), document.getTotalPath(tblId, "folder"), ffname, content);

            SqlConnection con = LDBcon.getcon();
            con.Open();
            SqlTransaction tran = con.BeginTransaction();
            try
            {
                SqlCommand cmd = new SqlCommand("insert into vtFile (loginid,fileno,fname,treeid,treename,sector,people,checker,approver,sender,lendapprover,updateapprover,delapprover,filestate,ftype,bytes,cdate,keywords,ffname,saveway,fcontents,ftppath,fpath) " +
                    "values (@loginid,@fileno,@fname,@treeid,@treename,@sector,@loginid,@checker,@approver,@sender,@lendapprover,@updateapprover,@delapprover,@filestate,@ftype,@bytes,@cdate,@fname,@ffname,@saveway,@fcontents,@ftppath,@fpath)", con, tran);
                cmd.Parameters.AddWithValue("@loginid", loginid);
                cmd.Parameters.AddWithValue("@fileno", fileno);
                cmd.Parameters.AddWithValue("@fname", fname);
                cmd.Parameters.AddWithValue("@treeid", treeid);
                DataRow user = getRow("select dept from vtuser where loginid=@loginid", "@loginid", loginid);
                cmd.Parameters.AddWithValue("@sector", user == null ? "" : Convert.ToString(user["dept"]).Trim());
                foreach (string c in new string[] { "treename", "checker", "approver", "sender", "lendapprover", "updateapprover", "delapprover" })
                    cmd.Parameters.AddWithValue("@" + c, Convert.ToString(tree[c]).Trim());
                cmd.Parameters.AddWithValue("@filestate", fileState);
                addFileParams(cmd, saveway, ftype, content, ffname);
                cmd.ExecuteNonQuery();
                if (fileState == "待审核文件")
                    document.addToApproveFile(fileno, Convert.ToString(tree["checker"]).Trim(), "待审", con, tran);
                else if (fileState == "待批准文件")
                    document.addToApproveFile(fileno, Convert.ToString(tree["approver"]).Trim(), "待批", con, tran);
                tran.Commit();
            }
            catch
            {
                tran.Rollback();
                throw;
            }
            finally
            {
                con.Close();
            }
            if (intnum != "")
                document.updateFrule(treeid);
            return fileno;
        }

        //旧版本: 给文件编号为tblId的文件加一个旧版本，按该文件的保存方式保存
        protected string addOldVersion(string name, string fname, string ftype, byte[] content)
        {
            DataRow doc = getRow("select treeid,saveway,people from vtfile where fileno=@fileno", "@fileno", tblId);
            if (doc == null)
                throw new Exception("文件不存在 (No such document): " + tblId);
            string treeid = Convert.ToString(doc["treeid"]).Trim();
            string saveway = Convert.ToString(doc["saveway"]).Trim().ToLower();
            string version = "0." + (Convert.ToInt32(getRow("select count(*) as n from oldversion where fileno=@fileno", "@fileno", tblId)["n"]) + 1);
            string ffname = tblId + "-" + version + "-" + name;
            store(saveway, document.getTotalPath(treeid, "ftp"), document.getTotalPath(treeid, "folder"), ffname, content);

            SqlConnection con = LDBcon.getcon();
            SqlCommand cmd = new SqlCommand("insert into oldversion (fileno,fname,ffname,version,cdate,udate,people,people2,memo,saveWay,ftype,bytes,fcontents,ftppath,fpath) " +
                "values (@fileno,@fname,@ffname,@version,@cdate,@cdate,@people,@people2,@memo,@saveway,@ftype,@bytes,@fcontents,@ftppath,@fpath)", con);
            cmd.Parameters.AddWithValue("@fileno", tblId);
            cmd.Parameters.AddWithValue("@fname", fname);
            cmd.Parameters.AddWithValue("@version", version);
            cmd.Parameters.AddWithValue("@people", Convert.ToString(doc["people"]).Trim());
            cmd.Parameters.AddWithValue("@people2", loginid);
            cmd.Parameters.AddWithValue("@memo", "批量添加旧版本");
            addFileParams(cmd, saveway, ftype, content, ffname);
            execute(con, cmd);
            return tblId;
        }

        //个人文件: 按个人文件夹的保存方式存入该文件夹，写入pfile
        protected string addPfile(string name, string fname, string ftype, byte[] content)
        {
            DataRow folder = getRow("select saveWay from pfolder where folderid=@id", "@id", Convert.ToInt32(tblId));
            if (folder == null)
                throw new Exception("个人文件夹不存在 (No such folder)");
            string saveway = Convert.ToString(folder["saveWay"]).Trim().ToLower();
            if (saveway == "")
                saveway = "folder";
            string url = folderUrl(document.getTotalPath_pfile(tblId, "folder")) + name;
            string fileno = "P" + document.getFileno_rule("nows", loginid, "") + "-" + getRow("select isnull(max(id),0)+1 as n from pfile")["n"];
            if (saveway == "ftp")
                CryptoHelp.uploadfile(ftpMkdirs(url), new MemoryStream(content), key);
            else if (saveway == "folder")
                ftpPut(url, content);

            SqlConnection con = LDBcon.getcon();
            SqlCommand cmd = new SqlCommand("insert into pfile (fileno,fname,folderno,ftype,bytes,version,cdate,saveWay,fcontents,fPath,ftpPath) " +
                "values (@fileno,@fname,@folderno,@ftype,@bytes,'1.0',@cdate,@saveway,@fcontents,@fpath,@ftppath)", con);
            cmd.Parameters.AddWithValue("@fileno", fileno);
            cmd.Parameters.AddWithValue("@fname", fname);
            cmd.Parameters.AddWithValue("@folderno", Convert.ToInt32(tblId));
            addFileParams(cmd, saveway, ftype, content, name);
            cmd.Parameters["@ftppath"].Value = saveway == "ftp" ? (object)url : DBNull.Value;
            cmd.Parameters["@fpath"].Value = saveway == "database" ? DBNull.Value : (object)("/" + name);
            execute(con, cmd);
            return fileno;
        }

        //文件行共有的列: 类型、大小、日期、保存方式，以及按保存方式的内容或路径
        protected void addFileParams(SqlCommand cmd, string saveway, string ftype, byte[] content, string ffname)
        {
            cmd.Parameters.AddWithValue("@ftype", ftype);
            cmd.Parameters.AddWithValue("@bytes", (double)content.Length);
            cmd.Parameters.AddWithValue("@cdate", DateTime.Now);
            cmd.Parameters.AddWithValue("@ffname", ffname);
            cmd.Parameters.AddWithValue("@saveway", saveway);
            cmd.Parameters.Add("@fcontents", SqlDbType.Image).Value = saveway == "database" ? (object)content : DBNull.Value;
            cmd.Parameters.AddWithValue("@ftppath", saveway == "ftp" ? (object)("/" + ffname) : DBNull.Value);
            cmd.Parameters.AddWithValue("@fpath", saveway == "folder" ? (object)("/" + ffname) : DBNull.Value);
        }

        //按保存方式存放: ftp 加密上传到类别的ftp路径; folder 写入类别文件夹
        protected void store(string saveway, string ftpDir, string folderDir, string ffname, byte[] content)
        {
            if (saveway == "ftp")
                CryptoHelp.uploadfile(ftpMkdirs(sysFtp.addftpTail(ftpDir) + ffname), new MemoryStream(content), key);
            else if (saveway == "folder")
                ftpPut(folderUrl(folderDir) + ffname, content);
        }

        //文件夹路径(相对网站页面，如 ../folderFiles)在客户机上经默认ftp服务器到达，与下载控件读取的路径相同
        protected string folderUrl(string folderPath)
        {
            string ftpPath = LDBcon.comClassRetStr("select ftppath from ftplogin where ftpdefault=1", "ftppath");
            if (ftpPath == "")
                throw new Exception("没有设置默认ftp服务器 (No default FTP server)");
            return sysFtp.cutftpTail(ftpPath) + sysFtp.addftpTail(folderPath.Substring(2));
        }

        //不加密上传到ftp
        protected void ftpPut(string url, byte[] content)
        {
            FtpWebRequest req = (FtpWebRequest)WebRequest.Create(new Uri(ftpMkdirs(url)));
            req.Method = WebRequestMethods.Ftp.UploadFile;
            req.UseBinary = true;
            req.Credentials = ftpCredential(url);
            using (Stream s = req.GetRequestStream())
                s.Write(content, 0, content.Length);
            req.GetResponse().Close();
        }

        //建立文件所在的各级ftp目录(如新用户的个人文件夹尚未建立)，已存在的目录不变；返回url
        protected string ftpMkdirs(string url)
        {
            Uri uri = new Uri(url);
            string[] parts = uri.AbsolutePath.Trim('/').Split('/');
            string dir = uri.GetLeftPart(UriPartial.Authority);
            NetworkCredential credential = ftpCredential(url);
            for (int i = 0; i < parts.Length - 1; i++)
            {
                dir += "/" + parts[i];
                FtpWebRequest req = (FtpWebRequest)WebRequest.Create(new Uri(dir));
                req.Method = WebRequestMethods.Ftp.MakeDirectory;
                req.Credentials = credential;
                try { req.GetResponse().Close(); }
                catch (WebException) { } // 目录已存在
            }
            return url;
        }

        //ftplogin中登记的该ftp服务器的账户和密码
        protected static NetworkCredential ftpCredential(string url)
        {
            return new NetworkCredential(sysFtp.getFtpUserPwd(url, "ftplogin"), sysFtp.getFtpUserPwd(url, "ftppwd"));
        }

        protected static DataRow getRow(string sql, params object[] nameValues)
        {
            SqlDataAdapter da = new SqlDataAdapter(sql, LDBcon.getcon());
            for (int i = 0; i < nameValues.Length; i += 2)
                da.SelectCommand.Parameters.AddWithValue((string)nameValues[i], nameValues[i + 1]);
            DataTable dt = new DataTable();
            da.Fill(dt);
            return dt.Rows.Count > 0 ? dt.Rows[0] : null;
        }

        protected static void execute(SqlConnection con, SqlCommand cmd)
        {
            con.Open();
            try { cmd.ExecuteNonQuery(); }
            finally { con.Close(); }
        }

        /*加入：以下接口安全操作均是COM Objects for Initializing and Scripting Safety */
        public int GetInterfaceSafetyOptions(ref System.Guid riid, ref int pdwSupportedOptions, ref int pdwEnabledOptions)
        {
            int retval = E_FAIL;
            string strGUID = riid.ToString("B");
            pdwSupportedOptions = INTERFACESAFE_FOR_UNTRUSTED_CALLER | INTERFACESAFE_FOR_UNTRUSTED_DATA;
            switch (strGUID)
            {
                case _IID_IDispatch:
                case _IID_IDispatchEx:
                    retval = S_OK;
                    pdwEnabledOptions = 0x0;
                    if (_fSafeForScripting == true)
                        pdwEnabledOptions = INTERFACESAFE_FOR_UNTRUSTED_CALLER;
                    break;
                case _IID_IPersistStorage:
                case _IID_IPersistStream:
                case _IID_IPersistPropertyBag:
                    retval = S_OK;
                    pdwEnabledOptions = 0x0;
                    if (_fSafeForInitializing == true)
                        pdwEnabledOptions = INTERFACESAFE_FOR_UNTRUSTED_DATA;
                    break;
                default:
                    retval = E_NOINTERFACE;
                    break;
            }
            return retval;
        }

        public int SetInterfaceSafetyOptions(ref System.Guid riid, int dwOptionSetMask, int dwEnabledOptions)
        {
            int retval = E_FAIL;
            string strGUID = riid.ToString("B");
            switch (strGUID)
            {
                case _IID_IDispatch:
                case _IID_IDispatchEx:
                    if (((dwEnabledOptions & dwOptionSetMask) == INTERFACESAFE_FOR_UNTRUSTED_CALLER) && (_fSafeForScripting == true))
                        retval = S_OK;
                    break;
                case _IID_IPersistStorage:
                case _IID_IPersistStream:
                case _IID_IPersistPropertyBag:
                    if (((dwEnabledOptions & dwOptionSetMask) == INTERFACESAFE_FOR_UNTRUSTED_DATA) && (_fSafeForInitializing == true))
                        retval = S_OK;
                    break;
                default:
                    retval = E_NOINTERFACE;
                    break;
            }
            return retval;
        }
    }
}
