/*
 * Keeps the users_users table and its role, password-reset and manager/secretary tables in step
 * with the web session. The login paths (by password, by AD lookup, or on registration) write or
 * find a user row, read it back through v_users with the roles from users_usersinroles, then issue
 * a userinfo cookie and a forms-authentication ticket cookie on the path taken from the apppath
 * setting. Logout expires both cookies and redirects. The other static methods wrap single SQL
 * batches over DBHelper.Instance for users, roles and relations, plus a reset flow in which
 * SendCode stores a code that GetPwd accepts within 48 hours. Methods that touch cookies or the
 * client address read HttpContext.Current, so they must run inside a request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using System.Web.Configuration;
public class UsersHelper
{
    /// <summary>
    /// Returns the value unchanged when it starts with '/', otherwise puts AppHelper.GetAppPath()
    /// directly in front of it with no separator added, so 'images/avtor.jpg' becomes the app path
    /// text followed by 'images/avtor.jpg'. A null argument throws at StartsWith.
    /// </summary>
    public static string GetAvtor(string avtor)
    {
        string r = avtor;
        if (!r.StartsWith("/"))
        {
            r = AppHelper.GetAppPath() + r;
        }
        return r;
    }

    /// <summary>
    /// Each cookie gets its path set before being dated one day in the past, because a browser only
    /// replaces a cookie whose name and path both match; userinfo uses the apppath setting and the
    /// ticket uses FormsCookiePath.
    /// </summary>
    public static void Logout()
    {
        string ckpath = "/";
        if (System.Web.Configuration.WebConfigurationManager.AppSettings["apppath"] != null)
        {
            ckpath = System.Web.Configuration.WebConfigurationManager.AppSettings["apppath"];
        }
        // Any exception while touching the response cookies is swallowed so the redirect below
        // still runs.
        try
        {
            HttpContext.Current.Response.Cookies["userinfo"].Path = ckpath;
            HttpContext.Current.Response.Cookies["userinfo"].Expires = DateTime.Now.AddDays(-1);
            HttpContext.Current.Response.Cookies[System.Web.Security.FormsAuthentication.FormsCookieName].Path = FormsAuthentication.FormsCookiePath;
            HttpContext.Current.Response.Cookies[System.Web.Security.FormsAuthentication.FormsCookieName].Expires = DateTime.Now.AddDays(-1);

        }
        catch (Exception)
        {

        }
        // Response.Redirect with one argument ends the response, so code after a call to Logout
        // does not run.
        HttpContext.Current.Response.Redirect("default.aspx");
    }



    /// <summary>
    /// Takes only a user name. The name is normalised by UserHelper.GetSamaccountName, details come
    /// from ADHelper.GetAdUsers, and one batch inserts or updates the users_users row and returns
    /// its uid from v_users. A positive uid gets the same userinfo and ticket cookies as Login; an
    /// empty result returns -1.
    /// </summary>
    public static int LoginAd(string username)
    {
        // Used only by the insert branch, because the update branch leaves avtor as stored.
        string avtor = "images/avtor.jpg";
        string uid = "-1";

        username = UserHelper.GetSamaccountName(username);


        ADUserInfo u = new ADUserInfo();
        // Only the first match is used. A null list leaves u as a new ADUserInfo, so its property
        // values go in as they are; an empty list throws at us[0].
        List<ADUserInfo> us = ADHelper.GetAdUsers(username);
        if (us != null)
        {
            u = us[0];
        }
        // On insert Department is fixed to 1 and createdate and lastlogin come from the server
        // clock. On update logintimes is incremented while department and avtor keep their stored
        // values. The closing select reads v_users so the uid comes back from either branch.
        string sql = @"if(not exists(select * from users_users where username=@username))
begin
 insert into users_users(
username,
displayname,
Office,
fax,
tel,
email,
Department,
avtor,
title,
createdate,
lastlogin,
ip 
)
values(
@username,
@displayname,
@Office,
@fax,
@tel,
@email,
1,
@avtor,
@title,
getdate(),
getdate(),
@ip
);

 

end
else

begin
update 
users_users set 
displayname=@displayname,
Office=@office,
fax=@fax,
Tel=@tel,
email=@email,
title=@title,
lastlogin=getdate(),
logintimes=logintimes+1, 
ip=@ip
where username=@username;

end


select  uid  from v_users where username=@username
  
";
        SqlParameter[] parm ={
							         			 new SqlParameter("@username",username),
                                              new SqlParameter("@displayname",u.DisplayName),
                                                 new SqlParameter("@Office",u.Office ),
                                                  	new SqlParameter("@fax", u.Fax ),
                                                    new SqlParameter("@tel",u.Tel),
                                                    new SqlParameter("@email", u.Email),
                                                
                                                    new SqlParameter("@avtor",avtor),
                                                      new SqlParameter("@title",u.Title),
                                                     new SqlParameter("@ip",HttpContext.Current.Request.UserHostAddress)
							         		};

        object o = DBHelper.Instance.ExeScalar(sql, parm);
        // A batch that yields no row, or a NULL uid, maps to -1 without setting cookies.
        if (o == null || o == DBNull.Value)
        {
            return -1;
        }
        int id = int.Parse(o.ToString());

        //set login status
        if (id > 0)
        {
            // Both reads assume the uid has a row in v_users; dt.Rows[0] throws when the view
            // returns nothing.
            DataTable dt = GetUserInfoById(id);
            string roles = GetUserRolesString(id);
            DataRow dr = dt.Rows[0];


            uid = dr["uid"].ToString();

            // Stored without UrlEncode here while Login and Register encode it; for a numeric id
            // the text is the same either way.
            HttpContext.Current.Response.Cookies["userinfo"]["userid"] = uid;

            // Values are URL-encoded so characters such as '&', '=' or non-ASCII names do not
            // break the multi-value cookie; readers have to UrlDecode them.
            HttpContext.Current.Response.Cookies["userinfo"]["username"] = HttpContext.Current.Server.UrlEncode(dr["username"].ToString());

            HttpContext.Current.Response.Cookies["userinfo"]["avtor"] = HttpContext.Current.Server.UrlEncode(dr["avtor"].ToString());
            HttpContext.Current.Response.Cookies["userinfo"]["displayname"] = HttpContext.Current.Server.UrlEncode(dr["displayname"].ToString());
            HttpContext.Current.Response.Cookies["userinfo"]["deptname"] = HttpContext.Current.Server.UrlEncode(dr["deptname"].ToString());
            HttpContext.Current.Response.Cookies["userinfo"]["roles"] = HttpContext.Current.Server.UrlEncode(roles);
            // The password subkey is always written empty.
            HttpContext.Current.Response.Cookies["userinfo"]["password"] = "";
            // The userinfo cookie lasts two days.
            HttpContext.Current.Response.Cookies["userinfo"].Expires = DateTime.Now.AddDays(2);

            // Falls back to '/' when apppath is missing, and the same path goes on both cookies so
            // they are sent on the same requests.
            string ckpath = "/";
            if (WebConfigurationManager.AppSettings["apppath"] != null)
            {
                ckpath = WebConfigurationManager.AppSettings["apppath"];
            }

            HttpContext.Current.Response.Cookies["userinfo"].Path = ckpath;

            // The ticket name is the numeric uid and UserData carries the comma-joined role list,
            // for example 'admin,editor'. The ticket is persistent and valid for seven days, but
            // the cookie carrying it expires after two hours, so the browser drops it first.
            FormsAuthenticationTicket ticket = new FormsAuthenticationTicket(1, id.ToString(), DateTime.Now, DateTime.Now.AddDays(7), true, roles);
            string encryptTicket = FormsAuthentication.Encrypt(ticket);
            HttpCookie tkCookie = new HttpCookie(System.Web.Security.FormsAuthentication.FormsCookieName, encryptTicket);
            tkCookie.Path = ckpath;

            tkCookie.Expires = DateTime.Now.AddHours(2);

            HttpContext.Current.Response.Cookies.Add(tkCookie);
        }

        return id;
    }


    /// <summary>
    /// Creates a user without touching the session. An empty displayname falls back to username, an
    /// empty avtor falls back to the default image, and the password goes through Helper.Encrypt
    /// before storage. Returns the new uid from scope_identity(), or -1 when the username already
    /// exists.
    /// </summary>
    public static int AddUser(string username, string password, string displayname, string office, string fax, string tel, string email, string department, string avtor, string sex, string title, string staffcode, string intro)
    {
        if (displayname == "")
        {
            displayname = username;
        }
        if (avtor == "")
        {
            avtor = "images/avtor.jpg";
        }

        password = Helper.Encrypt(password);
        string sql = @"

if(not exists(select * from users_users where username=@username))

begin
    insert into users_users(
username,
password,
displayname,
Office,
fax,
tel,
email,
Department,
avtor,
sex,
title,
staffcode, 
createdate,
lastlogin,
ip,
intro
)
values(
@username,
@password,
@displayname,
@Office,
@fax,
@tel,
@email,
@Department,
@avtor,
@sex,
@title,
@staffcode, 
@createdate,
@lastlogin,
@ip,
@intro
);

select scope_identity()
end

else
begin
select -1;
end
 
  ";
        SqlParameter[] parm ={
							         		new SqlParameter("@username",username),
                                              new SqlParameter("@password",password),
                                                  new SqlParameter("@displayname",displayname),
                                                    new SqlParameter("@office",office),
                                                  	new SqlParameter("@fax", fax ),
                                                    new SqlParameter("@tel",tel),
                                                    new SqlParameter("@email", email),
                                                    new SqlParameter("@department", department),
                                                    new SqlParameter("@avtor",avtor),
                                                      new SqlParameter("@sex",sex),
                                                     new SqlParameter("@title",title),
                                                    new SqlParameter("@staffcode",staffcode),
                                                     new SqlParameter("@createdate",System.DateTime.Now),
                                                    new SqlParameter("@lastlogin",System.DateTime.Now),
                                                       new SqlParameter("@IP",HttpContext.Current.Request.UserHostAddress),
                                                        new SqlParameter("@intro",intro)
							         		};

        object o = DBHelper.Instance.ExeScalar(sql, parm);
        // scope_identity() comes back as a numeric such as 42, whose text parses to 42. A null
        // result would throw here.
        int id = int.Parse(o.ToString());



        return id;
    }
    /// <summary>
    /// Same insert as AddUser, then signs the new user in. A duplicate username returns -1 and
    /// writes no cookies.
    /// </summary>
    public static int Register(string username, string password, string displayname, string office, string fax, string tel, string email, string department, string avtor, string sex, string title, string staffcode, string intro)
    {
        if (displayname == "")
        {
            displayname = username;
        }
        if (avtor == "")
        {
            avtor = "images/avtor.jpg";
        }

        password = Helper.Encrypt(password);
        string sql = @"

if(not exists(select * from users_users where username=@username))

begin
    insert into users_users(
username,
password,
displayname,
Office,
fax,
tel,
email,
Department,
avtor,
sex,
title,
staffcode, 
createdate,
lastlogin,
ip,
intro
)
values(
@username,
@password,
@displayname,
@Office,
@fax,
@tel,
@email,
@Department,
@avtor,
@sex,
@title,
@staffcode, 
@createdate,
@lastlogin,
@ip,
@intro
);

select scope_identity()
end

else
begin
select -1;
end
 
  ";
        SqlParameter[] parm ={
							         		new SqlParameter("@username",username),
                                              new SqlParameter("@password",password),
                                                  new SqlParameter("@displayname",displayname),
                                                    new SqlParameter("@office",office),
                                                  	new SqlParameter("@fax", fax ),
                                                    new SqlParameter("@tel",tel),
                                                    new SqlParameter("@email", email),
                                                    new SqlParameter("@department", department),
                                                    new SqlParameter("@avtor",avtor),
                                                      new SqlParameter("@sex",sex),
                                                     new SqlParameter("@title",title),
                                                    new SqlParameter("@staffcode",staffcode),
                                                     new SqlParameter("@createdate",System.DateTime.Now),
                                                    new SqlParameter("@lastlogin",System.DateTime.Now),
                                                       new SqlParameter("@IP",HttpContext.Current.Request.UserHostAddress),
                                                        new SqlParameter("@intro",intro)
							         		};

        object o = DBHelper.Instance.ExeScalar(sql, parm);
        int id = int.Parse(o.ToString());

        //set login status
        if (id > 0)
        {
            // Reads the freshly inserted row back through v_users so deptname and the role list
            // are available for the cookies.
            DataTable dt = GetUserInfoById(id);
            string roles = GetUserRolesString(id);
            DataRow dr = dt.Rows[0];
            HttpContext.Current.Response.Cookies["userinfo"]["userid"] = HttpContext.Current.Server.UrlEncode(id.ToString());
            HttpContext.Current.Response.Cookies["userinfo"]["username"] = HttpContext.Current.Server.UrlEncode(dr["username"].ToString());

            HttpContext.Current.Response.Cookies["userinfo"]["avtor"] = HttpContext.Current.Server.UrlEncode(dr["avtor"].ToString());

            HttpContext.Current.Response.Cookies["userinfo"]["displayname"] = HttpContext.Current.Server.UrlEncode(dr["displayname"].ToString());
            HttpContext.Current.Response.Cookies["userinfo"]["deptname"] = HttpContext.Current.Server.UrlEncode(dr["deptname"].ToString());
            HttpContext.Current.Response.Cookies["userinfo"]["roles"] = HttpContext.Current.Server.UrlEncode(roles);
            HttpContext.Current.Response.Cookies["userinfo"]["password"] = "";
            HttpContext.Current.Response.Cookies["userinfo"].Expires = DateTime.Now.AddDays(2);

            string ckpath = "/";
            if (WebConfigurationManager.AppSettings["apppath"] != null)
            {
                ckpath = WebConfigurationManager.AppSettings["apppath"];
            }

            HttpContext.Current.Response.Cookies["userinfo"].Path = ckpath;

            FormsAuthenticationTicket ticket = new FormsAuthenticationTicket(1, id.ToString(), DateTime.Now, DateTime.Now.AddDays(7), true, roles);
            string encryptTicket = FormsAuthentication.Encrypt(ticket);
            HttpCookie tkCookie = new HttpCookie(System.Web.Security.FormsAuthentication.FormsCookieName, encryptTicket);
            tkCookie.Path = ckpath;

            tkCookie.Expires = DateTime.Now.AddHours(2);

            HttpContext.Current.Response.Cookies.Add(tkCookie);
        }

        return id;
    }

    /// <summary>
    /// The select comes before the update in the batch, so the uid is the scalar result. The update
    /// stamps lastlogin, logintimes and ip only when name and password match. No match yields no
    /// row, which maps to -1.
    /// </summary>
    public static int Login(string username, string password)
    {
        string sql = @" select uid  from users_users where username=@username and password=@password;
           update users_users set lastlogin=getdate(),logintimes=logintimes+1, 
          ip=@ip where username=@username and password=@password
        ";

        SqlParameter[] parm ={
							         		new SqlParameter("@username",username),
                                              new SqlParameter("@password",Helper.Encrypt(password)),
                                                  new SqlParameter("@ip",HttpContext.Current.Request.UserHostAddress)
							         		};

        object o = DBHelper.Instance.ExeScalar(sql, parm);
        if (o == null || o == DBNull.Value)
        {
            return -1;
        }
        int id = int.Parse(o.ToString());

        //set login status
        if (id > 0)
        {
            DataTable dt = GetUserInfoById(id);
            string roles = GetUserRolesString(id);
            DataRow dr = dt.Rows[0];
            HttpContext.Current.Response.Cookies["userinfo"]["userid"] = HttpContext.Current.Server.UrlEncode(id.ToString());
            HttpContext.Current.Response.Cookies["userinfo"]["username"] = HttpContext.Current.Server.UrlEncode(dr["username"].ToString());

            HttpContext.Current.Response.Cookies["userinfo"]["avtor"] = HttpContext.Current.Server.UrlEncode(dr["avtor"].ToString());
            HttpContext.Current.Response.Cookies["userinfo"]["deptname"] = HttpContext.Current.Server.UrlEncode(dr["deptname"].ToString());

            HttpContext.Current.Response.Cookies["userinfo"]["displayname"] = HttpContext.Current.Server.UrlEncode(dr["displayname"].ToString());
            HttpContext.Current.Response.Cookies["userinfo"]["roles"] = HttpContext.Current.Server.UrlEncode(roles);
            HttpContext.Current.Response.Cookies["userinfo"]["password"] = "";
            HttpContext.Current.Response.Cookies["userinfo"].Expires = DateTime.Now.AddDays(2);

            string ckpath = "/";
            if (WebConfigurationManager.AppSettings["apppath"] != null)
            {
                ckpath = WebConfigurationManager.AppSettings["apppath"];
            }
            HttpContext.Current.Response.Cookies["userinfo"].Path = ckpath;


            FormsAuthenticationTicket ticket = new FormsAuthenticationTicket(1, id.ToString(), DateTime.Now, DateTime.Now.AddDays(7), true, roles);
            string encryptTicket = FormsAuthentication.Encrypt(ticket);
            HttpCookie tkCookie = new HttpCookie(System.Web.Security.FormsAuthentication.FormsCookieName, encryptTicket);
            tkCookie.Path = ckpath;

            tkCookie.Expires = DateTime.Now.AddHours(2);

            HttpContext.Current.Response.Cookies.Add(tkCookie);

        }

        return id;
    }




    /// <summary>
    /// Removes the role row by id only; users_usersinroles refers to roles by rolename and is not
    /// touched.
    /// </summary>
    public static void DeleteRoles(int id)
    {
        string sql = "delete from users_roles where id=" + id;
        DBHelper.Instance.ExeNonquery(sql);
    }

    public static void UpdateRoles(int id, string rolename)
    {
        string sql = "update users_roles set rolename=@rolename where id=@id";

        SqlParameter[] parm ={
							         		new SqlParameter("@id",id),
                                                new SqlParameter("@rolename",rolename)
							         		};
        DBHelper.Instance.ExeNonquery(sql, parm);
    }
    /// <summary>
    /// Uses an empty roletype.
    /// </summary>
    public static void CreateRoles(string rolename)
    {
        CreateRoles(rolename, "");
    }
    public static void CreateRoles(string rolename, string roletype)
    {
        // New roles always get issystem '0', so GetAllRoles, which sorts issystem descending,
        // lists them after system roles.
        string sql = @"insert into users_roles(rolename,issystem,roletype)
             values(@rolename,'0',@roletype)";

        SqlParameter[] parm ={
							         		new SqlParameter("@rolename",rolename),
                                            new SqlParameter("@roletype",roletype)
							         		};

        DBHelper.Instance.ExeNonquery(sql, parm);
    }

    /// <summary>
    /// Returns the first table, which is empty when the uid does not exist.
    /// </summary>
    public static DataTable GetUserInfoById(int uid)
    {
        string sql = "select * from v_users where uid=" + uid;
        return DBHelper.Instance.ExeDataSet(sql).Tables[0];
    }

    /// <summary>
    /// Joins rolename values with commas. For example, rows 'admin' and 'editor' give
    /// 'admin,editor', and no rows give an empty string. The loop adds a comma after every name,
    /// and the last one is cut off below.
    /// </summary>
    public static string GetUserRolesString(int uid)
    {

        string result = "";
        DataTable dt = DBHelper.Instance.ExeDataSet("select * from users_usersinroles   where uid='" + uid + "'").Tables[0];
        foreach (DataRow dr in dt.Rows)
        {
            result += dr["rolename"].ToString() + ",";
        }

        if (result.EndsWith(","))
        {
            result = result.Substring(0, result.Length - 1);
        }
        return result;
    }

    public static DataSet GetAllUsers()
    {
        return GetAllUsers("");
    }
    public static DataSet GetAllUsers(string searchkey)
    {
        string sql = "";
        // Null or empty returns every user sorted by username. Otherwise the match is a substring
        // LIKE, where '%' or '_' typed in the key still act as wildcards.
        if (string.IsNullOrEmpty(searchkey))
        {
            sql = " select * from v_users order by username asc ";
            return DBHelper.Instance.ExeDataSet(sql);
        }
        else
        {
            sql = " select * from v_users where username like '%' + @searchkey + '%' order by username asc ";
        }

        SqlParameter[] parm ={
							         		new SqlParameter("@searchkey",searchkey)
							         		};
        return DBHelper.Instance.ExeDataSet(sql, parm);
    }

    /// <summary>
    /// Everyone in the same department as the given uid, excluding that uid.
    /// </summary>
    public static DataTable GetMyDeptStaff(int uid) {
        string sql = "select * from v_users where department in (select department from users_users where uid="+ uid + ") and uid<>"+uid;
          return   DBHelper.Instance.ExeDataSet(sql).Tables[0];


    }
    public static DataSet GetUsersByDept(int deptid)
    {
        string sql = " select * from v_users where department=" + deptid;
        return DBHelper.Instance.ExeDataSet(sql);
    }

    public static DataTable GetAllRoles()
    {
        string sql = "select * from users_roles  order by issystem desc ";
        return DBHelper.Instance.ExeDataSet(sql).Tables[0];
    }

    /// <summary>
    /// Deletes only the users_users row; role and manager/secretary relation rows for the uid stay.
    /// </summary>
    public static void DeleteUser(int uid)
    {
        string sql = " delete from users_users where uid=" + uid;
        DBHelper.Instance.ExeNonquery(sql);

    }
    public static void DeleteUser(string username)
    {
        string sql = " delete from users_users where username=@username";
        SqlParameter[] parm ={
							         		new SqlParameter("@username",username)
							         		};
        DBHelper.Instance.ExeNonquery(sql, parm);

    }
    public static int UpdateUser(int uid, string username, string password, string email, string department, string displayname, string tel, string fax, string office, string title, string staffcode, string avtor, string sex, string intro)
    {
        bool isPwd = false;
        string sql = "";
        if (string.IsNullOrEmpty(password))
        {
            isPwd = false;
        }
        else
        {
            isPwd = true;
            password = Helper.Encrypt(password);
        }
        if (displayname == "")
        {
            displayname = username;
        }
        if (avtor == "")
        {
            avtor = "images/avtor.jpg";
        }
        SqlParameter[] parm ={
							         			 new SqlParameter("@password",password),
                                              new SqlParameter("@email",email ),
                                                  	new SqlParameter("@department", department ),
                                                    new SqlParameter("@displayname",displayname),

                                                  	new SqlParameter("@tel", tel ),
                                                    new SqlParameter("@fax", fax ),
                                                       new SqlParameter("@office",office ),
                                                     new SqlParameter("@title",title),
                                                      new SqlParameter("@staffcode",staffcode),
                                                    new SqlParameter("@avtor",avtor),
                                                      new SqlParameter("@sex",sex),
                                                      	new SqlParameter("@intro",intro),
									        		   new SqlParameter("@uid",uid) 
							         		};
        if (isPwd)
        {
            sql = @"
               update users_users set 
 Password=@password,
email=@email,
Department=@Department,
displayname=@displayname,
Tel=@tel,
fax=@fax,
staffcode=@staffcode,
Office=@office,
title=@title,
avtor=@avtor,
sex=@sex,
intro=@intro 

where uid=@uid;
 
select  @uid

  ";
        }
        else
        {
            sql = @"
                  update users_users set 
email=@email,
Department=@Department,
displayname=@displayname,
Tel=@tel,
fax=@fax,
Office=@office,
title=@title,
avtor=@avtor,
staffcode=@staffcode,
sex=@sex,
intro=@intro 
where uid=@uid; 
select  @uid


  ";
        }

        object o = DBHelper.Instance.ExeScalar(sql, parm);

        return int.Parse(o.ToString());


    }

    /// <summary>
    /// Updates only the locally kept fields. Office, phone, email, title and displayname are left
    /// for LoginAd and InitData to refresh.
    /// </summary>
    public static int UpdateUserAD(int uid, string department, string staffcode, string avtor, string sex, string intro)
    {
        string sql = "";

        if (avtor == "")
        {
            avtor = "images/avtor.jpg";
        }
        SqlParameter[] parm ={
							         			
                                                  	new SqlParameter("@department", department ),


                                                    new SqlParameter("@staffcode",staffcode),
                                                    new SqlParameter("@avtor",avtor),
                                                      new SqlParameter("@sex",sex),
                                                      	new SqlParameter("@intro",intro),
									        		   new SqlParameter("@uid",uid) 
							         		};


        sql = @"
               update users_users set 
 
Department=@Department, 
staffcode=@staffcode,
avtor=@avtor,
sex=@sex,
intro=@intro 
where uid=@uid;
 
select  @uid

  ";


        object o = DBHelper.Instance.ExeScalar(sql, parm);

        return int.Parse(o.ToString());


    }


    /// <summary>
    /// Replaces the whole role set: deletes every membership for the uid, then inserts each
    /// non-empty name. A name listed twice is inserted twice. The statements run separately, so an
    /// exception partway leaves only the roles inserted so far.
    /// </summary>
    public static void UpdateUserRoles(int uid, string[] roles)
    {
        DBHelper.Instance.ExeNonquery("delete from users_usersinroles where uid='" + uid + "'");
        foreach (string roleid in roles)
        {
            if (roleid != "")
            {
                SqlParameter[] parm ={
							         		new SqlParameter("@uid",uid),
                                            new SqlParameter("@rolename",roleid)
							         		};
                DBHelper.Instance.ExeNonquery("insert into users_usersinroles(uid,rolename) values(@uid ,@rolename)  ", parm);
            }
        }


    }


    /// <summary>
    /// Returns -1 when uid and old password do not match a row; otherwise sets the new encrypted
    /// password and returns the uid.
    /// </summary>
    public static int ChangePwd(int uid, string oldpwd, string newpwd)
    {
        string sql = @"
            
if (not exists (select * from users_users where uid=@uid and password=@oldpwd))
    begin
    select   -1
    return
end
else
begin
 
update users_users set password=@newpwd  where uid=@uid  
 select @uid  
end   
";
        SqlParameter[] parm ={
							         		new SqlParameter("@uid", uid), 
                                                new SqlParameter("@oldpwd",Helper.Encrypt(oldpwd)),
                                                new SqlParameter("@newpwd",Helper.Encrypt(newpwd))
							         		};
        return int.Parse(DBHelper.Instance.ExeScalar(sql, parm).ToString());

    }

    public static DataTable GetUserInfoByEmail(string email)
    {
        string sql = @"
             select * from  users_users where email=@email
           ";
        SqlParameter[] parm ={
							         		new SqlParameter("@email",email)
							         		};
        return DBHelper.Instance.ExeDataSet(sql, parm).Tables[0];
    }


    /// <summary>
    /// Uses the first row for the email. The code from Helper.GetRand(6) is stored in users_getpwd
    /// before the mail is sent, so it stays stored even when sending fails. Returns false for an
    /// unknown email or a send failure.
    /// </summary>
    public static bool SendCode(string email)
    {
        string sql = "select uid,username from users_users where email=@email";
        SqlParameter[] parm ={
							         		new SqlParameter("@email",email)
							         		};
        DataTable dt = DBHelper.Instance.ExeDataSet(sql, parm).Tables[0];
        if (dt.Rows.Count > 0)
        {
            string uid = dt.Rows[0]["uid"].ToString();
            string username = dt.Rows[0]["username"].ToString();
            string rnd = Helper.GetRand(6);

            // The link is siteurl, then the app path, then the change page with uid and code as
            // query values.
            string url = WebConfigurationManager.AppSettings["siteurl"] +
                            AppHelper.GetAppPath() + "/chagepwd.aspx?uid=" + uid + "&code=" + rnd;
            // The link appears twice, once as the href and once as the visible text; the stated
            // 48-hour limit matches the check in GetPwd.
            string msg = "Dear " + username + ":<br> 您已经要求取回密码，48小时内有效，请单击  <a target=_blank href=" + url + " >" + url + "</a> 更改密码，如果此邮件不是您所申请，可以忽略";

            SqlParameter[] insparm ={
							         		new SqlParameter("@uid",uid),
                                            new SqlParameter("@display",rnd)
							         		};
            DBHelper.Instance.ExeNonquery("insert into users_getpwd(uid,display) values(@uid,@display )", insparm);
            try
            {
                Helper.Sendmail(email, "取回密码", msg);
                return true;
            }
            catch
            {
                return false;
            }
        }
        else
        {
            return false;
        }

    }
    /// <summary>
    /// The code passes through int.Parse, so a non-numeric code throws FormatException instead of
    /// returning false. A match needs fewer than 48 hour boundaries between adddate and now.
    /// </summary>
    public static bool GetPwd(int uid, string code, string password)
    {
        string sql = " select count(*)  from users_getpwd where uid=" + uid +
            " and display=" + int.Parse(code) + " and datediff(hh,adddate,getdate())<48";

        int rnt = int.Parse(DBHelper.Instance.ExeScalar(sql).ToString());
        if (rnt > 0)
        {
            // On success sets the new encrypted password and deletes all of this user's codes,
            // along with any code whose adddate is more than three day boundaries before today
            // (datediff(d,getdate(),adddate) below -3).
            string sql1 = @"
            update users_users set password=@password where uid=" + uid + @" 
            delete from users_getpwd where uid=@uid or datediff(d,getdate(),adddate)<-3 ; 
           ";

            SqlParameter[] parm ={
							         		new SqlParameter("@password",Helper.Encrypt(password)),
                                            new SqlParameter("@uid",uid)
							         		};
            DBHelper.Instance.ExeNonquery(sql1, parm);
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// ismgr and issec drive GetMgr and GetSec, which filter on the value 1.
    /// </summary>
    public static void UpdateProp(int uid,string ismgr,string issec,string isstaff)
    {
        string sql = " update users_users set ismgr=@ismgr, issec=@issec, isstaff=@isstaff where uid="+uid;
        SqlParameter[] parm ={
							         		new SqlParameter("@ismgr",ismgr),
                                            new SqlParameter("@issec",issec),
                                            new SqlParameter("@isstaff",isstaff)
							         		};
        DBHelper.Instance.ExeNonquery(sql, parm);
        
    }

    public static DataSet GetMgr()
    {
        // Builds labels like 'Name (Dept) '. When deptname is NULL, the concatenated label is NULL
        // under SQL Server's default null concatenation.
        string sql = " select  uid , DisplayName+' ('+deptname+') ' as displaynameanddept from v_users where ismgr=1";
        return DBHelper.Instance.ExeDataSet(sql);
    }
    public static DataSet GetSec()
    {
        string sql = " select  uid , DisplayName+' ('+deptname+') ' as displaynameanddept from v_users where issec=1";
        return DBHelper.Instance.ExeDataSet(sql);
    }

    
    /// <summary>
    /// Clears every secretary for the manager; editing is this delete followed by one
    /// AddEditRelation call per secretary.
    /// </summary>
    public static void DeleteRelation(int mgrid)
    {
        DBHelper.Instance.ExeNonquery("delete from  users_releation where mgrid='" + mgrid + "'");
    }

    public static void AddEditRelation(int mgrid, int secid)
    {
        string sql = " insert into users_releation(mgrid,secid)values("+mgrid+","+secid+") ";
        DBHelper.Instance.ExeNonquery(sql);
    }
    public static DataSet GetSecByMgrid(int mgrid)
    {
        string sql = " select * from v_users where uid in( select secid from users_releation where mgrid="+mgrid+") ";
        return DBHelper.Instance.ExeDataSet(sql);
    }

    /// <summary>
    /// truncate resets the identity seed so new uids start over, while delete keeps the seed
    /// counting on.
    /// </summary>
    public static  void DeleteAllUsers(bool isclearId)
    {
        string sql = "";
        if (isclearId)
        {
            sql = " truncate table users_users ";
        }
        else
        {
            sql = " delete from users_users";
        }
        
        DBHelper.Instance.ExeNonquery(sql);
    }
    /// <summary>
    /// Upserts every user from ADHelper.GetAdUsers("") over one open connection and one reused
    /// command. New rows get the default avtor and logintimes 1. Existing rows only get their
    /// directory fields overwritten, so department, avtor and passwords stay. A null list throws at
    /// the foreach.
    /// </summary>
    public static void InitData()
    {
        List<ADUserInfo> users= ADHelper.GetAdUsers("");


        using (SqlConnection con = new SqlConnection(Helper.GetCon()))
        using (SqlCommand cmd = new SqlCommand())
        {
            cmd.Connection = con;
            con.Open();
            foreach (ADUserInfo u in users) {
                cmd.CommandText = @"


if(not exists( select * from users_users where username=@username))
begin
insert into users_users(username,office,tel,fax,email,title,displayname, createdate,lastlogin,avtor,logintimes)
values(@username,@office,@tel,@fax,@email,@title,@displayname,getdate(),getdate(),'images/avtor.jpg',1)
end
else
begin
update users_users set office=@office,tel=@tel,fax=@fax,email=@email,title=@title,displayname=@displayname where username=@username
end


";
                cmd.Parameters.AddWithValue("@username", u.Username);
                cmd.Parameters.AddWithValue("@office", u.Office);
                cmd.Parameters.AddWithValue("@tel", u.Tel);
                cmd.Parameters.AddWithValue("@fax", u.Fax);
                cmd.Parameters.AddWithValue("@email", u.Email);
                cmd.Parameters.AddWithValue("@title", u.Title);
                cmd.Parameters.AddWithValue("@displayname", u.DisplayName);
                cmd.ExecuteNonQuery();
                // Clearing is needed because the same parameter names are added again on the next
                // iteration.
                cmd.Parameters.Clear();

            }
        }



    }

    
}
