/*
 * Starts a local copy of the site for browser-level tests. The constructor copies the platform's
 * site files, the views and the built assemblies into a temp folder. It then writes a Web.config
 * that points at this instance's own TestDb and an nginx config, and starts a FastCGI server and
 * nginx on two free loopback ports. SiteCollection makes xUnit share one Site across the "Site"
 * collection, and Dispose signals the processes, deletes the database and removes the folder.
 * Browser talks to the site over HTTP with a cookie container, scrapes the last page with regexes
 * to post its form, and retries while the servers are not yet answering.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Welririx.CDR.Building.Tests
{
    /// <summary>
    /// The site as start.sh serves it (platform pages, src/Views, the built assemblies), on free
    /// loopback ports and on its own test database, shared by the tests of the "Site" collection.
    /// </summary>
    public sealed class Site : IDisposable
    {
        readonly List<Process> processes = new List<Process>();
        /// <summary>
        /// A new GUID per instance keeps concurrent or leftover sites from sharing a folder.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "bldgsite-" + Guid.NewGuid().ToString("N"));
        public TestDb Db { get; private set; }
        public string Url { get; private set; }

        public Site()
        {
            Db = new TestDb();
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            string root = TestDb.Root;
            Copy(Path.Combine(root, "stubs/Welririx.Platform/Site"), dir);
            // The views land under Building, which gives the "~/Building/..." URLs the pages open.
            Copy(Path.Combine(root, "src/Views"), Path.Combine(dir, "Building"));
            Directory.CreateDirectory(Path.Combine(dir, "bin"));
            // Only assemblies matching this prefix are copied.
            foreach (string dll in Directory.GetFiles(bin, "Welririx.*.dll"))
                File.Copy(dll, Path.Combine(dir, "bin", Path.GetFileName(dll)));
            // The config's literal database path is replaced with this site's test file. If that
            // string is absent, the site keeps the config's own path.
            File.WriteAllText(Path.Combine(dir, "Web.config"), File.ReadAllText(Path.Combine(root, "src/Web.config"))
                .Replace("~/App_Data/building.db", Db.Path));
            int http = FreePort(), fastcgi = FreePort();
            // "daemon off" keeps nginx in the foreground, so the started process is the master
            // that Dispose signals. The pid file, logs and temp bodies all live in dir.
            File.WriteAllText(Path.Combine(dir, "nginx.conf"), "daemon off; pid " + dir + "/nginx.pid; error_log " + dir + "/error.log;"
                + " events { worker_connections 64; } http { access_log off; client_body_temp_path " + dir + "/body; fastcgi_temp_path " + dir + "/fcgi;"
                + " server { listen 127.0.0.1:" + http + "; root " + dir + "; location / { fastcgi_pass 127.0.0.1:" + fastcgi + "; include /etc/nginx/fastcgi_params;"
                + " fastcgi_param SCRIPT_FILENAME $document_root$fastcgi_script_name; fastcgi_param PATH_INFO \"\"; } } }");
            // The FastCGI server listens on the port that nginx forwards to.
            Start("fastcgi-mono-server4", "/applications=/:" + dir + " /socket=tcp:127.0.0.1:" + fastcgi + " /printlog=false");
            Start("nginx", "-c " + dir + "/nginx.conf -p " + dir);
            // Url is set as soon as the processes start, before they accept connections;
            // Browser.Send covers that gap by retrying.
            Url = "http://127.0.0.1:" + http + "/";
        }

        void Start(string file, string args)
        {
            // UseShellExecute must be false to redirect output and to set the environment
            // variable.
            ProcessStartInfo info = new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            // MONO_IOMAP=all lets Mono resolve file paths case-insensitively and with either
            // slash.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            processes.Add(Process.Start(info));
        }

        static int FreePort()
        {
            // Port 0 makes the OS pick an unused port, which is read back and then released for a
            // server to bind.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Only files directly in from are copied, not subfolders. File.Copy would throw on an
        /// existing target, but the target is always fresh.
        /// </summary>
        static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
        }

        public Browser Browser()
        {
            return new Browser(Url);
        }

        public void Dispose()
        {
            foreach (Process process in processes)
            {
                // SIGTERM, so that nginx stops its workers too.
                Process.Start("kill", "-TERM " + process.Id).WaitForExit();
                // Each process gets up to 5 s to exit after the signal.
                process.WaitForExit(5000);
            }
            Db.Dispose();
            // An IOException is ignored, so a file still held open does not fail teardown.
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// Test classes in the "Site" collection share one Site, created before the first of them and
    /// disposed after the last.
    /// </summary>
    [CollectionDefinition("Site")]
    public class SiteCollection : ICollectionFixture<Site>
    {
    }

    /// <summary>A user's browser: keeps the session cookie, follows redirects and posts the page's form.</summary>
    public sealed class Browser
    {
        readonly string baseUrl;
        readonly CookieContainer cookies = new CookieContainer();
        /// <summary>
        /// Html and Location keep the last response, and Click posts relative to that page.
        /// </summary>
        public string Html { get; private set; }
        public Uri Location { get; private set; }

        public Browser(string baseUrl)
        {
            this.baseUrl = baseUrl;
        }

        public string Get(string path)
        {
            return Send(new Uri(new Uri(baseUrl), path), null);
        }

        /// <summary>Posts the current page's form as the browser would, with the given fields changed and the named submit button clicked.</summary>
        public string Click(string button, params string[] nameValues)
        {
            // Fields are gathered as a browser would send them: unnamed inputs, submit buttons and
            // unchecked checkboxes are skipped, and a checked box without a value sends "on".
            Dictionary<string, string> fields = new Dictionary<string, string>();
            foreach (Match input in Regex.Matches(Html, "<input[^>]*>"))
            {
                string type = Attr(input.Value, "type") ?? "text";
                string name = Attr(input.Value, "name");
                // "checked" is looked for anywhere in the tag text.
                if (name == null || type == "submit" || (type == "checkbox" && !input.Value.Contains("checked")))
                    continue;
                fields[name] = type == "checkbox" ? (Attr(input.Value, "value") ?? "on") : WebUtility.HtmlDecode(Attr(input.Value, "value") ?? "");
            }
            foreach (Match area in Regex.Matches(Html, "<textarea[^>]*name=\"([^\"]*)\"[^>]*>(.*?)</textarea>", RegexOptions.Singleline))
                fields[area.Groups[1].Value] = WebUtility.HtmlDecode(area.Groups[2].Value.TrimStart('\r', '\n'));
            // nameValues comes in name/value pairs, and a trailing unpaired name is ignored. A
            // null value removes the field, which is how a checkbox gets unticked.
            for (int i = 0; i + 1 < nameValues.Length; i += 2)
            {
                if (nameValues[i + 1] == null) fields.Remove(nameValues[i]); else fields[nameValues[i]] = nameValues[i + 1];
            }
            // Type must come before name in the tag. If no such button is found, the button name
            // is still posted with an empty value.
            Match submit = Regex.Match(Html, "<input[^>]*type=\"submit\"[^>]*name=\"" + Regex.Escape(button) + "\"[^>]*>");
            fields[button] = submit.Success ? WebUtility.HtmlDecode(Attr(submit.Value, "value") ?? "") : "";
            StringBuilder body = new StringBuilder();
            foreach (KeyValuePair<string, string> field in fields)
                body.Append(body.Length > 0 ? "&" : "").Append(WebUtility.UrlEncode(field.Key)).Append('=').Append(WebUtility.UrlEncode(field.Value));
            // The first form's action is resolved against the current page's URL.
            string action = WebUtility.HtmlDecode(Regex.Match(Html, "<form[^>]*action=\"([^\"]*)\"").Groups[1].Value);
            return Send(new Uri(Location, action), body.ToString());
        }

        /// <summary>The value of the input whose name ends with the given id.</summary>
        public string Field(string id)
        {
            // The name must end with id, because the id has to be followed by the closing quote.
            // The method returns null when no input matches.
            Match input = Regex.Match(Html, "<input[^>]*name=\"[^\"]*" + Regex.Escape(id) + "\"[^>]*>");
            return input.Success ? WebUtility.HtmlDecode(Attr(input.Value, "value") ?? "") : null;
        }

        static string Attr(string tag, string name)
        {
            // The leading whitespace stops "name" from matching inside attributes such as
            // "data-name". Only double-quoted values are found.
            Match m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
            return m.Success ? m.Groups[1].Value : null;
        }

        string Send(Uri uri, string form)
        {
            // A missing response (connection refused) or a 502 (nginx up, FastCGI not yet) is
            // retried every 500 ms, about 30 s in all. The 61st failure, or any other HTTP error,
            // throws.
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
                    request.CookieContainer = cookies;
                    request.Timeout = 120000;
                    if (form != null)
                    {
                        request.Method = "POST";
                        request.ContentType = "application/x-www-form-urlencoded";
                        byte[] data = Encoding.UTF8.GetBytes(form);
                        using (Stream stream = request.GetRequestStream()) stream.Write(data, 0, data.Length);
                    }
                    using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                    using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                    {
                        Html = reader.ReadToEnd();
                        // ResponseUri is the address after any followed redirects.
                        Location = response.ResponseUri;
                        return Html;
                    }
                }
                catch (WebException ex) when (ex.Response == null && attempt < 60)
                {
                    Thread.Sleep(500);
                }
                catch (WebException ex) when (ex.Response != null && ((HttpWebResponse)ex.Response).StatusCode == HttpStatusCode.BadGateway && attempt < 60)
                {
                    Thread.Sleep(500);
                }
            }
        }
    }
}
