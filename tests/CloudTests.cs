/*
 * Runs the cloud client against a local Python server that is started once for the CloudTests
 * class, and tests LinkHttp against an in-process HttpListener. CloudStandIn picks a free port,
 * launches the server, waits for it to announce itself and then redirects ApiHelp.BASEURL. The
 * cloud tests share ApiHelp.MyLoginSession as global state, so each one clears it before it
 * finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using CommonLibrary.ApiBLL;
using CommonLibrary.Comm;
using Xunit;

namespace LabelDesigner.Tests
{
    /// <summary>
    /// Starts the stand-in cloud server (stubs/cloud-server) on a free local port and points
    /// ApiHelp.BASEURL at it.
    /// </summary>
    public sealed class CloudStandIn : IDisposable
    {
        private readonly Process server;

        public CloudStandIn()
        {
            // Port 0 lets the system choose a free port, which is read back and then released for
            // the server to use.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "LabelDesigner.sln"))) root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            string script = Path.Combine(root, "stubs", "cloud-server", "server.py");
            server = Process.Start(new ProcessStartInfo("python3", $"\"{script}\" --port {port}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
            // Its request log is read and dropped, so a full pipe never stalls it.
            server.BeginErrorReadLine();
            // The server prints its address once it listens.
            Assert.NotNull(server.StandardOutput.ReadLine());
            // Set only after the server has printed its address, so no test can reach it before it
            // is listening.
            ApiHelp.BASEURL = "http://127.0.0.1:" + port;
        }

        public void Dispose()
        {
            // Kills the server and waits for it to exit, so it no longer holds the port when the
            // test run ends.
            server.Kill();
            server.WaitForExit();
        }
    }

    /// <summary>
    /// xUnit creates one CloudStandIn for all the tests in this class and disposes of it after the
    /// last one.
    /// </summary>
    public class CloudTests : IClassFixture<CloudStandIn>
    {
        [Fact]
        public void Signing_in_browsing_the_templates_and_signing_out()
        {
            string desc = "";
            // The login reply carries the user name and a session token; storing the token in
            // MyLoginSession makes later calls send it.
            var login = new ApiDictionary(ApiLink.userLogin("张三", "密码123"));
            Assert.True(login.GetCode(ref desc));
            Assert.Equal("张三", login.GetDataValue("user_name", ""));
            string session = login.GetDataValue("session", "");
            Assert.NotEqual("", session);
            ApiHelp.MyLoginSession = session;

            // The category tree is nested lists of dictionaries; the first category's first child
            // is expected to have classification_id 3, the id the template-list request below
            // uses.
            var categories = new ApiDictionary(ApiLink.getPublicCategory()).GetDataValue<ArrayList>("", null);
            var shipping = ApiDictionaryHelp.GetDicTionary(categories[0]);
            var parcels = ApiDictionaryHelp.GetDicTionary(((ArrayList)shipping["children"])[0]);
            Assert.Equal(3, Conversion.ToInt(parcels["classification_id"], -1));

            var list = new ApiDictionary(ApiLink.getPublicTemplateTempletList(3));
            Assert.True(list.GetCode(ref desc));
            ArrayList templates = list.GetDataValue<ArrayList>("", null);
            Assert.Equal(2, templates.Count);
            Assert.Equal("Address 60x40", ApiDictionaryHelp.GetDicTionary(templates[1])["template_name"]);

            // Logging out also clears MyLoginSession on the client, which the next line checks.
            Assert.True(new ApiDictionary(ApiLink.userLoginOut()).GetCode(ref desc));
            Assert.Equal("", ApiHelp.MyLoginSession);
            // The server ended the session: a call still carrying it is refused.
            ApiHelp.MyLoginSession = session;
            Assert.False(new ApiDictionary(ApiLink.getPublicTemplateTempletList(3)).GetCode(ref desc));
            Assert.Equal("未登录或登录过期", desc);
            ApiHelp.MyLoginSession = "";
        }

        [Fact]
        public void Fetching_a_cloud_template_downloads_its_label_file()
        {
            string folder = Path.Combine(Path.GetTempPath(), "cloud-cache-" + Guid.NewGuid().ToString("N"));
            // Logs in with other credentials; if the login fails the session is empty, and the
            // download check below fails.
            ApiHelp.MyLoginSession = new ApiDictionary(ApiLink.userLogin("13800000000", "123456")).GetDataValue("session", "");
            try
            {
                string file = "", desc = "";
                // The path of the saved file comes back through ref: the template id plus .wdf
                // inside the given folder.
                Assert.True(new ApiDictionary(ApiLink.getPublicTemplateTempletFile("201", folder, ref file)).GetCode(ref desc));
                Assert.Equal(Path.Combine(folder, "201.wdf"), file);
                Assert.Contains("<le:LabelProperty LabelWidth=\"40\" LabelHeight=\"30\" />", File.ReadAllText(file));
            }
            finally
            {
                ApiHelp.MyLoginSession = "";
                // The folder and everything in it are removed whether or not the checks passed.
                if (Directory.Exists(folder)) Directory.Delete(folder, true);
            }
        }
    }

    public class LinkHttpTests
    {
        [Fact]
        public void Query_values_are_encoded_and_follow_an_existing_query()
        {
            var param = new Dictionary<string, string> { { "name", "Tom & Jerry 100%" } };
            // The value is form-encoded (space to +, & to %26, % to %25) and joined with & because
            // the URL already has a query.
            Assert.Equal("http://h/router?x=1&name=Tom+%26+Jerry+100%25", LinkHttp.GetParamUrl("http://h/router?x=1", param));
        }

        [Fact]
        public void An_upload_sends_its_query_and_form_fields_with_the_file()
        {
            // Uses the same free-port step as CloudStandIn; the listener prefix ends in a slash,
            // as HttpListener requires.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "label");
            try
            {
                // Answers with the query and the body it received.
                listener.GetContextAsync().ContinueWith(t =>
                {
                    // Only one request is served; the echo is the raw query, a newline, then the
                    // multipart body as text.
                    byte[] echo = Encoding.UTF8.GetBytes(t.Result.Request.Url.Query + "\n" + new StreamReader(t.Result.Request.InputStream).ReadToEnd());
                    t.Result.Response.OutputStream.Write(echo, 0, echo.Length);
                    t.Result.Response.Close();
                });
                // As the assertions below show, the first dictionary is sent as form fields and
                // the second as the query string.
                string answer = LinkHttp.HttpPostData(url + "router", "file", file,
                    new Dictionary<string, string> { { "folder", "shop" } }, new Dictionary<string, string> { { "method", "file.upload" } });
                Assert.StartsWith("?method=file.upload\n", answer);
                // A form field appears as its Content-Disposition name, a blank line, then its
                // value; the file's text follows the same layout.
                Assert.Contains("name=\"folder\"\r\n\r\nshop\r\n", answer);
                Assert.Contains("\r\n\r\nlabel\r\n", answer);
            }
            finally
            {
                // The listener is closed and the temporary file deleted even when an assertion
                // fails.
                listener.Close();
                File.Delete(file);
            }
        }
    }
}
