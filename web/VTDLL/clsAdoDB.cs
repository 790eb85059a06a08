using System;
using System.Data.SqlClient;

// VTDLL.clsAdoDB: this product's own data-access DLL, missing from the first commit.
// Written from its caller (SystemManagement_addRoleQX) beside the site's document.checkRight.
namespace VTDLL.clsAdoDB
{
    public class document
    {
        /// <summary>
        /// 检查用户角色在表tbl中是否有whichRight权限.
        /// </summary>
        public static bool checkRight(string loginid, string tbl, string whichRight)
        {
            SqlConnection con = LDBcon.getcon();
            con.Open();
            try
            {
                SqlCommand cmd = new SqlCommand("select " + whichRight + " from " + tbl + " where " + whichRight + "=1 and roleid=(select roleid from vtUser where loginid=@loginid)", con);
                cmd.Parameters.AddWithValue("@loginid", loginid);
                SqlDataReader dr = cmd.ExecuteReader();
                bool ret = dr.Read();
                dr.Close();
                return ret;
            }
            finally
            {
                con.Close();
            }
        }
    }
}
