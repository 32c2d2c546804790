/*
 * Static services shared by the pages: settings and the connection string from web.config, an MD5
 * password digest, random numeric codes, HTML mail through the configured SMTP section, startup
 * alert scripts, cache eviction and small data-binding helpers. The methods do not depend on one
 * another; the only shared state is one Random, and it is used under a lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Net.Configuration;
using System.Net.Mail;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.Configuration;
using System.Web.UI;
using System.Web.UI.WebControls;

public class Helper
{
    /// <summary>
    /// Random is not thread-safe, so GetRand locks this one shared instance while it draws digits.
    /// </summary>
    static Random rnd = new Random();

    public static bool IsUseAd
    {
        // Only the exact string 1 enables AD; a missing key reads as null and so as false.
        get { return WebConfigurationManager.AppSettings["isusead"] == "1"; }
    }

    public static string GetCon()
    {
        return WebConfigurationManager.ConnectionStrings["con"].ConnectionString;
    }

    /// <summary>
    /// 单向加密密码(MD5)
    /// </summary>
    public static string Encrypt(string s)
    {
        using (MD5 md5 = MD5.Create())
        {
            byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(s));
            // The result is 32 uppercase hex digits without dashes, and equal text always gives
            // the same digest, so stored passwords are compared digest to digest.
            return BitConverter.ToString(hash).Replace("-", "");
        }
    }

    /// <summary>
    /// 还原Cookie中以Base64保存的字符串
    /// </summary>
    public static string SimpleDecryptStr(string s)
    {
        if (string.IsNullOrEmpty(s))
        {
            return "";
        }
        return Encoding.UTF8.GetString(Convert.FromBase64String(s));
    }

    public static string GetRand(int n)
    {
        StringBuilder sb = new StringBuilder();
        lock (rnd)
        {
            for (int i = 0; i < n; i++)
            {
                // Next(10) gives one digit from 0 to 9, so GetRand(6) returns six digits, and
                // leading zeros are kept because the result is a string.
                sb.Append(rnd.Next(10));
            }
        }
        return sb.ToString();
    }

    public static void Sendmail(string to, string subject, string body)
    {
        SmtpSection smtp = (SmtpSection)WebConfigurationManager.GetSection("system.net/mailSettings/smtp");
        MailMessage msg = new MailMessage(smtp.From, to, subject, body);
        msg.IsBodyHtml = true;
        msg.BodyEncoding = Encoding.UTF8;
        msg.SubjectEncoding = Encoding.UTF8;
        SmtpClient client = new SmtpClient();
        client.DeliveryMethod = smtp.DeliveryMethod;
        client.PickupDirectoryLocation = smtp.SpecifiedPickupDirectory.PickupDirectoryLocation;
        client.Send(msg);
    }

    public static void Result(Page page, string msg)
    {
        Result(page, msg, "");
    }

    public static void Result(Page page, string msg, string url)
    {
        // Only single quotes in msg are escaped, so that the message fits inside the alert's
        // quoted literal; url is inserted as given.
        string script = "<script>alert('" + msg.Replace("'", "\\'") + "');";
        if (url != "")
        {
            script += "location.href='" + url + "';";
        }
        // The key is always result, and RegisterStartupScript ignores a second script with the
        // same type and key, so only the first message registered during a request is shown.
        page.ClientScript.RegisterStartupScript(page.GetType(), "result", script + "</script>");
    }

    public static void Refresh(string prefix)
    {
        // Matching keys are collected first and removed in a second loop, so the cache is not
        // changed while it is being enumerated.
        List<string> keys = new List<string>();
        foreach (DictionaryEntry de in HttpRuntime.Cache)
        {
            if (de.Key.ToString().StartsWith(prefix))
            {
                keys.Add(de.Key.ToString());
            }
        }
        foreach (string key in keys)
        {
            HttpRuntime.Cache.Remove(key);
        }
    }

    public static DataTable ReadConfigXml(string virtualPath)
    {
        DataSet ds = new DataSet();
        ds.ReadXml(HttpContext.Current.Server.MapPath(virtualPath));
        // Only the first table is returned, and ReadConfigValue reads only its first row, so the
        // file is expected to hold a single settings record.
        return ds.Tables[0];
    }

    public static object ReadConfigValue(DataTable dt, string name)
    {
        return dt.Rows[0][name];
    }

    public static void PagedList(SiteUtils.CollectionPager pager, DataList dataList, DataSet ds)
    {
        // The pager receives the whole table's view and then supplies only the current page, so
        // its DataSource must be set before DataSourcePaged is read.
        pager.DataSource = ds.Tables[0].DefaultView;
        dataList.DataSource = pager.DataSourcePaged;
        dataList.DataBind();
    }
}
