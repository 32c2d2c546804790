/*
 * Reads user accounts from the directory: GetAdUsers binds with the path, user and password from
 * appSettings and searches for user objects by account name. Each hit becomes an ADUserInfo whose
 * seven fields are copied through Prop, which turns a missing or empty attribute into an empty
 * string. When nothing matches, the result is null rather than an empty list, so callers must
 * check for null before looping.
 */
using System.Collections.Generic;
using System.DirectoryServices;
using System.Web.Configuration;

/// <summary>
/// Every field starts as an empty string, so an account read from the directory never carries a
/// null field.
/// </summary>
public class ADUserInfo
{
    public string Username = "";
    public string DisplayName = "";
    public string Office = "";
    public string Fax = "";
    public string Tel = "";
    public string Email = "";
    public string Title = "";
}

public class ADHelper
{
    static string Prop(SearchResult r, string name)
    {
        // Mono gives null for an attribute the entry lacks
        return r.Properties[name] != null && r.Properties[name].Count > 0 ? r.Properties[name][0].ToString() : "";
    }

    /// <summary>
    /// 从AD读取用户, username为空时返回所有用户, 没有找到返回null
    /// </summary>
    public static List<ADUserInfo> GetAdUsers(string username)
    {
        DirectoryEntry entry = new DirectoryEntry(WebConfigurationManager.AppSettings["adpath"],
            WebConfigurationManager.AppSettings["aduser"], WebConfigurationManager.AppSettings["adpassword"]);
        DirectorySearcher searcher = new DirectorySearcher(entry);
        // An empty username gives a wildcard on sAMAccountName, which matches every user object
        // that has an account name; any other value is placed into the filter unchanged.
        searcher.Filter = username == ""
            ? "(&(objectClass=user)(sAMAccountName=*))"
            : "(&(objectClass=user)(sAMAccountName=" + username + "))";
        List<ADUserInfo> users = new List<ADUserInfo>();
        foreach (SearchResult r in searcher.FindAll())
        {
            ADUserInfo u = new ADUserInfo();
            u.Username = Prop(r, "sAMAccountName");
            u.DisplayName = Prop(r, "displayName");
            u.Office = Prop(r, "physicalDeliveryOfficeName");
            u.Fax = Prop(r, "facsimileTelephoneNumber");
            u.Tel = Prop(r, "telephoneNumber");
            u.Email = Prop(r, "mail");
            u.Title = Prop(r, "title");
            users.Add(u);
        }
        return users.Count > 0 ? users : null;
    }
}
