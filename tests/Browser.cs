using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;

namespace Vote.Tests
{
    // A visitor of the running site: keeps cookies, follows redirects, posts Web Forms back with their hidden fields.
    public class Browser
    {
        public static readonly string Root = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("PORT") ?? "8080") + "/";
        readonly HttpClient client;
        public readonly CookieContainer Cookies = new CookieContainer();
        public Uri Url;
        public string Html;
        public HttpStatusCode Status;
        public List<string> Visited = new List<string>();

        public Browser()
        {
            client = new HttpClient(new HttpClientHandler { CookieContainer = Cookies, AllowAutoRedirect = false });
        }

        public string Get(string path)
        {
            Visited.Clear();
            return Send(new HttpRequestMessage(HttpMethod.Get, new Uri(new Uri(Root), path)));
        }

        // Posts the current page's form back: its hidden fields, then the given name/value pairs.
        public string Submit(params string[] fields)
        {
            return Submit(null, fields);
        }

        public string Submit(Dictionary<string, Tuple<string, byte[]>> files, params string[] fields)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(Html, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
            {
                form[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value);
            }
            for (int i = 0; i < fields.Length; i += 2)
            {
                form[fields[i]] = fields[i + 1];
            }
            HttpContent content;
            if (files == null)
            {
                content = new FormUrlEncodedContent(form);
            }
            else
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

        // The names of the text inputs whose name starts with prefix, in page order.
        public string[] Inputs(string prefix)
        {
            return Regex.Matches(Html, "<input[^>]* name=\"(" + Regex.Escape(prefix) + "[^\"]*)\"[^>]*type=\"text\"|<input type=\"text\"[^>]* name=\"(" + Regex.Escape(prefix) + "[^\"]*)\"")
                .Cast<Match>().Select(m => m.Groups[1].Value + m.Groups[2].Value).ToArray();
        }

        string Send(HttpRequestMessage request)
        {
            HttpResponseMessage response = client.SendAsync(request).Result;
            Url = request.RequestUri;
            Visited.Add(Url.PathAndQuery);
            Status = response.StatusCode;
            Html = response.Content.ReadAsStringAsync().Result;
            if ((int)Status >= 300 && (int)Status < 400 && Visited.Count < 10)
            {
                return Send(new HttpRequestMessage(HttpMethod.Get, new Uri(Url, response.Headers.Location)));
            }
            return Html;
        }

        public string Cookie(string name)
        {
            Cookie c = Cookies.GetCookies(new Uri(Root))[name];
            return c == null ? null : c.Value;
        }
    }
}
