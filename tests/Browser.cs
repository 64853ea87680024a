/*
 * Drives the site the way a web visitor does. Each instance wraps one HttpClient with its own
 * cookie jar and follows redirects, so a sign-in carries over to later requests. Get, Post and
 * Upload return the page HTML after asserting a success status. VerityId pulls out the form token
 * that posts need, and Admin returns an instance that is already signed in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace Site.Tests
{
    /// <summary>
    /// A visitor of the site that scripts/test.sh started (SITE_URL), with its own cookies.
    /// </summary>
    public class Browser
    {
        /// <summary>
        /// Every path is appended to Root directly, so the value needs a trailing slash.
        /// </summary>
        public static readonly string Root = Environment.GetEnvironmentVariable("SITE_URL") ?? "http://127.0.0.1:8090/";
        public readonly CookieContainer Cookies = new CookieContainer();
        private readonly HttpClient Client;
        public string LastUrl;

        public Browser()
        {
            Client = new HttpClient(new HttpClientHandler { CookieContainer = Cookies, AllowAutoRedirect = true }) { Timeout = TimeSpan.FromMinutes(5) };
        }

        private string Read(HttpResponseMessage Response)
        {
            // The final address after any redirect, used in the failure message below.
            LastUrl = Response.RequestMessage.RequestUri.ToString();
            string Html = Response.Content.ReadAsStringAsync().Result;
            Assert.True(Response.IsSuccessStatusCode, $"{(int)Response.StatusCode} from {LastUrl}: {Html}");
            return Html;
        }

        public string Get(string Path) => Read(Client.GetAsync(Root + Path).Result);

        /// <summary>
        /// Unlike Get, this skips Read: LastUrl is not updated, and a failure status surfaces as
        /// the HttpRequestException that GetByteArrayAsync throws.
        /// </summary>
        public byte[] GetBytes(string Path) => Client.GetByteArrayAsync(Root + Path).Result;

        public string Post(string Path, params (string, string)[] Fields) =>
            Read(Client.PostAsync(Root + Path, new FormUrlEncodedContent(Fields.Select(f => new KeyValuePair<string, string>(f.Item1, f.Item2)))).Result);

        public string Upload(string Path, (string, string)[] Fields, params (string Field, string Name, byte[] Data)[] Files)
        {
            MultipartFormDataContent Form = new MultipartFormDataContent();
            foreach (var f in Fields) Form.Add(new StringContent(f.Item2), f.Item1);
            // Files follow the text fields, each as a part with the given field name and file
            // name.
            foreach (var f in Files) Form.Add(new ByteArrayContent(f.Data), f.Field, f.Name);
            return Read(Client.PostAsync(Root + Path, Form).Result);
        }

        /// <summary>The form token the page carries (hourly; fetched right before posting).</summary>
        public static string VerityId(string Html) => Regex.Match(Html, "name=\"VerityId\"[^>]*value=\"([0-9A-F]+)\"|value=\"([0-9A-F]+)\"[^>]*name=\"VerityId\"")
            .Groups.Cast<Group>().Skip(1).First(g => g.Success).Value;

        public string SignIn(string Username, string Password, bool Remember = false)
        {
            string Form = Get("Main/Member/SignIn.aspx");
            // Posts to SignIned.aspx rather than the form page, using the token from the sign-in
            // form fetched just before.
            return Post("Main/Member/SignIned.aspx", ("Username", Username), ("Password", Password), ("Remember", Remember ? "true" : "false"), ("VerityId", VerityId(Form)));
        }

        public static Browser Admin()
        {
            Browser b = new Browser();
            b.SignIn("admin", "admin888");
            return b;
        }

        /// <summary>No placeholder left unreplaced in a page.</summary>
        public static void Clean(string Html) => Assert.DoesNotMatch(@"\$[A-Za-z]+\$|R\[[A-Za-z_]+\]", Html);

        /// <summary>
        /// Appends eight hex characters of a new GUID, so "fm" becomes something like fm3f2a9c1b.
        /// </summary>
        public static string Unique(string Prefix) => Prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
    }
}
