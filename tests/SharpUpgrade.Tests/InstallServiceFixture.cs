using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;
using Syromex.UpgradeWrap.Helpers;
using Xunit;

namespace Syromex.SharpUpgrade.Tests
{
    /// <summary>
    /// What an update needs around the updater, in a fresh temp WorkDir: the install-service
    /// stand-in listening with its port file (PortPath), package scripts and a relaunch script
    /// (LaunchAppPath) that append "name args" lines to TracePath, a running app under a fresh
    /// KillAppPath folder that holds nothing else, and the app's records. Dispose stops and
    /// deletes all of it.
    /// </summary>
    internal sealed class InstallServiceFixture : IDisposable
    {
        public readonly string WorkDir = Path.Combine(Path.GetTempPath(), "su-" + Guid.NewGuid().ToString("N"));
        public readonly string PortPath;
        public readonly string TracePath;
        public readonly string KillAppPath;
        public readonly string LaunchAppPath;
        public Process App;
        private readonly Process service;
        private string app;

        public InstallServiceFixture()
        {
            PortPath = Path.Combine(WorkDir, "port");
            TracePath = Path.Combine(WorkDir, "trace");
            KillAppPath = Path.Combine(WorkDir, "app") + "/";
            LaunchAppPath = Path.Combine(WorkDir, "launch.sh");
            Directory.CreateDirectory(KillAppPath);
            WriteScript(LaunchAppPath, Package("app", 0));
            string exe = Path.Combine(Path.GetDirectoryName(typeof(InstallServiceFixture).Assembly.Location), "InstallService.exe");
            service = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" \"" + PortPath + "\"") { UseShellExecute = false });
            WaitFor(() => File.Exists(PortPath) && File.ReadAllText(PortPath) != "", 10000);
        }

        /// <summary>A package: a script that appends "name args" to TracePath and exits with exitCode.</summary>
        public byte[] Package(string name, int exitCode)
        {
            return System.Text.Encoding.UTF8.GetBytes("#!/bin/sh\necho " + name + " \"$@\" >> '" + TracePath + "'\nexit " + exitCode + "\n");
        }

        /// <summary>The module's upgrade info for a package served at url: its real size and MD5, file_ext "sh".</summary>
        public static ModuleUpgradeInfo Module(string id, string url, byte[] body)
        {
            return new ModuleUpgradeInfo
            {
                module_id = id,
                module_version_name = id + ".2",
                download_site = url,
                file_size = body.Length.ToString(),
                file_md5 = BitConverter.ToString(MD5.Create().ComputeHash(body)).Replace("-", "").ToLowerInvariant(),
                file_ext = "sh",
            };
        }

        /// <summary>
        /// Sets up a fresh app: RecordFileHelper.InitPath, its Parameter record with the modules,
        /// the running App (a copy of /bin/sleep under KillAppPath), and returns the Display
        /// parameters that point at this fixture (launchArguments "relaunched").
        /// </summary>
        public DisplayParameters Prepare(bool forced, params ModuleUpgradeInfo[] modules)
        {
            app = "test" + Guid.NewGuid().ToString("N");
            RecordFileHelper.InitPath(app);
            RecordFileHelper.WriteWebModuleUpdatedInfoArg(modules.ToDictionary(m => m.module_id));
            string exe = Path.Combine(KillAppPath, "sleep");
            File.Copy("/bin/sleep", exe);
            App = Process.Start(new ProcessStartInfo(exe, "300") { UseShellExecute = false });
            return new DisplayParameters
            {
                language = "en",
                forced = forced,
                portPath = PortPath,
                appid = app,
                launchAppPath = LaunchAppPath,
                launchArguments = "relaunched",
                killAppPath = KillAppPath,
                downloadTimeOutSec = 30,
                failJmpUrl = "http://127.0.0.1:1/",
            };
        }

        /// <summary>The trace lines so far.</summary>
        public string[] Traces()
        {
            return File.Exists(TracePath) ? File.ReadAllLines(TracePath) : new string[0];
        }

        /// <summary>
        /// Asserts a whole update of modA and modB: the form's thread ends, the app was closed,
        /// both packages ran in order, the app was relaunched and both modules are recorded.
        /// </summary>
        public void AssertModAAndModBInstalledAndAppRelaunched(Thread thread)
        {
            Assert.True(thread.Join(60000), "the form did not close");
            Assert.True(App.HasExited);
            Assert.True(WaitFor(() => Traces().Length == 3, 10000));
            Assert.Equal(new[] { "modA", "modB", "app relaunched" }, Traces());
            Assert.Equal(new[] { "modA", "modB" }, RecordFileHelper.ReadModuleUpdated().Keys);
        }

        public static void WriteScript(string path, byte[] body)
        {
            File.WriteAllBytes(path, body);
            Process.Start("chmod", "+x \"" + path + "\"").WaitForExit();
        }

        /// <summary>Polls the condition every 100 ms until it holds or the time is up.</summary>
        public static bool WaitFor(Func<bool> condition, int milliseconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > milliseconds)
                {
                    return false;
                }
                Thread.Sleep(100);
            }
            return true;
        }

        /// <summary>
        /// Creates the form on a new STA thread and runs it there with Application.Run, as
        /// Program does; returns that thread, which ends when the form closes.
        /// </summary>
        public static Thread RunForm<T>(Func<T> create, out T form) where T : Form
        {
            T created = null;
            Exception error = null;
            ManualResetEvent ready = new ManualResetEvent(false);
            Thread thread = new Thread(() =>
            {
                try
                {
                    created = create();
                }
                catch (Exception ex)
                {
                    error = ex;
                }
                ready.Set();
                if (created != null)
                {
                    Application.Run(created);
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            ready.WaitOne();
            if (error != null)
            {
                throw error;
            }
            form = created;
            return thread;
        }

        public void Dispose()
        {
            foreach (Process process in new[] { service, App })
            {
                if (process != null && !process.HasExited)
                {
                    process.Kill();
                    process.WaitForExit();
                }
            }
            if (app != null)
            {
                Directory.Delete(Path.Combine(Const.rootFolder, app), true);
            }
            Directory.Delete(WorkDir, true);
        }
    }
}
