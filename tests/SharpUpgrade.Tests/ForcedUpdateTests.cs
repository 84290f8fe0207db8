/*
 * Drives ForcedUpdateForm end to end on its own UI thread. InstallServiceFixture prepares the
 * packages, parameters and app process, and PackageServer serves the files. The first test checks
 * the full path from download through install and relaunch to close. The second makes every
 * download fail and checks for one retry, the info page, and a relaunch with -ForcedUpdate. Field
 * reads the form's private controls through reflection.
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
    public class ForcedUpdateTests
    {
        private static object Field(ForcedUpdateForm form, string name)
        {
            // A missing field name makes GetField return null, and this line then throws.
            return typeof(ForcedUpdateForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        [Fact]
        public void DownloadsClosesTheAppInstallsRelaunchesAndCloses()
        {
            using (var env = new InstallServiceFixture())
            using (var server = new PackageServer())
            {
                byte[] a = env.Package("modA", 0), b = env.Package("modB", 0);
                DisplayParameters parameters = env.Prepare(true,
                    InstallServiceFixture.Module("modA", server.Add("/modA.sh", a), a),
                    InstallServiceFixture.Module("modB", server.Add("/modB.sh", b), b));

                ForcedUpdateForm form;
                // RunForm returns the form's thread and hands out the form through its out
                // parameter.
                Thread thread = InstallServiceFixture.RunForm(() => new ForcedUpdateForm(parameters), out form);

                env.AssertModAAndModBInstalledAndAppRelaunched(thread);
            }
        }

        [Fact]
        public void AFailedDownloadIsRetriedOnceThenTheInfoPageShows()
        {
            using (var env = new InstallServiceFixture())
            using (var log = new StringWriter())
            {
                // Trace lines come from several threads: the listener writes through a
                // synchronized writer, and the test reads the log under the same lock.
                TextWriter synced = TextWriter.Synchronized(log);
                var listener = new TextWriterTraceListener(synced);
                // Counts the trace lines that name ForcedUpdate.OnDownloadFileComplete, one per
                // failed download.
                Func<int> failures = () => { lock (synced) { return Regex.Matches(log.ToString(), "ForcedUpdate.OnDownloadFileComplete").Count; } };
                byte[] a = env.Package("modA", 0);
                // Port 1 refuses connections, so every attempt fails.
                DisplayParameters parameters = env.Prepare(true, InstallServiceFixture.Module("modA", "http://127.0.0.1:1/modA.sh", a));
                Trace.Listeners.Add(listener);
                try
                {
                    ForcedUpdateForm form;
                    Thread thread = InstallServiceFixture.RunForm(() => new ForcedUpdateForm(parameters), out form);

                    // The first failure and its one retry, then the info page.
                    Assert.True(InstallServiceFixture.WaitFor(() => failures() >= 2, 30000), "the failed download was not retried");
                    // The controls belong to the form's thread, so the active page is compared
                    // inside form.Invoke.
                    Assert.True(InstallServiceFixture.WaitFor(() => (bool)form.Invoke(new Func<bool>(() =>
                        ((WUL.Ctrls.GWizardControl)Field(form, "pageControl")).ActivePage == Field(form, "InforPage"))), 10000));

                    // Close relaunches the app with -ForcedUpdate.
                    form.Invoke(new Action(() => typeof(ForcedUpdateForm).GetMethod("btnClose_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty })));
                    // The form's thread ends once the form has closed.
                    Assert.True(thread.Join(10000));
                    Assert.True(InstallServiceFixture.WaitFor(() => env.Traces().Length == 1, 10000));
                    Assert.Equal(new[] { "app -ForcedUpdate" }, env.Traces());
                    // On this path the running app is left open.
                    Assert.False(env.App.HasExited);
                    // Still two: no further retry happened after the info page appeared.
                    Assert.Equal(2, failures());
                }
                finally
                {
                    Trace.Listeners.Remove(listener);
                    listener.Dispose();
                }
            }
        }
    }
}
