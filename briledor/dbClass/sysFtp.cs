/*
 * Finds the FTP login for a path by matching it against the roots stored in ftplogin. getfid loads
 * every stored ftpPath, strips a trailing separator with cutftpTail and keeps the root that
 * matches the path. getFtpUserPwd then looks up the row for that root and returns one named column
 * through LDBcon.comClassRetStr.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Windows.Forms;

namespace briledor.dbClass
{
    class sysFtp
    {
        public static string getFtpUserPwd(string ftppath, string retVal)
        {
            string ftpRoot;
            ftpRoot = getfid(ftppath);
            // Single quotes are doubled because the root is embedded in a SQL literal.
            string key = ftpRoot.Replace("'", "''");
            // The three forms match roots stored with no trailing separator, with "/" or with "\";
            // when no row matches, the result is "".
            return LDBcon.comClassRetStr("select * from ftplogin where LTRIM(RTRIM(ftpPath)) in ('" + key + "','" + key + "/','" + key + "\\')", retVal);
        }

        /// <summary>
        /// Picks the configured ftpPath that is a prefix of the given path; if several match, the
        /// longest one wins.
        /// </summary>
        public static string getfid(string ftppath)
        {
            List<string> ftplist = new List<string>();
            SqlConnection con = LDBcon.getcon();
            SqlCommand com = con.CreateCommand();
            com.CommandText = "select ftpPath from ftplogin";
            con.Open();
            SqlDataReader dr = com.ExecuteReader();
            while (dr.Read())
            {
                ftplist.Add(cutftpTail(Convert.ToString(dr[0]).Trim()));
            }
            dr.Close();
            con.Close();
            string root = "";
            for (int i = 0; i < ftplist.Count; i++)
            {
                if (ftppath.Trim().StartsWith(ftplist[i], StringComparison.Ordinal) && ftplist[i].Trim().Length > root.Length)
                    root = ftplist[i].Trim();
            }
            return root;
        }

        public static string addftpTail(string ftppath)
        {
            // Adds "/" only when the path does not already end in a slash or backslash; an empty
            // string throws.
            if (ftppath.Substring(ftppath.Length - 1, 1) != "/" && ftppath.Substring(ftppath.Length - 1, 1) != "\\")
            {
                return ftppath = ftppath + "/";
            }
            return ftppath;
        }
        public static string cutftpTail(string ftppath)
        {
            if (ftppath.Substring(ftppath.Length - 1, 1) == "/" ||
                ftppath.Substring(ftppath.Length - 1, 1) == "\\")
            {
                return ftppath = ftppath.Substring(0, ftppath.Length - 1);
            }
            return ftppath;
        }
    }
}
