/*
 * Saves an uploaded file under uploads/ in one folder per month, naming it after the current
 * second and keeping the original extension. Its virtual path goes into Session orginFile before
 * the redirect to upload2.aspx.
 */
using System;
using System.IO;
using System.Web.UI.WebControls;

namespace Zennemex.Admin
{
    public class Upload : System.Web.UI.Page
    {
        protected FileUpload fudPhoto;
        protected Button btnUpload;

        protected void btnUpload_Click(object sender, EventArgs e)
        {
            if (!fudPhoto.HasFile)
            {
                Helper.Result(this, "请选择上传文件！");
                return;
            }
            string spath = AppHelper.GetAppPath() + "uploads/" + DateTime.Now.ToString("yyyy-MM") + "/";
            Directory.CreateDirectory(Server.MapPath(spath));
            // Two uploads with the same extension in the same second get the same name, and SaveAs
            // then overwrites the earlier file.
            string file = spath + DateTime.Now.ToString("yyyyMMddHHmmss") + Path.GetExtension(fudPhoto.FileName);
            fudPhoto.SaveAs(Server.MapPath(file));
            Session["orginFile"] = file;
            Response.Redirect("upload2.aspx");
        }
    }
}
