/*
 * Handles the self-registration form. On submit it reads the text boxes and passes them to
 * UsersHelper.Register, then acts on the integer that call returns. A positive value is used as
 * the new account's id: it drives a redirect, a cache refresh and a success message. Zero or below
 * is reported to the user as a taken user name.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Zalvatro;

namespace  Book
{

    public class Register : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.TextBox username;
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
        protected System.Web.UI.WebControls.TextBox password;
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator3;
        protected System.Web.UI.WebControls.TextBox confirmpassword;
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator4;
        protected System.Web.UI.WebControls.CompareValidator cv_confirmpassword;
        protected System.Web.UI.WebControls.TextBox email;
        protected System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator1;
        protected System.Web.UI.WebControls.RegularExpressionValidator RegularExpressionValidator1;
        protected System.Web.UI.WebControls.TextBox txt_department;
        protected System.Web.UI.WebControls.TextBox txt_displayname;
        protected System.Web.UI.WebControls.TextBox tel;
        protected System.Web.UI.WebControls.TextBox fax;
        protected System.Web.UI.WebControls.TextBox office;
        protected System.Web.UI.WebControls.TextBox txt_title;
        protected System.Web.UI.WebControls.TextBox txt_staffcode;
        protected System.Web.UI.WebControls.TextBox image_small;
        protected System.Web.UI.WebControls.TextBox image_big;
        protected System.Web.UI.WebControls.DropDownList ddl_sex;
        protected System.Web.UI.WebControls.TextBox txt_intro;
        protected System.Web.UI.WebControls.Button submit;

        protected void Page_Load(object sender, EventArgs e)
        {

        }

        protected void submit_Click(object sender, EventArgs e)
        {
            string username = this.username.Text;
            string password = this.password.Text;
            string email = this.email.Text;

            string dept = this.txt_department.Text;
            string tel = this.tel.Text;
            string office = this.office.Text;
            string fax = this.fax.Text;

            // The argument order must match UsersHelper.Register exactly. The tenth argument is an
            // empty string, and the image_big box is never read.
            int intResult = UsersHelper.Register(username, password, this.txt_displayname.Text, office, fax, tel, email, dept, image_small.Text, "", this.txt_title.Text, this.txt_staffcode.Text, this.txt_intro.Text);
            if (intResult > 0)
            {
                // GetRedirectUrl is given the new id as the user name and true for the
                // persistent-cookie flag. Because endResponse is false, the request keeps running
                // after this line, so the refresh and the success message below both execute after
                // the redirect has been set.
                Response.Redirect(FormsAuthentication.GetRedirectUrl(intResult.ToString(), true), false);

                // Runs only after a successful registration, so Helper.Refresh is called with this
                // key prefix whenever a new account exists.
                Helper.Refresh("users_users_");
                Helper.Result(this, "注册成功", "default.aspx");
            }
            else
            {
                // Every non-positive result from Register is shown as a duplicate user name. No
                // other failure reason is told apart here.
                Helper.Result(this, "用户名存在");
            }


        }
    }
}
