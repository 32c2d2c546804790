/*
 * Crops an uploaded image and makes a thumbnail from the crop. The original's virtual path must
 * already be in Session["orginFile"], and the rectangle comes from the posted x1, x2, y1 and y2
 * fields. The crop is copied pixel by pixel to a temp file, which MakeSLT turns into a 90 by 120
 * JPEG under uploads/yyyy-MM/. A script then writes both paths into opener fields named by the
 * imgsmall and imgbig labels and closes the window.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Zalvatro;

namespace  Zennemex.Admin
{
    public class Upload2 : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected System.Web.UI.HtmlControls.HtmlForm cropForm;
        protected System.Web.UI.WebControls.Label imgsmall;
        protected System.Web.UI.WebControls.Label imgbig;
        protected System.Web.UI.WebControls.Button Button1;

        protected void Page_Load(object sender, EventArgs e)
        {

        }

        protected void Button1_Click(object sender, EventArgs e)
        {
            // These fields are parsed before the session check, so a missing or non-numeric field
            // throws even when there is no original file.
            int x1 = int.Parse(Request.Form["x1"]);
            int x2 = int.Parse(Request.Form["x2"]);
            int y1 = int.Parse(Request.Form["y1"]);
            int y2 = int.Parse(Request.Form["y2"]);

         
            if (Session["orginFile"] == null)
            {
                return;
            }

            string spath = AppHelper.GetAppPath() + "uploads/" + DateTime.Now.ToString("yyyy-MM") + "/";
            if (!System.IO.Directory.Exists(Server.MapPath(spath)))
            {
                System.IO.Directory.CreateDirectory(Server.MapPath(spath));
            }
            // The millisecond timestamp gives the temp file and the thumbnail the same base name,
            // with prefixes T and S.
            string fn = DateTime.Now.ToString("yyyyMMddHHmmssfff");
            string tfn = AppHelper.GetAppPath() + "temp/T" + fn + ".jpg";
            string sfn = spath + "S" + fn + ".jpg";

            System.Drawing.Bitmap source = new System.Drawing.Bitmap(Server.MapPath(Session["orginFile"].ToString()));

            // Width is x2 - x1 and height is y2 - y1, so x2 must exceed x1 and y2 must exceed y1.
            // For example, x1=10 and x2=100 give 90 columns copied from source columns 10 to 99. A
            // point outside the source makes GetPixel throw.
            System.Drawing.Bitmap cropped = new System.Drawing.Bitmap(x2 - x1, y2 - y1);
            for (int i = 0; i < x2 - x1; i++)
            {
                for (int j = 0; j < y2 - y1; j++)
                {
                    //像素运算
                    cropped.SetPixel(i, j, source.GetPixel(x1 + i, y1 + j));
                }
            }
            //保存新文件
            cropped.Save(Server.MapPath(tfn), System.Drawing.Imaging.ImageFormat.Bmp);
            source.Dispose();
            cropped.Dispose();


            // The temp file holds bitmap data under a .jpg name. Image.FromFile reads the content,
            // so the name does not matter.
            MakeSLT(Server.MapPath(tfn), Server.MapPath(sfn));
            // The opener receives the thumbnail's app-relative path and the original's session
            // path. The temp file stays on disk.
            this.Page.RegisterClientScriptBlock("ok", "<script>window.opener.document.getElementById('" + imgsmall.Text + "').value='" + sfn +
                    "'; window.opener.document.getElementById('" + imgbig.Text + "').value='" + Session["orginFile"].ToString() +
                    "'; window.close();</script>");

        }

        private void MakeSLT(string oldImagePath, string newImagePath)
        {
            int newWidth = 90;
            int newHeight = 120;
            int quality = 100;
            System.Drawing.Image oldImage = System.Drawing.Image.FromFile(oldImagePath);
            // The thumbnail is forced to exactly 90 by 120, so a crop that is not 3:4 comes out
            // stretched.
            System.Drawing.Image newImage = oldImage.GetThumbnailImage(newWidth, newHeight, new System.Drawing.Image.GetThumbnailImageAbort(ThumbnailCallback), new System.IntPtr());
            System.Drawing.Bitmap bmpnew = new System.Drawing.Bitmap(newImage);
            //创建高质量的bmpnew
            System.Drawing.Imaging.ImageCodecInfo[] encs = System.Drawing.Imaging.ImageCodecInfo.GetImageEncoders();
            System.Drawing.Imaging.ImageCodecInfo jpegEncoder = null;
            // There is no break, so the last encoder whose type is image/jpeg is used.
            foreach (System.Drawing.Imaging.ImageCodecInfo enc in encs)
            {
                if (enc.MimeType == "image/jpeg")
                    jpegEncoder = enc;
            }
            System.Drawing.Imaging.EncoderParameters ep = new System.Drawing.Imaging.EncoderParameters();
            ep.Param[0] = new System.Drawing.Imaging.EncoderParameter(System.Drawing.Imaging.Encoder.Quality, quality);
            bmpnew.Save(newImagePath, jpegEncoder, ep);
            bmpnew.Dispose();
            newImage.Dispose();
            oldImage.Dispose();

        }
        /// <summary>
        /// Supplied as the abort delegate that GetThumbnailImage requires. It always returns true.
        /// </summary>
        public bool ThumbnailCallback()
        {
            return true;
        }
    }
}
