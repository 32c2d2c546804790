/*
 * Returns the site's virtual root ending in exactly one slash, so /site gives /site/ and the root
 * gives /.
 */
using System.Web;

public class AppHelper
{
    /// <summary>
    /// 站点的虚拟路径,以"/"结尾
    /// </summary>
    public static string GetAppPath()
    {
        string path = HttpRuntime.AppDomainAppVirtualPath ?? "/";
        return path.EndsWith("/") ? path : path + "/";
    }
}
