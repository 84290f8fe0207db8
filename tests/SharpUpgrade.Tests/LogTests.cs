/*
 * Starts SharpUpgrade.exe under mono with a fresh app id, after filling that app's log file with a
 * little over 3 MiB of filler. The test then polls the log until a "Start" line appears and checks
 * that the filler was removed and that the line carries a timestamp in the expected format.
 * Afterwards it kills the updater, which would otherwise wait for the user, and deletes the log
 * and the app's directory.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Syromex.SharpUpgrade.Tests
{
    public class LogTests
    {
        [Fact]
        public void TrackingStartLogsTimeStampedLinesAfterEmptyingABigLog()
        {
            // A unique app id keeps this log file and the app's record directory apart from any
            // other run.
            string app = "log_" + Guid.NewGuid().ToString("N");
            // The log folder sits under CommonApplicationData, in a folder named after the
            // assembly's company attribute.
            string company = typeof(DisplayParameters).Assembly.GetCustomAttribute<AssemblyCompanyAttribute>().Company;
            string companyDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), company);
            string dir = Path.Combine(companyDir, "ModuleUpgrade\\Log");
            string log = Path.Combine(dir, "SharpUpgrade_" + app + ".log");
            Directory.CreateDirectory(dir);
            // 3 * 1024 * 1024 + 1 bytes is one byte over 3 MiB; the assertions below expect a log
            // this large to be emptied when the updater starts.
            File.WriteAllText(log, new string('x', 3 * 1024 * 1024 + 1));

            // No Display record: a normal update of nothing, which waits for the user.
            string exe = Path.Combine(Path.GetDirectoryName(typeof(DisplayParameters).Assembly.Location), "SharpUpgrade.exe");
            // The single argument joins app id, project, user, sku and language with '~'.
            Process updater = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + app + "~project~user~sku~en") { UseShellExecute = false });
            try
            {
                string text = "";
                // Polls every 200 ms, at most 100 times (about 20 seconds), until the log contains
                // "Start".
                for (int i = 0; i < 100 && !text.Contains("Start"); i++)
                {
                    Thread.Sleep(200);
                    // FileShare.ReadWrite | FileShare.Delete lets the test read the log while the
                    // updater still holds it open for writing.
                    using (var reader = new StreamReader(new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete)))
                    {
                        text = reader.ReadToEnd();
                    }
                }
                Assert.DoesNotContain("xxx", text);
                Assert.Matches(new Regex(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3} SharpUpgrade\.InitApp [\d.]+: Start"), text);
            }
            finally
            {
                // The updater is killed because, with no Display record, it waits for the user and
                // never exits by itself.
                updater.Kill();
                updater.WaitForExit();
                File.Delete(log);
                Directory.Delete(Path.Combine(Path.Combine(companyDir, "ModuleUpgrade"), app), true);
            }
        }
    }
}
