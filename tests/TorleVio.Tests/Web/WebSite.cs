/*
 * Hosts an ASP.NET application in a second application domain and runs requests through it without
 * a web server. Current builds the host once: it copies the test output into the bin of a fresh
 * temporary folder, writes a Web.config that maps three page paths to handler types, and creates a
 * WebSite instance inside the new domain. Get and Post go to Process, which hands a Request to
 * HttpRuntime and waits for it to signal completion. The Request collects status, headers and body
 * into an Answer, which is copied back to the caller. Answer.Form reads the hidden inputs from a
 * response so a test can post the page back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.Hosting;

namespace TorleVio.Tests.Web
{
    /// <summary>
    /// Serializable so that an Answer returned from the hosted domain reaches the caller as a copy.
    /// </summary>
    [Serializable]
    public class Answer
    {
        /// <summary>
        /// Set by SendStatus; stays 0 if no status is sent.
        /// </summary>
        public int Status;
        /// <summary>
        /// Each header is appended as one "Name: value" line ending in a newline, in the order the
        /// runtime sends them.
        /// </summary>
        public string Headers = string.Empty;
        /// <summary>
        /// Filled by EndOfRequest with every byte written through SendResponseFromMemory.
        /// </summary>
        public byte[] Body;

        public string Text
        {
            // Decoded as UTF-8 whatever charset the response headers name.
            get { return Encoding.UTF8.GetString(Body); }
        }

        /// <summary>
        /// The hidden fields and the given ones, as the browser would post them back. Runs in the
        /// test domain, where System.Web's HttpUtility would swap in the web configuration.
        /// </summary>
        public Dictionary<string, string> Form(params string[] nameValues)
        {
            var form = new Dictionary<string, string>();
            // The [^>]* on both sides lets type="hidden" appear anywhere among the tag's
            // attributes.
            foreach (Match input in Regex.Matches(Text, "<input[^>]*type=\"hidden\"[^>]*>"))
            {
                // The name is used raw and the value HTML-decoded, so "a&amp;b" posts as "a&b"; a
                // later input with the same name overwrites an earlier one.
                form[Regex.Match(input.Value, "name=\"([^\"]*)\"").Groups[1].Value] = System.Net.WebUtility.HtmlDecode(Regex.Match(input.Value, "value=\"([^\"]*)\"").Groups[1].Value);
            }
            // Pairs overwrite the hidden fields, e.g. Form("x", "1") sets x to 1 even if a hidden
            // x was rendered.
            for (int i = 0; i < nameValues.Length; i += 2) form[nameValues[i]] = nameValues[i + 1];
            return form;
        }
    }

    /// <summary>
    /// An ASP.NET application in its own domain, over a temporary folder whose bin holds the test
    /// output; requests go through HttpRuntime as SimpleWorkerRequests.
    /// </summary>
    public class WebSite : MarshalByRefObject
    {
        /// <summary>
        /// Created once, on the first read of Current, and reused by every later request.
        /// </summary>
        static WebSite site;

        public static WebSite Current
        {
            get
            {
                if (site == null)
                {
                    // A GUID in the folder name keeps each run's files apart.
                    string dir = Path.Combine(Path.GetTempPath(), "torlevio-web-" + Guid.NewGuid().ToString("N"));
                    Directory.CreateDirectory(Path.Combine(dir, "bin"));
                    // Copies only the top-level files of the base directory, so the hosted domain
                    // can load the test assembly and its dependencies from bin.
                    foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory))
                    {
                        File.Copy(file, Path.Combine(dir, "bin", Path.GetFileName(file)));
                    }
                    // The root and sub folder paths map to the same page type, so path handling
                    // for a page in a folder can be compared with the root.
                    File.WriteAllText(Path.Combine(dir, "Web.config"),
                        "<configuration><system.web><httpHandlers>" +
                        "<add verb=\"*\" path=\"controles.aspx\" type=\"TorleVio.Tests.Web.ControlsPage, TorleVio.Tests\" />" +
                        "<add verb=\"*\" path=\"sub/controles.aspx\" type=\"TorleVio.Tests.Web.ControlsPage, TorleVio.Tests\" />" +
                        "<add verb=\"*\" path=\"grid.aspx\" type=\"TorleVio.Tests.Web.GridPage, TorleVio.Tests\" />" +
                        "</httpHandlers></system.web></configuration>");
                    // Returns a proxy; calls on it execute in the new domain, rooted at dir under
                    // virtual path "/".
                    site = (WebSite)ApplicationHost.CreateApplicationHost(typeof(WebSite), "/", dir);
                }
                return site;
            }
        }

        public override object InitializeLifetimeService()
        {
            // A null lease keeps the proxy from expiring while tests still use it.
            return null;
        }

        public Answer Get(string page, string query = "")
        {
            // A null body makes the request a GET.
            return Process(page, query, null);
        }

        public Answer Post(string page, Dictionary<string, string> form, string query = "")
        {
            var body = new StringBuilder();
            foreach (var field in form)
            {
                // Builds the url-encoded body, e.g. {"a b": "x&y"} becomes "a+b=x%26y".
                body.Append(body.Length > 0 ? "&" : "").Append(HttpUtility.UrlEncode(field.Key)).Append('=').Append(HttpUtility.UrlEncode(field.Value));
            }
            return Process(page, query, Encoding.UTF8.GetBytes(body.ToString()));
        }

        public Answer Process(string page, string query, byte[] body)
        {
            // The slash is trimmed because Request adds one back, so "/sub/x.aspx" and
            // "sub/x.aspx" both become "/sub/x.aspx".
            var request = new Request(page.TrimStart('/'), query, body);
            HttpRuntime.ProcessRequest(request);
            // Processing can finish on another thread; after 60 seconds without EndOfRequest the
            // Answer is returned as it stands.
            request.Done.WaitOne(TimeSpan.FromSeconds(60));
            return request.Answer;
        }

        class Request : SimpleWorkerRequest
        {
            readonly string path;
            readonly byte[] body;
            readonly MemoryStream output = new MemoryStream();
            public readonly ManualResetEvent Done = new ManualResetEvent(false);
            public readonly Answer Answer = new Answer();

            /// <summary>
            /// Output goes to TextWriter.Null because the overrides below capture the response.
            /// </summary>
            public Request(string page, string query, byte[] body) : base(page, query, TextWriter.Null)
            {
                this.path = "/" + page;
                this.body = body;
            }

            // The whole page path, also for a page in a folder.
            public override string GetFilePath() { return path; }
            public override string GetUriPath() { return path; }
            /// <summary>
            /// With no path info the whole path is taken as the file.
            /// </summary>
            public override string GetPathInfo() { return string.Empty; }

            public override string GetHttpVerbName() { return body == null ? "GET" : "POST"; }
            public override byte[] GetPreloadedEntityBody() { return body; }
            public override int GetPreloadedEntityBodyLength() { return body == null ? 0 : body.Length; }
            /// <summary>
            /// The whole body is given up front, so the runtime has nothing more to read.
            /// </summary>
            public override bool IsEntireEntityBodyIsPreloaded() { return true; }

            public override string GetKnownRequestHeader(int index)
            {
                // A POST carries the form content type so the runtime parses the body into the
                // posted fields.
                if (body != null && index == HeaderContentType) return "application/x-www-form-urlencoded";
                if (body != null && index == HeaderContentLength) return body.Length.ToString();
                return base.GetKnownRequestHeader(index);
            }

            /// <summary>
            /// The status description is dropped; only the code is kept.
            /// </summary>
            public override void SendStatus(int statusCode, string statusDescription) { Answer.Status = statusCode; }
            public override void SendKnownResponseHeader(int index, string value) { Answer.Headers += GetKnownResponseHeaderName(index) + ": " + value + "\n"; }
            public override void SendUnknownResponseHeader(string name, string value) { Answer.Headers += name + ": " + value + "\n"; }
            public override void SendResponseFromMemory(byte[] data, int length) { output.Write(data, 0, length); }

            public override void EndOfRequest()
            {
                Answer.Body = output.ToArray();
                // Releases the wait in Process.
                Done.Set();
            }
        }
    }
}
