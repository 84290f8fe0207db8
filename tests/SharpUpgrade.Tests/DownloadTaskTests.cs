/*
 * Runs DownloadTask against PackageServer, a local HTTP server from the test project that serves
 * registered byte arrays under paths and can send them slowly. Each test works in its own
 * temporary folder, which Dispose deletes. Run starts a task and waits for its single Completed
 * event, whose status and error code the assertions check. The tests cover success, MD5, HTTP,
 * connection and timeout failures, and cancel.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using Syromex.UpgradeWrap.Helpers;
using Syromex.UpgradeWrap.Tasks;
using Xunit;

namespace Syromex.SharpUpgrade.Tests
{
    public class DownloadTaskTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so each test gets a fresh folder.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "DownloadTaskTests" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
        }

        static byte[] Bytes(int size)
        {
            var bytes = new byte[size];
            // Seeded by the size, so the same size always gives the same bytes.
            new Random(size).NextBytes(bytes);
            return bytes;
        }

        // The MD5 in upper case: the task compares it ignoring letter case.
        static ModuleUpgradeInfo Module(string id, string url, byte[] body)
        {
            string md5 = BitConverter.ToString(MD5.Create().ComputeHash(body)).Replace("-", "");
            return new ModuleUpgradeInfo { module_id = id, download_site = url, file_size = body.Length.ToString(), file_md5 = md5 };
        }

        DownloadTask NewTask(int timeOutSec, params ModuleUpgradeInfo[] modules)
        {
            // No completion handler, no user state and debug off; the tests subscribe through Run
            // instead.
            return new DownloadTask("app", dir, modules.ToDictionary(m => m.module_id), timeOutSec, false, null, null);
        }

        // Starts the task and returns its Completed event's args; the event must come once.
        static AsyncTaskCompletedEventArgs Run(DownloadTask task)
        {
            var done = new ManualResetEvent(false);
            var args = new List<AsyncTaskCompletedEventArgs>();
            task.Completed += (s, e) => { lock (args) args.Add(e); done.Set(); };
            task.Start();
            Assert.True(done.WaitOne(30000));
            // The pause lets a second, unwanted Completed event arrive before Assert.Single checks
            // that there is only one.
            Thread.Sleep(200);
            return Assert.Single(args);
        }

        [Fact]
        public void DownloadsEveryModuleIntoTheAppsDownloadFolder()
        {
            // A fresh app id path makes the default Download folder new, so the finally block can
            // delete it.
            RecordFileHelper.InitPath("DownloadTaskTests" + Guid.NewGuid().ToString("N"));
            var trace = new StringWriter();
            var listener = new TextWriterTraceListener(trace);
            Trace.Listeners.Add(listener);
            try
            {
                using (var server = new PackageServer())
                {
                    // Example: 300000 + 3000 bytes give a totalSize of 303000, enough for several
                    // progress steps.
                    byte[] a = Bytes(300000), b = Bytes(3000);
                    var modules = new[] { Module("mod.a", server.Add("/a.exe", a), a), Module("mod.b", server.Add("/b.bin", b), b) }.ToDictionary(m => m.module_id);
                    modules["mod.b"].file_ext = "zip";
                    // As BaseUpdateForm.StartDownload creates it: no folder, debug on.
                    var task = new DownloadTask("app", null, modules, 30, true, null, null);
                    var percents = new List<int>();
                    task.ProgressChanged += (s, e) => percents.Add(e.ProgressPercentage);

                    Assert.Equal(TaskCompletedStatus.Success, Run(task).Status);
                    Assert.Equal(Path.Combine(RecordFileHelper.AppIdPath, "Download"), task.DownloadDir);
                    Assert.Equal(a, File.ReadAllBytes(Path.Combine(task.DownloadDir, "mod.a.exe")));
                    Assert.Equal(b, File.ReadAllBytes(Path.Combine(task.DownloadDir, "mod.b.zip")));
                    // Every received byte is counted once, across both modules.
                    Assert.Equal(a.Length + b.Length, task.DownloadSize);
                    Assert.Equal(100, percents.Last());
                    // The percents never go down.
                    Assert.Equal(percents.OrderBy(p => p), percents);
                    // curl's verbose lines go to the trace.
                    Assert.Contains("GET /b.bin HTTP/1.1", trace.ToString());
                }
            }
            finally
            {
                Trace.Listeners.Remove(listener);
                Directory.Delete(RecordFileHelper.AppIdPath, true);
            }
        }

        [Fact]
        public void FailsWithTheReasonInItsStatusAndErrorCode()
        {
            using (var server = new PackageServer())
            {
                byte[] a = Bytes(1000);
                var bad = Module("bad", server.Add("/bad.exe", a), a);
                // A digest that cannot match; "good" is listed first and finishes downloading
                // before "bad" fails.
                bad.file_md5 = "0123456789abcdef0123456789abcdef";
                AsyncTaskCompletedEventArgs e = Run(NewTask(30, Module("good", server.Add("/good.exe", a), a), bad));
                Assert.Equal(TaskCompletedStatus.Failed, e.Status);
                Assert.Equal(DownloadTask.Md5ErrorCode, e.ErrorCode);
                Assert.Contains("bad", e.ErrorText);

                // Root plus a path that was never added gives the server's 404, which becomes the
                // error code.
                e = Run(NewTask(30, Module("missing", server.Root + "/missing.exe", a)));
                Assert.Equal(TaskCompletedStatus.Failed, e.Status);
                Assert.Equal(404, e.ErrorCode);

                // Nothing listens on port 1: curl's "couldn't connect" (7).
                e = Run(NewTask(30, Module("refused", "http://127.0.0.1:1/x.exe", a)));
                Assert.Equal(TaskCompletedStatus.Failed, e.Status);
                Assert.Equal(7, e.ErrorCode);

                // A slow body with a one-second limit ends in Timeout rather than Failed.
                server.Slow = true;
                byte[] big = Bytes(64 * 1024);
                e = Run(NewTask(1, Module("slow", server.Add("/slow.exe", big), big)));
                Assert.Equal(TaskCompletedStatus.Timeout, e.Status);
            }
        }

        [Fact]
        public void CancelStopsTheRunningTransfer()
        {
            using (var server = new PackageServer { Slow = true })
            {
                byte[] big = Bytes(64 * 1024);
                DownloadTask task = NewTask(30, Module("slow", server.Add("/slow.exe", big), big));
                // Cancels on the first progress event, while the slow body is still arriving.
                task.ProgressChanged += (s, e) => task.Cancel();

                Assert.Equal(TaskCompletedStatus.Cancelled, Run(task).Status);
                // Fewer bytes than the body holds show that the transfer was cut short.
                Assert.True(task.DownloadSize < big.Length);
            }
        }
    }
}
