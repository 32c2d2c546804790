using System;
using System.Web;
using System.Web.Security;
using System.DirectoryServices;
using System.Security.Cryptography;
public class UserHelper
{
    public static string GetSamaccountName(string username)
    {
        // An account name such as DOMAIN\jdoe yields jdoe. When there are several backslashes,
        // only the segment after the first one is returned. A name without a backslash comes back
        // unchanged.
        if (username.Contains("\\"))
        {
            return username.Split('\\')[1];
        }
        else
        {
            return username;
        }
    }

    public static string GetSamaccountName()
    {
        // The name comes from the current request's identity. It is then passed through the
        // overload above to strip any domain prefix.
        string username = HttpContext.Current.User.Identity.Name;
        return GetSamaccountName(username);
    }


    public static string GetDeptname
    {
        get
        {

            // In AD mode, a missing userinfo cookie triggers LoginAd with the current account name
            // before the cookie is read again. If the cookie is still absent, an empty string is
            // returned rather than null.
            if (Helper.IsUseAd)
            {
                if (HttpContext.Current.Request.Cookies["userinfo"] == null)
                {
                    UsersHelper.LoginAd(GetSamaccountName());
                }
            }

            return HttpContext.Current.Request.Cookies["userinfo"] == null
                ? "" :
                HttpContext.Current.Server.UrlDecode(HttpContext.Current.Request.Cookies["userinfo"]["deptname"]);

        }
    }

    /// <summary>
    /// 登录时写入的身份票据(加密并签名),没有或无效时为null
    /// </summary>
    static FormsAuthenticationTicket Ticket
    {
        get
        {
            HttpCookie ck = HttpContext.Current.Request.Cookies[FormsAuthentication.FormsCookieName];
            // A missing forms cookie gives null, so callers can treat null as not logged in.
            return ck == null ? null : FormsAuthentication.Decrypt(ck.Value);
        }
    }

    public static int GetUserId
    {
        get
        {
            // The ticket is read first and is only re-read after LoginAd runs, which happens in AD
            // mode when no ticket was found.
            FormsAuthenticationTicket ticket = Ticket;
            if (Helper.IsUseAd)
            {
                if (ticket == null)
                {
                    UsersHelper.LoginAd(GetSamaccountName());
                    ticket = Ticket;
                }
            }


            // The ticket's Name holds the numeric user id, and -1 means no ticket. A Name that is
            // not an integer makes int.Parse throw.
            return ticket == null
                ? -1 : int.Parse(ticket.Name);
        }
    }

    /// <summary>
    /// 获取登陆用户的真实姓名
    /// </summary>
    public static string GetUserName
    {
        get
        {

            if (Helper.IsUseAd)
            {
                if (HttpContext.Current.Request.Cookies["userinfo"] == null)
                {
                    UsersHelper.LoginAd(GetSamaccountName());
                }
            }

            return HttpContext.Current.Request.Cookies["userinfo"] == null
                ? "" : HttpContext.Current.Server.UrlDecode(HttpContext.Current.Request.Cookies["userinfo"]["displayname"]);
        }
    }

    /// <summary>
    /// 当前登陆的用户是否登陆系统
    /// </summary>
    public static bool IsAuth
    {
        get
        {
            // Any id that is not positive, including the -1 returned when there is no ticket,
            // counts as not authenticated.
            return GetUserId > 0;
        }
    }

    /// <summary>
    /// 获取当前登陆用户的密码,解密后返回
    /// </summary>
    public static string Password
    {
        get
        {
            // The stored value is URL-decoded first and then passed to Helper.SimpleDecryptStr.
            return HttpContext.Current.Request.Cookies["userinfo"] == null
                ? ""
                : Helper.SimpleDecryptStr(HttpContext.Current.Server.UrlDecode(HttpContext.Current.Request.Cookies["userinfo"]["password"]));
        }
    }

    /// <summary>
    /// 获取当前身份票据中的角色名称
    /// 多个角色之间用”,“分开
    /// </summary>
    public static string Role
    {
        get
        {
            FormsAuthenticationTicket ticket = Ticket;
            return ticket == null ? "" : ticket.UserData;
        }
    }


    /// <summary>
    /// 票据中的Role格式: 角色1,角色2,角色3
    /// 此方法用来判断票据中的角色是否在 列表rolelists参数中
    /// </summary>
    /// <param name="rolelists">以“,”分开的角色列表</param>
    /// <returns>有任意角色匹配返回ture,否则返回false</returns>
    public static bool IsInAnyRoles(string rolelists)
    {
        // Both sides are lowercased, so comparison ignores case, but spaces stay significant. For
        // example, a ticket role of "Admin,Editor" matches a list of "editor,guest", while a list
        // of "admin, editor" only matches on admin. Empty ticket entries are skipped.
        string userrole = UserHelper.Role.ToLower();
        string[] userroles = userrole.Split(',');
        string[] rolelist = rolelists.Split(',');

        foreach (string currUserrole in userroles)
        {
            if (!string.IsNullOrEmpty(currUserrole))
            {
                foreach (string currRolelist in rolelist)
                {
                    if (currUserrole == currRolelist.ToLower())
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// 判断用户是否属于某个角色,如果属于返回true，否则false
    /// </summary>
    /// <param name="role">角色名称</param>
    /// <returns></returns>
    public static bool IsInRole(string role)
    {
        // A null role throws here. Because the role is lowercased, it is compared without regard
        // to case against each non-empty role in the ticket.
        role = role.ToLower();
        string userrole = Role.ToLower();
        string[] userroles = userrole.Split(',');
        foreach (string crole in userroles)
        {
            if (!String.IsNullOrEmpty(crole))
                if (crole == role)
                    return true;
        }
        return false;
    }
}
