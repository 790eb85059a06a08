/*
 * Runs one SQL statement per call, either as raw text or with SqlParameter values, and returns the
 * affected row count or the first column of the first row. Each call opens a fresh connection from
 * LDBcon.getcon() and closes it in finally, so calls share nothing and exceptions reach the caller
 * unchanged.
 */
using System;
using System.Data.SqlClient;

public static class DBHelper
{
    
    public static int ExecuteCommand(string safeSql)
    {
        SqlConnection con = LDBcon.getcon();
        con.Open();

        try
        {

            // The text is executed as given, so callers build the whole statement themselves.
            SqlCommand cmd = new SqlCommand(safeSql, con);

            return cmd.ExecuteNonQuery();
        }
        catch (Exception)
        {
            throw;
        }
        finally
        {
            con.Close();
        }
    }

    public static int ExecuteCommand(string sql, params SqlParameter[] values)
    {
        SqlConnection con = LDBcon.getcon();
        con.Open();

        try
        {

            SqlCommand cmd = new SqlCommand(sql, con);

            // AddRange attaches each parameter to this command, so a SqlParameter already held by
            // another command cannot be passed again.
            cmd.Parameters.AddRange(values);

            return cmd.ExecuteNonQuery();
        }
        catch (Exception)
        {
            throw;
        }
        finally
        {
            con.Close();
        }
    }


    public static object GetScalar(string safeSql)
    {

        SqlConnection con = LDBcon.getcon();
        con.Open();

        try
        {

            SqlCommand cmd = new SqlCommand(safeSql, con);

            // ExecuteScalar gives null for no rows and DBNull.Value for a NULL column.
            // email.dealEmail turns both into "" with Convert.ToString.
            return cmd.ExecuteScalar();
        }
        catch (Exception)
        {
            throw;
        }
        finally
        {
            con.Close();
        }
    }

    public static object GetScalar(string sql, params SqlParameter[] values)
    {

        SqlConnection con = LDBcon.getcon();
        con.Open();

        try
        {

            SqlCommand cmd = new SqlCommand(sql, con);

            cmd.Parameters.AddRange(values);

            return cmd.ExecuteScalar();
        }
        catch (Exception)
        {
            throw;
        }
        finally
        {
            con.Close();
        }
    }

}
