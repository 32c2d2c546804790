using System.Data;
using System.Data.SqlClient;

public class DBHelper
{
    public static readonly DBHelper Instance = new DBHelper();

    SqlCommand CreateCommand(SqlConnection con, string sql, SqlParameter[] parm)
    {
        SqlCommand cmd = new SqlCommand(sql, con);
        if (parm != null)
        {
            cmd.Parameters.AddRange(parm);
        }
        return cmd;
    }

    public object ExeScalar(string sql)
    {
        return ExeScalar(sql, null);
    }

    public object ExeScalar(string sql, SqlParameter[] parm)
    {
        using (SqlConnection con = new SqlConnection(Helper.GetCon()))
        {
            con.Open();
            SqlCommand cmd = CreateCommand(con, sql, parm);
            object o = cmd.ExecuteScalar();
            return o;
        }
    }

    public int ExeNonquery(string sql)
    {
        return ExeNonquery(sql, null);
    }

    public int ExeNonquery(string sql, SqlParameter[] parm)
    {
        using (SqlConnection con = new SqlConnection(Helper.GetCon()))
        {
            con.Open();
            SqlCommand cmd = CreateCommand(con, sql, parm);
            int n = cmd.ExecuteNonQuery();
            return n;
        }
    }

    public DataSet ExeDataSet(string sql)
    {
        return ExeDataSet(sql, null);
    }

    public DataSet ExeDataSet(string sql, SqlParameter[] parm)
    {
        using (SqlConnection con = new SqlConnection(Helper.GetCon()))
        {
            DataSet ds = new DataSet();
            SqlCommand cmd = CreateCommand(con, sql, parm);
            new SqlDataAdapter(cmd).Fill(ds);
            return ds;
        }
    }
}
