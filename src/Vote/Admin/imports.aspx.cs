/*
 * Imports voters from an uploaded Excel workbook into vote_users. The file is saved under the
 * app's temp folder and opened through OLE DB, using Jet for .xls and ACE for .xlsx. The code then
 * checks for a worksheet with a fixed name. If the sheet is present, its rows are read by their
 * header names, each row with a staff code becomes one INSERT, and all inserts are sent in a
 * single batch.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data;
using System.Data.OleDb;
using Zalvatro;

namespace  Vote.Admin
{
    public class imports : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.CheckBox cb_deleteannual;
        protected System.Web.UI.WebControls.FileUpload fudExcel;
        protected System.Web.UI.WebControls.Button Button1;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Redirect without a second argument ends the response, so the upload handler never
            // runs for a session that lacks the admin value.
            if (Session["admin"] == null)
            {
                Response.Redirect("accessdeny.aspx");
            }
        }

        protected void btnUpload_Click(object sender, EventArgs e)
        {
            //  如果没有选择文件
            if (string.IsNullOrEmpty(fudExcel.FileName))
            {

                Helper.Result(this, "请选择上传文件！");
                return;
            }
            // GetExtension keeps the dot and the original case, so this check accepts .xls and
            // .xlsx but rejects .XLS.
            string strExt = System.IO.Path.GetExtension(fudExcel.FileName);
            //  如果文件格式不对
            if (strExt != ".xls" && strExt != ".xlsx")
            {
                Helper.Result(this, "上传文件扩展必须是(xls/xlsx)文件！");
                return;
            }
            string strFile = string.Empty;
            //  文件保存的路径
            string strPath = AppHelper.GetAppPath() + "temp/";
            string spath = Server.MapPath(strPath);
            //  文件的名称
            string fileName = DateTime.Now.ToString("yyyyMMddHHmmss") + System.IO.Path.GetFileName(fudExcel.FileName);
            strFile = spath + fileName;
            //  保存文件
            fudExcel.SaveAs(strFile);

            bool sheetExist = false;
            DataTable spreadTable = new DataTable();
            // OLE DB lists worksheet names with a trailing $, so the sheet is looked up in that
            // form.
            string strSheet = "投票人员模板$";
            string strConn = "";
            if (strFile.ToLower().EndsWith(".xls"))
            {
                // HDR=YES makes the first sheet row supply the column names that are read below.
                strConn = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source='" + strFile + "';Extended Properties='Excel 8.0;HDR=YES' ";
            }
            else
            {
                strConn = "Provider=Microsoft.Ace.OleDb.12.0;Data Source='" + strFile + "';Extended Properties='Excel 12.0;HDR=YES' ";
            }
            DataTable sheets;
            using (OleDbConnection objConn = new OleDbConnection(strConn))
            {
                objConn.Open();
                // The restriction array keeps only TABLE entries. Column 2 of each schema row,
                // used below, is TABLE_NAME.
                sheets = objConn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" });
                objConn.Close();
            }


            if (sheets.Rows.Count > 0)
            {
                foreach (DataRow dr in sheets.Rows)
                {
                    //遍历当前EXCEL文件所有表信息
                    if (dr[2].ToString() == strSheet)
                    {
                        sheetExist = true;
                        break;
                    }
                }
            }
            string users, staffcode, dept, pwd;
            users = "";
            staffcode = "";
            dept = "";
            pwd = "";

            if (sheetExist)
            {
                // The table is truncated before the rows are read. If reading or inserting fails
                // after this point, vote_users is left empty.
                if (cb_deleteannual.Checked)
                {
                    DBHelper.Instance.ExeNonquery(" truncate table vote_users ");
                }
                OleDbDataAdapter dataAdapter = new OleDbDataAdapter("select * from [" + strSheet + "]", strConn);
                dataAdapter.Fill(spreadTable);

                string sql = "";
                foreach (DataRow dr in spreadTable.Rows)
                {
                    // Each value is later placed inside a SQL string literal, so single quotes are
                    // doubled first.
                    users = dr["姓名"].ToString().Replace("'", "''");
                    staffcode = dr["员工号"].ToString().Replace("'", "''");
                    dept = dr["部门"].ToString().Replace("'", "''");
                    pwd = dr["密码"].ToString().Replace("'", "''");

                    // Rows with an empty staff code are skipped. Blank trailing rows read as empty
                    // strings, so they fall out here too.
                    if (staffcode != "")
                    {

                        sql = sql + @" 
                        
                          insert into vote_users(username,staffcode,dept,pwd)
                          values('" + users + "' , '" + staffcode + "' , '" + dept + "','" + pwd + "' )";
                    }
                }
                // When no row qualifies, nothing is executed, but the success message is still
                // shown.
                if (sql != "")
                {
                    DBHelper.Instance.ExeNonquery(sql);
                }
                Helper.Result(this, "导入成功","voteuser.aspx");
            }
            else
            {
                Helper.Result(this, "没有找到‘投票人员模板’工作表");

            }
        }

    }
}
