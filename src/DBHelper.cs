/*
 * Runs SQL against the database named by the con connection string. Every public method goes
 * through Execute, which opens a new connection, attaches the optional parameters and passes the
 * command to a delegate that returns a scalar, a row count or a filled DataSet. The connection is
 * disposed when Execute returns, so each result is fully read before then, and Instance keeps no
 * state between calls.
 */
using System;
using System.Data;
using System.Data.SqlClient;

public class DBHelper
{
    public static readonly DBHelper Instance = new DBHelper();

    T Execute<T>(string sql, SqlParameter[] parm, Func<SqlCommand, T> run)
    {
        using (SqlConnection con = new SqlConnection(Helper.GetCon()))
        {
            SqlCommand cmd = new SqlCommand(sql, con);
            if (parm != null)
            {
                // SqlClient lets a SqlParameter belong to only one command's collection, so the
                // same array cannot be passed to a second call.
                cmd.Parameters.AddRange(parm);
            }
            con.Open();
            return run(cmd);
        }
    }

    public object ExeScalar(string sql)
    {
        return ExeScalar(sql, null);
    }

    public object ExeScalar(string sql, SqlParameter[] parm)
    {
        return Execute(sql, parm, cmd => cmd.ExecuteScalar());
    }

    public int ExeNonquery(string sql)
    {
        return ExeNonquery(sql, null);
    }

    public int ExeNonquery(string sql, SqlParameter[] parm)
    {
        return Execute(sql, parm, cmd => cmd.ExecuteNonQuery());
    }

    public DataSet ExeDataSet(string sql)
    {
        return ExeDataSet(sql, null);
    }

    public DataSet ExeDataSet(string sql, SqlParameter[] parm)
    {
        return Execute(sql, parm, cmd =>
        {
            DataSet ds = new DataSet();
            new SqlDataAdapter(cmd).Fill(ds);
            return ds;
        });
    }
}
