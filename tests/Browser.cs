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
    // A visitor of the running site: keeps cookies, follows redirects, posts Web Forms back with their hidden fields.
    public class Browser
    {
        public static readonly string Root = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("PORT") ?? "8080") + "/";
        readonly CookieContainer cookies = new CookieContainer();
        readonly HttpClient client;
        public Uri Url;
        public string Html;
        public int Status;
        public List<string> Visited = new List<string>();

        // account: the directory account the visitor signs in as, in directory (AD) mode.
        public Browser(string account = null)
        {
            client = new HttpClient(new HttpClientHandler { CookieContainer = cookies, AllowAutoRedirect = false });
            if (account != null)
            {
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(account + ":pw")));
            }
        }

        public string Get(string path)
        {
            Visited.Clear();
            return Send(new HttpRequestMessage(HttpMethod.Get, new Uri(new Uri(Root), path)));
        }

        public string Submit(params string[] fields)
        {
            return Submit(null, fields);
        }

        // Posts the page's hidden fields and the given name/value pairs, multipart when files are given.
        public string Submit(Dictionary<string, Tuple<string, byte[]>> files, params string[] fields)
        {
            var form = Regex.Matches(Html, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\"").Cast<Match>()
                .ToDictionary(m => m.Groups[1].Value, m => WebUtility.HtmlDecode(m.Groups[2].Value));
            for (int i = 0; i < fields.Length; i += 2)
            {
                form[fields[i]] = fields[i + 1];
            }
            HttpContent content = new FormUrlEncodedContent(form);
            if (files != null)
            {
                MultipartFormDataContent multipart = new MultipartFormDataContent();
                foreach (var f in form) multipart.Add(new StringContent(f.Value), f.Key);
                foreach (var f in files) multipart.Add(new ByteArrayContent(f.Value.Item2), f.Key, f.Value.Item1);
                content = multipart;
            }
            Visited.Clear();
            return Send(new HttpRequestMessage(HttpMethod.Post, Url) { Content = content });
        }

        // Clicks the index-th postback link with the given text (a GridView's Edit, Delete, Update ...).
        public string Click(string text, int index = 0, params string[] fields)
        {
            Match m = Regex.Matches(Html, "__doPostBack\\(&#39;([^&]*)&#39;,&#39;([^&]*)&#39;\\)\"[^>]*>" + Regex.Escape(text) + "</a>")[index];
            return Submit(new[] { "__EVENTTARGET", m.Groups[1].Value, "__EVENTARGUMENT", m.Groups[2].Value }.Concat(fields).ToArray());
        }

        // The names of the text inputs whose name starts with prefix.
        public string[] Inputs(string prefix)
        {
            return Regex.Matches(Html, "<input type=\"text\"[^>]* name=\"(" + Regex.Escape(prefix) + "[^\"]*)\"").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        }

        // The texts of the elements of the given class.
        public string[] Texts(string cssClass)
        {
            return Regex.Matches(Html, "class=\"" + cssClass + "\"[^>]*>([^<]*)<").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        }

        // The texts of one column of a grid's data rows.
        public string[] Cells(string grid, int column)
        {
            string table = Regex.Match(Html, "<table[^>]*id=\"" + grid + "\".*?</table>", RegexOptions.Singleline).Value;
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
            return Status >= 300 && Status < 400 ? Send(new HttpRequestMessage(HttpMethod.Get, new Uri(Url, response.Headers.Location))) : Html;
        }

        public Cookie Cookie(string name)
        {
            return cookies.GetCookies(new Uri(Root))[name];
        }
    }
}
