/*
 * Checks the server over real HTTP, both in-process and as a separate program. The first test
 * fills a fresh temp folder with an index page, a stylesheet and a script page. It then checks the
 * folder-to-index mapping, the MIME type, the 404 status, and that a session cookie is set once
 * and not again when sent back. The second test starts RdrWebServerC.exe under mono and reads its
 * console lines. It checks that a second copy on the same port reports an error and that a
 * non-numeric port falls back to 8080.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Produire.WebServer;
using Xunit;

namespace Tests
{
    public class WebServerTests
    {
        [Fact]
        public void ServesFilesAndPagesWithSession()
        {
            string root = NewFolder();
            File.WriteAllText(Path.Combine(root, "index.html"), "<p>top</p>");
            File.WriteAllText(Path.Combine(root, "style.css"), "p {}");
            // The page holds only HTML, and the test expects it back unchanged.
            File.WriteAllText(Path.Combine(root, "page.rdr"), "<p>page</p>");
            int port = FreePort();
            var server = new RdrWebServer();
            // The * host makes the listener accept requests addressed to localhost.
            server.Start("http://*:" + port + "/", root);
            Assert.True(server.IsLaunch);

            Assert.Equal("<p>top</p>", Get(port, "/").Body);
            Assert.Equal("text/css", Get(port, "/style.css").Type);
            Assert.Equal(HttpStatusCode.NotFound, Get(port, "/none.html").Status);

            var page = Get(port, "/page.rdr");
            Assert.Equal(HttpStatusCode.OK, page.Status);
            Assert.Equal("<p>page</p>", page.Body);
            Assert.StartsWith("SessionID=", page.SetCookie);
            // Only the name=value part before the first semicolon is sent back. A live session
            // then gets no new Set-Cookie header, so the header reads null.
            Assert.Null(Get(port, "/page.rdr", page.SetCookie.Split(';')[0]).SetCookie);
        }

        [Fact]
        public void ProgramStartsAndReportsTakenPort()
        {
            string root = NewFolder();
            File.WriteAllText(Path.Combine(root, "a.txt"), "hello");
            int port = FreePort();
            // The later processes stay null until started, so finally kills only those that exist.
            Process first = StartProgram(port.ToString(), root), second = null, third = null;
            try
            {
                Assert.Equal("起動しました", first.StandardOutput.ReadLine());
                Assert.Equal("アドレス:http://*:" + port + "/", first.StandardOutput.ReadLine());
                Assert.Equal("ドキュメントルート:" + root, first.StandardOutput.ReadLine());
                Assert.Equal("hello", Get(port, "/a.txt").Body);

                second = StartProgram(port.ToString(), root);
                Assert.Equal("error:", second.StandardOutput.ReadLine());
                // The line after error: is read past without checking its text.
                second.StandardOutput.ReadLine();
                Assert.Equal("起動できませんでした", second.StandardOutput.ReadLine());

                // abc is not a port number; the program is expected to start anyway and use 8080.
                third = StartProgram("abc", root);
                Assert.Equal("起動しました", third.StandardOutput.ReadLine());
                Assert.Equal("アドレス:http://*:8080/", third.StandardOutput.ReadLine());
            }
            finally
            {
                first.Kill();
                second?.Kill();
                third?.Kill();
            }
        }

        private static Process StartProgram(string port, string root)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "RdrWebServerC.exe");
            // The quotes keep paths with spaces as single arguments.
            var info = new ProcessStartInfo("mono", "\"" + exe + "\" -port " + port + " -droot \"" + root + "\"");
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.StandardOutputEncoding = Encoding.UTF8;
            // MONO_IOMAP=all makes Mono accept Windows-style paths, with backslashes and any
            // letter case.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            return Process.Start(info);
        }

        /// <summary>
        /// GetResponse throws WebException for 404 or 500, and the response is taken from the
        /// exception, so the status, type and body are returned for errors too.
        /// </summary>
        private static (HttpStatusCode Status, string Type, string SetCookie, string Body) Get(int port, string path, string cookie = null)
        {
            var request = (HttpWebRequest)WebRequest.Create("http://localhost:" + port + path);
            if (cookie != null)
                request.Headers[HttpRequestHeader.Cookie] = cookie;
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e)
            {
                response = (HttpWebResponse)e.Response;
            }
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream()))
                return (response.StatusCode, response.ContentType, response.Headers["Set-Cookie"], reader.ReadToEnd());
        }

        /// <summary>
        /// Binding port 0 lets the system choose an unused port, and stopping at once frees it for
        /// the server to bind.
        /// </summary>
        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        private static string NewFolder()
        {
            // A GUID name gives each test its own empty folder.
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
        }
    }
}
