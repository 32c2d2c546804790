/*
 * Drives the site over HTTP the way a visitor's browser would: every request goes through Send,
 * which follows redirects itself and records the final Url, Status and Html that later calls read.
 * Submit, Upload and Click all post back to the current Url, carrying over the hidden fields found
 * in the last Html, so a page must be fetched before anything is posted. Inputs, Texts and Cells
 * pick values out of that same Html with regular expressions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;

namespace Vote.Tests
{
    // A visitor of the running site: cookies, redirects, Web Forms posted back with their hidden fields;
    // account: a directory account to sign in as, in directory (AD) mode.
    public class Browser
    {
        /// <summary>
        /// Site base address; the port comes from the PORT environment variable, 8080 when it is
        /// unset.
        /// </summary>
        public static readonly string Root = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("PORT") ?? "8080") + "/";
        readonly CookieContainer cookies = new CookieContainer();
        readonly HttpClient client;
        public Uri Url;
        public string Html;
        public int Status;
        public List<string> Visited = new List<string>();

        public Browser(string account = null)
        {
            // The handler does not follow redirects, so Send can walk them and add each hop to
            // Visited; cookies set on any hop still land in the shared container.
            client = new HttpClient(new HttpClientHandler { CookieContainer = cookies, AllowAutoRedirect = false });
            if (account != null)
            {
                // Basic credentials go on every request this client sends.
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(account + ":pw")));
            }
        }

        public static Browser Open(string path, string account = null)
        {
            Browser b = new Browser(account);
            b.Get(path);
            return b;
        }

        public string Get(string path)
        {
            Visited.Clear();
            return Send(new HttpRequestMessage(HttpMethod.Get, new Uri(new Uri(Root), path)));
        }

        public string Submit(params string[] fields)
        {
            return Post(null, fields);
        }

        public string Upload(string field, string fileName, byte[] data, params string[] fields)
        {
            MultipartFormDataContent multipart = new MultipartFormDataContent();
            multipart.Add(new ByteArrayContent(data), field, fileName);
            return Post(multipart, fields);
        }

        string Post(MultipartFormDataContent multipart, string[] fields)
        {
            // Only hidden inputs written in exactly the order type, name, id, value are picked up,
            // e.g. ASP.NET's __VIEWSTATE; their values are HTML-decoded back to what the server
            // meant.
            var form = Regex.Matches(Html, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\"").Cast<Match>()
                .ToDictionary(m => m.Groups[1].Value, m => WebUtility.HtmlDecode(m.Groups[2].Value));
            // fields holds name, value pairs, e.g. ("password", "x") sets password to x; a given
            // name overwrites a hidden field of the same name.
            for (int i = 0; i < fields.Length; i += 2)
            {
                form[fields[i]] = fields[i + 1];
            }
            // With no multipart body the form goes out URL-encoded and nothing is added here;
            // otherwise every form field joins the file part.
            foreach (var f in multipart == null ? form.Take(0) : form)
            {
                multipart.Add(new StringContent(f.Value), f.Key);
            }
            Visited.Clear();
            return Send(new HttpRequestMessage(HttpMethod.Post, Url) { Content = (HttpContent)multipart ?? new FormUrlEncodedContent(form) });
        }

        // Clicks the index-th postback link with the given text (a GridView's Edit, Delete, Update ...).
        public string Click(string text, int index = 0, params string[] fields)
        {
            // Matches postback links whose quotes are HTML-encoded as &#39;, then posts their
            // target and argument as __EVENTTARGET and __EVENTARGUMENT ahead of any extra fields.
            Match m = Regex.Matches(Html, "__doPostBack\\(&#39;([^&]*)&#39;,&#39;([^&]*)&#39;\\)\"[^>]*>" + Regex.Escape(text) + "</a>")[index];
            return Submit(new[] { "__EVENTTARGET", m.Groups[1].Value, "__EVENTARGUMENT", m.Groups[2].Value }.Concat(fields).ToArray());
        }

        public string[] Inputs(string prefix)
        {
            return Regex.Matches(Html, "<input type=\"text\"[^>]* name=\"(" + Regex.Escape(prefix) + "[^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        }

        public string[] Texts(string cssClass)
        {
            // Returns the text up to the first tag inside each element whose class attribute is
            // exactly cssClass.
            return Regex.Matches(Html, "class=\"" + cssClass + "\"[^>]*>([^<]*)<").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        }

        public string[] Cells(string grid, int column)
        {
            // The lazy match ends at the first closing table tag after the grid's id.
            string table = Regex.Match(Html, "<table[^>]*id=\"" + grid + "\".*?</table>", RegexOptions.Singleline).Value;
            // Rows without td cells, such as a header of th cells, are skipped; the repeated group
            // keeps one capture per cell, so column picks a cell by zero-based position before its
            // tags are stripped.
            return Regex.Matches(table, "<tr[^>]*>\\s*(<td[^>]*>.*?</td>)+\\s*</tr>", RegexOptions.Singleline).Cast<Match>()
                .Select(r => Regex.Replace(r.Groups[1].Captures[column].Value, "<[^>]+>", "").Trim()).ToArray();
        }

        string Send(HttpRequestMessage request)
        {
            HttpResponseMessage response = client.SendAsync(request).Result;
            Url = request.RequestUri;
            Visited.Add(Url.PathAndQuery);
            Status = (int)response.StatusCode;
            Html = response.Content.ReadAsStringAsync().Result;
            // A 3xx answer is followed with a GET to its Location resolved against the current
            // Url, recursively, so the returned Html is the last page's.
            return Status >= 300 && Status < 400 ? Send(new HttpRequestMessage(HttpMethod.Get, new Uri(Url, response.Headers.Location))) : Html;
        }

        public Cookie Cookie(string name)
        {
            // The container omits expired cookies, so a cookie the site has cleared reads as null.
            return cookies.GetCookies(new Uri(Root))[name];
        }
    }
}
