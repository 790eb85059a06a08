/*
 * Static SQL Server helpers, plus FTP-path and XML-config parsing. Each database helper builds a
 * fresh connection from conStr through getcon, runs raw SQL text and closes the connection in
 * finally, so conStr must be set before any call.
 */
using System;
using System.Data;
using System.Resources;
using System.Data.SqlClient;
using System.Xml;

namespace SyroRa
{
	public class LDBcon
	{
		public LDBcon()
		{
		}
		public static string conStr ="";
		public static string crppwd ="CRYPT_PASSWORD_PLACEHOLDER";
		public static SqlConnection getcon()
		{
			SqlConnection sqlcon= new SqlConnection(conStr);
			return sqlcon;
		}
		public static string getFtppathRoot(string ftppath)
		{
			//得到FTP路径的主路径
			ftppath=ftppath.Trim();
			int endIndex;
			
			string ftppath1=ftppath.Substring(6);
			string s1="\\";
			string s2="/";
			ftppath1=ftppath1.Replace(s1,s2);
			endIndex=ftppath1.IndexOf("/");
			return ftppath.Substring(0,endIndex+6);
		}
		
		/// <summary>
		/// Scans only the direct children of the root configuration node and returns the first
		/// trimmed-name match's trimmed text, or an empty string; load errors propagate.
		/// </summary>
		public static string GetElement(string xmlpath,string elementname)
		{
			try
			{
				XmlDocument doc=new XmlDocument();
				doc.Load(xmlpath);
				XmlNodeList xnl=doc.SelectSingleNode("configuration").ChildNodes;
				string ret="";
				//获取子节点
				foreach(XmlNode xn in xnl)
				{ 
					//遍历
					if(xn.Name.Trim()==elementname)
					{ 
						ret=xn.InnerText.Trim();
						break;
					}
				}
				return ret;
			}
			catch(Exception)
			{
				throw;
			}
		}
		/// <summary>
		/// Reads column ret of the first row as a bool; false when there is no row or any step
		/// throws.
		/// </summary>
		public static bool comClassRetBool(string sqlstr,string ret)
		{
			SqlConnection sqlcon = getcon();
			SqlCommand cmd;
			SqlDataReader dr;
			bool retstr=false;
			try
			{
				sqlcon.Open();
				cmd= new SqlCommand(sqlstr,sqlcon);
				cmd.CommandType = CommandType.Text;
				dr= cmd.ExecuteReader();
				if(dr.Read())
				{
					retstr=Convert.ToBoolean(dr[ret]);
				}
				dr.Close();
			}
			catch{}
			finally
			{
				cmd=null;
				
				sqlcon.Close();
			}
			return retstr;
		
		}
		/// <summary>
		/// First column of the first row as an int, 0 with no rows; errors propagate.
		/// </summary>
		public static int SelectCount(string sql)
		{
			int count=0;
			SqlConnection sqlcon = getcon();
			try
			{
				sqlcon.Open();
				SqlCommand cmd= new SqlCommand(sql,sqlcon);
				cmd.CommandType = CommandType.Text;
				SqlDataReader dr= cmd.ExecuteReader();
				if(dr.Read())
				{
					count=Convert.ToInt32(dr[0]);
				}
			}
			catch(Exception)
			{throw;}
			finally
			{
				sqlcon.Close();
			}
			return count;
		}
		/// <summary>
		/// Returns the trimmed string, or an empty string when there is no row or any step throws.
		/// </summary>
		public static string comClassRetStr(string sqlstr,string ret)
		{
			SqlConnection sqlcon = getcon();
			SqlCommand cmd;
			SqlDataReader dr;
			string retstr="";
			try
			{
				sqlcon.Open();
				cmd= new SqlCommand(sqlstr,sqlcon);
				cmd.CommandType = CommandType.Text;
				dr= cmd.ExecuteReader();
				if(dr.Read())
				{
					retstr=dr[ret].ToString().Trim();
				}
				dr.Close();
			}
			catch(Exception)
			{
			}
			finally
			{
				cmd=null;
				sqlcon.Close();
			}
			return retstr;
		
		}
		/// <summary>
		/// Commits on success; on failure it rolls back, then rethrows.
		/// </summary>
		public static void executeQry(string sqlstr)
		{
			SqlConnection sqlcon = getcon();
			sqlcon.Open();
			SqlTransaction tran=sqlcon.BeginTransaction();
			SqlCommand cmd=new SqlCommand(sqlstr,sqlcon,tran);
			cmd.CommandType=CommandType.Text;
			try
			{
				cmd.ExecuteNonQuery();
				tran.Commit();
			}
			catch(Exception)
			{
				tran.Rollback();
				throw;
			}
			finally
			{
				sqlcon.Close();
			}
		
		}

		/// <summary>
		/// Returns null if Open fails; a later failure can leave the DataSet empty or incomplete.
		/// </summary>
		public static DataSet SelectVfile(string sql)
		{
			SqlConnection sqlcon = getcon();
			DataSet myDataSet = null;
			try
			{
				sqlcon.Open();
				myDataSet =new DataSet();
				SqlCommand myCommand = new SqlCommand(sql,sqlcon);
				SqlDataAdapter myDataAdapter =new SqlDataAdapter(myCommand);
				myDataAdapter.Fill(myDataSet);
			}
			catch
			{
			}
			finally
			{
				sqlcon.Close();
			}
			return myDataSet ;
		}

	}
}
