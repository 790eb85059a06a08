/*
 * Resets chosen application tables to a starting state by deleting their rows inside one SQL
 * Server transaction. The caller passes the names of the tables to clear. Each name the method
 * knows triggers one DELETE, run in the fixed order written below rather than the order of the
 * list. A few tables keep seed rows: the admin user, the db_owner role, tree nodes whose father is
 * K0, the top folder owned by admin, and the single file-library permission that links that role
 * to that node. Either every selected delete commits together, or any failure rolls them all back
 * and the exception reaches the caller.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Web;

/// <summary>
/// Holds only a static method, so callers need no instance, and the constructor does nothing.
/// </summary>
public class sysInitialDAL
{
	public sysInitialDAL()
	{
	}
    /// <summary>
    /// 表的初始化
    /// </summary>
    /// <returns></returns>
    public static bool sysInitalAll(List<string> checkedTables)
    {
       // Each string in checkedTables is matched exactly and case-sensitively against the table
       // names below, so "pFolder" would not clear pfolder. Unknown names are ignored. An empty
       // list commits an empty transaction and returns true. A null list throws at the first
       // Contains inside the try, which rolls back and rethrows.
       bool res = false;
       // The connection, the transaction and the single command are shared by every delete. Each
       // block only swaps CommandText, so all the deletes belong to one transaction and commit or
       // roll back together.
       SqlConnection con = LDBcon.getcon();
       con.Open();
       SqlTransaction tran = con.BeginTransaction();
       SqlCommand com = con.CreateCommand();
       // SqlClient refuses to run a command on a connection with a pending transaction unless the
       // command's Transaction is set to it.
       com.Transaction = tran;
       string sqlstr = "";
       string treeid = "";
       string roleid = "";
       string vtfile_powerid = "";
       try
       {
           if (checkedTables.Contains("vtfile") == true)
           {
               //删除文件库
               sqlstr = "delete  from vtfile";
               com.CommandText = sqlstr;
               com.ExecuteNonQuery();
           }
           // Keeps only the one permission row for role db_owner on the node under K0. These
           // lookups go through LDBcon helpers rather than this transaction's command.
           if (checkedTables.Contains("vtfile_power") == true)
           {
               //先找到系统管理中的网络文件节点              
               sqlstr = "select treeid from vttree where fatherTreeName = 'K0'";
               // These reads run before the vttree and vtrole deletes later in this method. They
               // use the same filters those deletes keep (children of K0 and the db_owner role),
               // so the permission row that is kept points at a node and a role that survive those
               // deletes.
               treeid = LDBcon.comClassRetStr(sqlstr, "treeid");
               //找到网络文件库的管理角色id
               sqlstr = "select roleid from vtrole where rolename = 'db_owner'";
               roleid = LDBcon.comClassRetStr(sqlstr, "roleid");
               //通过以上找的配置在文件库的权限id
               sqlstr = "select id from vtfile_power where  ( roleid =" + Convert.ToInt32(roleid) + " and treeid =" + Convert.ToInt32(treeid) + ")";
               vtfile_powerid = LDBcon.comClassRetStr(sqlstr, "id");
               //删除文件库权限
               sqlstr = "delete  from vtfile_power where ( id != @id)";
               com.CommandText = sqlstr;
               // Example: if the permission id found is 7, the statement deletes every row where
               // id != 7 and only row 7 remains. long.Parse also throws on non-numeric text, which
               // again leads to a full rollback.
               com.Parameters.AddWithValue("@id", long.Parse(vtfile_powerid));
               com.ExecuteNonQuery();
               // The parameter is cleared so later commands that reuse this object do not carry
               // @id.
               com.Parameters.Clear();
           }
           
           if (checkedTables.Contains("pfolder") == true)
           {
               //查询公共文件夹最上层文件夹
               sqlstr = "select folderid from pFolder where (tops =1  and ownerloginid ='admin')";
               // The id is joined straight into the SQL text. With a folder id of 1 the statement
               // becomes "delete from pfolder where folderid !=1", which leaves only that top
               // folder.
               int pfolderid = LDBcon.comClassRetInt(sqlstr, "folderid");
               sqlstr = "delete from pfolder where folderid !=" + pfolderid;
               com.CommandText = sqlstr;
               com.ExecuteNonQuery();
           }

           if (checkedTables.Contains("vttree") == true)
           {
               //删除组织目录
               sqlstr = "delete from vttree where fatherTreeName != 'K0'";
               com.CommandText = sqlstr;
               com.ExecuteNonQuery();
           }
           if (checkedTables.Contains("vtrole") == true)
           {
               //删除vtrole表
               sqlstr = "delete from vtrole where roleName !='db_owner'";
               com.CommandText = sqlstr;
               com.ExecuteNonQuery();
           }
           if (checkedTables.Contains("vtuser") == true)
           {
               //删除vtuser表
               sqlstr = "delete from vtuser where loginId !='admin'";
               com.CommandText = sqlstr;
               com.ExecuteNonQuery();
           }

           if (checkedTables.Contains("attfile") == true)
           {
               //删除attfile表
               sqlstr = "delete from attfile";
               com.CommandText = sqlstr;
               com.ExecuteNonQuery();
           }

           if (checkedTables.Contains("fileapp") == true)
           {
               //删除fileapp离职文件批量交接记录表
               sqlstr = "delete from fileapp";
               com.CommandText = sqlstr;
               com.ExecuteNonQuery();
           }
           if (checkedTables.Contains("pfolderpower") == true)
           {
               //删除pfolderpower //公共文件柜权限表
               sqlstr = "delete from pfolderpower ";
               com.CommandText = sqlstr;
               com.ExecuteNonQuery();
           }
           if (checkedTables.Contains("pfile") == true)
           {
               //删除pfile表 存放个人保管箱文件
               sqlstr = "delete from pfile";
               com.CommandText = sqlstr;
               com.ExecuteNonQuery();
           }
           if (checkedTables.Contains("pl_pfile") == true)
           {
               //删除pl_pfile表
               sqlstr = "delete from pl_pfile";
               com.CommandText = sqlstr;
               com.ExecuteNonQuery();
           }
           if (checkedTables.Contains("emailAddr") == true)
           {
               //删除emailAddr表 存放用户内部邮箱地址簿
               sqlstr = "delete from emailAddr";
               com.CommandText = sqlstr;
               com.ExecuteNonQuery();
           }
           if (checkedTables.Contains("email") == true)
           {
               //删除email  内部邮箱表
               sqlstr = "delete from email";
               com.CommandText = sqlstr;
               com.ExecuteNonQuery();
           }
           if (checkedTables.Contains("emailAttachment") == true)
           {
               //删除emailAttachment内部邮箱附件表
               sqlstr = "delete from emailAttachment";
               com.CommandText = sqlstr;
               com.ExecuteNonQuery();
           }
           if (checkedTables.Contains("ftplogin") == true)
           {
               //删除ftp登陆工作表
               sqlstr = "delete from ftplogin";
               com.CommandText = sqlstr;
               com.ExecuteNonQuery();
           }
           if (checkedTables.Contains("oldversion") == true)
           {
               //删除oldversion文件历史版本信息
               sqlstr = "delete from oldversion";
               com.CommandText = sqlstr;
               com.ExecuteNonQuery();
           }
           if (checkedTables.Contains("related") == true)
           {
               //删除related文件的经办记录
               sqlstr = "delete from related";
               com.CommandText = sqlstr;
               com.ExecuteNonQuery();
           }
           if (checkedTables.Contains("toTree") == true)
           {
               //删除toTree 文件经办的指向树表
               sqlstr = "delete from toTree";
               com.CommandText = sqlstr;
               com.ExecuteNonQuery();
           }
           if (checkedTables.Contains("msg") == true)
           {
               //删除msg  内部消息主表
               sqlstr = "delete from msg";
               com.CommandText = sqlstr;
               com.ExecuteNonQuery();
           }
           if (checkedTables.Contains("msgAttachs") == true)
           {
               //删除msgAttachs 内部消息附件表
               sqlstr = "delete from msgAttachs";
               com.CommandText = sqlstr;
               com.ExecuteNonQuery();
           }
           if (checkedTables.Contains("notice") == true)
           {
               //删除notice  通知公告表
               sqlstr = "delete from notice";
               com.CommandText = sqlstr;
               com.ExecuteNonQuery();
           }
           if (checkedTables.Contains("sentfile") == true)
           {
               //删除sentfile 文件的收发登记表
               sqlstr = "delete from sentfile";
               com.CommandText = sqlstr;
               com.ExecuteNonQuery();
           }
           if (checkedTables.Contains("lentfile") == true)
           {
               //删除lentfile表
               sqlstr = "delete from lentfile";
               com.CommandText = sqlstr;
               com.ExecuteNonQuery();
           }
           if (checkedTables.Contains("toapprovefile") == true)
           {
               //删除toapprovefile 文件待审批表
               sqlstr = "delete from toapprovefile";
               com.CommandText = sqlstr;
               com.ExecuteNonQuery();
           }
           if (checkedTables.Contains("bom") == true)
           {
               //删除 bom   单据记录表
               sqlstr = "delete from bom";
               com.CommandText = sqlstr;
               com.ExecuteNonQuery();
           }
           if (checkedTables.Contains("noRightFile") == true)
           {
               //删除 noRightFile   权限批量移交记录表
               sqlstr = "delete from noRightFile";
               com.CommandText = sqlstr;
               com.ExecuteNonQuery();
           }
           if (checkedTables.Contains("user_adds") == true)
           {
               //删除user_adds表
               sqlstr = "delete from user_adds";
               com.CommandText = sqlstr;
               com.ExecuteNonQuery();
           }
           if (checkedTables.Contains("vtlog") == true)
           {
               // Because it comes last, vtlog is cleared only if every earlier selected delete
               // succeeded. An earlier exception skips it and rolls back the rest.
               sqlstr = "delete from vtlog";
               com.CommandText = sqlstr;
               com.ExecuteNonQuery();
           }
           // Returns true only after every selected delete has succeeded. Failures are thrown, not
           // returned as false.
           res = true;
           // The commit comes only after the last delete, so none of the deletes become permanent
           // until every chosen table has been handled.
           tran.Commit();
       }
       catch (Exception)
       {
           res = false;
           // Rollback undoes every delete already run on this transaction. The throw then passes
           // the original exception to the caller, so the false assigned here is never returned.
           tran.Rollback();
           throw;
       }
       finally
       {
           // Runs after either the commit or the rollback, so the connection is closed whichever
           // way the try ended.
           con.Close();
       }
       return res;
    }
}
