/*
 * Clicks every transfer button of TestCurlForm against a local PackageServer that stands in for
 * the real hosts. The http_proxy and https_proxy variables send the form's fixed URLs to that
 * server, and a small installer compiled at run time shows whether Install really started it.
 * Console output is captured so that each button's callback text can be checked. The server's
 * request log is checked only after the finally block has restored the console and the environment
 * variables, removed the saved installer and disposed of the server.
 */
using System;
using System.CodeDom.Compiler;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.CSharp;
using Xunit;

namespace Syromex.SharpUpgrade.Tests
{
    public class TestCurlFormTests
    {
        /// <summary>
        /// Server path of the installer; its file name is also the name under which the form saves
        /// it in the startup directory.
        /// </summary>
        const string Installer = "/com.example.app/com.example.app.backup_sku-ween_259.exe";

        [Fact]
        public void EachButtonRunsItsTransfer()
        {
            string dir = Path.Combine(Path.GetTempPath(), "TestCurlFormTests" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string installed = Path.Combine(dir, "installed");
            // The installer that Install starts: a small program that leaves a file.
            CompilerResults installer = new CSharpCodeProvider().CompileAssemblyFromSource(
                new CompilerParameters { GenerateExecutable = true, OutputAssembly = Path.Combine(dir, "installer.exe") },
                "class P { static void Main() { System.IO.File.WriteAllText(System.Environment.GetEnvironmentVariable(\"TEST_INSTALLED\"), \"ran\"); } }");
            byte[] installerBytes = File.ReadAllBytes(installer.PathToAssembly);
            string saved = Path.Combine(Application.StartupPath, Path.GetFileName(Installer));
            string[] names = { "http_proxy", "https_proxy", "TEST_INSTALLED" };
            // The three variables' previous values are kept so that the finally block can put them
            // back.
            string[] old = names.Select(Environment.GetEnvironmentVariable).ToArray();
            TextWriter stdout = Console.Out;
            var output = new StringWriter();
            var server = new PackageServer();
            try
            {
                server.Add("/v1/", Encoding.ASCII.GetBytes("version info"));
                server.Add("/post", Encoding.ASCII.GetBytes("posted"));
                server.Add(Installer, installerBytes);
                // libcurl sends the form's fixed URLs through this proxy: the test's server.
                Environment.SetEnvironmentVariable("http_proxy", server.Root);
                Environment.SetEnvironmentVariable("https_proxy", server.Root);
                Environment.SetEnvironmentVariable("TEST_INSTALLED", installed);
                Console.SetOut(output);
                using (var form = new TestCurlForm())
                {
                    form.Show();
                    // The form's icon must be 16 by 16.
                    Assert.Equal(new Size(16, 16), form.Icon.Size);
                    // The buttons are clicked in this order, and the request list below follows
                    // it: Get, Gets, Post, Posts, Download, Upload, Install.
                    foreach (string name in new[] { "buttonGet", "buttonGets", "buttonPost", "buttonPosts", "buttonDownload", "buttonUpload", "buttonInstall" })
                    {
                        ((Button)form.Controls[name]).PerformClick();
                    }
                }
                // The installer runs in a separate process, so the test polls every 100 ms, for at
                // most about 10 seconds, for its file.
                for (int i = 0; i < 100 && !File.Exists(installed); i++) Thread.Sleep(100);
                Assert.True(File.Exists(installed));
            }
            finally
            {
                Console.SetOut(stdout);
                for (int i = 0; i < names.Length; i++) Environment.SetEnvironmentVariable(names[i], old[i]);
                server.Dispose();
                File.Delete(saved);
                Directory.Delete(dir, true);
            }

            string installerUrl = "http://download.upgrade-service.example" + Installer;
            // Each request is cut to its method and URL without a query; Gets and Posts show only
            // as CONNECT, and Download and Install both fetch the installer.
            Assert.Equal(new[] {
                "GET http://api.upgrade-service.example/v1/", "CONNECT httpbin.org:443", "POST http://httpbin.org/post",
                "CONNECT httpbin.org:443", "GET " + installerUrl, "POST http://httpbin.org/post", "GET " + installerUrl },
                server.Requests.Select(r => r.Split(' ')[0] + " " + r.Split(' ')[1].Split('?')[0]));
            // Request 2 is Post, whose body is a form-encoded pair of fields.
            Assert.EndsWith("\r\n\r\nparm1=12345&parm2=Hello+world%21", server.Requests[2]);
            Assert.Contains("Content-Type: multipart/form-data", server.Requests[5]);
            // Upload sends the running test executable as a multipart file.
            Assert.Contains("filename=\"" + Path.GetFileName(Application.ExecutablePath) + "\"", server.Requests[5]);
            string printed = output.ToString();
            Assert.Contains("OnGet:version info", printed);
            Assert.Contains("OnPost:posted", printed);
            // Download reports the exact byte count of the compiled installer.
            Assert.Contains("Obtained " + installerBytes.Length + " bytes from " + installerUrl, printed);
            Assert.Contains("OnUpload:posted", printed);
            Assert.Contains("OnInstall: Ok saved to " + saved, printed);
            Assert.Contains("OnInstall: started " + saved, printed);
        }
    }
}
