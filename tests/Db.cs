/*
 * Gives tests direct database access through DBHelper with positional parameters, plus helpers
 * that seed categories, subjects and candidates and return their new ids. Its static constructor
 * points the AppDomain at the site's folder and builds a request context before any in-process
 * call runs; Context can be called again to replace that request. Test parallelization is turned
 * off for the assembly because all tests share one database and one HttpContext.Current.
 */
using System;
using System.Data;
using System.IO;
using System.Web;
using System.Data.SqlClient;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Vote.Tests
{
    public static class Db
    {
        static SqlParameter[] Params(object[] values)
        {
            // Values are named by position, e.g. ("a", 5) becomes @p0 = "a" and @p1 = 5, matching
            // the @pN placeholders in the SQL.
            return values.Select((v, i) => new SqlParameter("@p" + i, v)).ToArray();
        }

        public static int Exec(string sql, params object[] values)
        {
            return DBHelper.Instance.ExeNonquery(sql, Params(values));
        }

        public static object Scalar(string sql, params object[] values)
        {
            return DBHelper.Instance.ExeScalar(sql, Params(values));
        }

        public static DataTable Table(string sql, params object[] values)
        {
            return DBHelper.Instance.ExeDataSet(sql, Params(values)).Tables[0];
        }

        public static string[] Column(string sql, params object[] values)
        {
            return Table(sql, values).Rows.Cast<DataRow>().Select(r => r[0].ToString()).ToArray();
        }

        public static int Insert(string sql, params object[] values)
        {
            // scope_identity runs in the same batch, so it returns the id this insert made; the
            // value is parsed through its string form.
            return int.Parse(Scalar(sql + "; select scope_identity()", values).ToString());
        }

        public static int Category(string name, int orderid)
        {
            return Insert("insert into vote_category(name, orderid) values(@p0, @p1)", name, orderid);
        }

        public static int Subject(int catid, string votename, int iscurrent, int commset = 1)
        {
            return Insert("insert into vote_subject(catid, votename, iscurrent, commset) values(@p0, @p1, @p2, @p3)", catid, votename, iscurrent, commset);
        }

        public static int Candidate(int sid, string username, int orderid, int polling = 0)
        {
            // @p4 fills both image columns, so both get the empty string; staffcode is "S" plus
            // orderid.
            return Insert("insert into vote_candidate(username, staffcode, dept, intro, image_small, image_big, orderid, sid, polling) values(@p0, @p1, @p2, @p3, @p4, @p4, @p5, @p6, @p7)",
                username, "S" + orderid, "研发部", "简介" + username, "", orderid, sid, polling);
        }

        // In-process calls run inside the site's application: its web root, its web.config.
        public static readonly string WebRoot;

        static Db()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "src/Vote")))
            {
                // TrimEnd lets GetDirectoryName step up a level when the path ends in a slash,
                // e.g. /a/b/bin/ goes to /a/b.
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            }
            WebRoot = Path.Combine(dir, "src/Vote/");
            // Sets the physical and virtual application paths that System.Web reads, and flags the
            // domain as a hosted application for Mono's System.Web.
            AppDomain.CurrentDomain.SetData(".appPath", WebRoot);
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            AppDomain.CurrentDomain.SetData(".:!MonoAspNetHostedApp!:.", "yes");
            Context();
        }

        // A visitor's request for in-process calls, with the given cookies.
        public static void Context(params HttpCookie[] cookies)
        {
            // An empty file path and query with Root as the URL make a plain request for the site
            // root.
            HttpRequest request = new HttpRequest("", Browser.Root, "");
            request.ContentEncoding = System.Text.Encoding.UTF8;
            foreach (HttpCookie c in cookies)
            {
                request.Cookies.Add(c);
            }
            // The response writes into a throwaway StringWriter; the new context replaces any
            // earlier one.
            HttpContext.Current = new HttpContext(request, new HttpResponse(new StringWriter()));
        }

        public static void ClearVotes()
        {
            // Candidates go first, then subjects, then categories, so no row is removed before the
            // rows that point to it; comments are left in place.
            Exec("delete from vote_candidate; delete from vote_subject; delete from vote_category");
        }
    }
}
