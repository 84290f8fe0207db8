using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json;
using Syromex.UpgradeWrap.Helpers;

namespace Syromex.UpgradeWrap.Tasks
{
    /// <summary>
    /// Has the install service install each downloaded module. The service listens on this
    /// machine's loopback on the port written in its port file; for each package it gets one JSON
    /// line {"path": package} over a new connection and answers one line with the installer's
    /// exit code.
    /// </summary>
    public class InstallTask : BaseAsyncTask
    {
        private string portPath;
        private string downloadDir;
        private Dictionary<string, ModuleUpgradeInfo> modules;

        /// <summary>
        /// Raised once per module; UserState is the module_id, Status Success when its installer
        /// exited with 0.
        /// </summary>
        public event AsyncTaskCompletedEventHandler InstallItemCompleted;

        /// <summary>
        /// Raised once before the first package is handed over, so the forms can drop TopMost.
        /// </summary>
        public event AsyncTaskCompletedEventHandler InstallCancelTop;

        public InstallTask(string portPath, string downloadDir, Dictionary<string, ModuleUpgradeInfo> modules)
        {
            this.portPath = portPath;
            this.downloadDir = downloadDir;
            this.modules = modules;
        }

        public void Start()
        {
            State = AsyncTaskState.Running;
            Thread thread = new Thread(Run);
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// A module that fails does not stop the others; the task fails naming every module that
        /// did not install.
        /// </summary>
        private void Run()
        {
            List<string> failed = new List<string>();
            try
            {
                int port = int.Parse(File.ReadAllText(portPath).Trim());
                CallEventHandler(ref InstallCancelTop, this, GetCompletedEventArgs(TaskCompletedStatus.None));
                int done = 0;
                foreach (ModuleUpgradeInfo module in modules.Values)
                {
                    if (isCancelled)
                    {
                        DoComplete();
                        return;
                    }
                    string package = Path.Combine(downloadDir, module.module_id + "." + module.file_ext);
                    int exitCode = Install(port, package);
                    Trace.WriteLine(package + " exit code " + exitCode, "InstallTask");
                    TaskCompletedStatus itemStatus = TaskCompletedStatus.Success;
                    if (exitCode == 0)
                    {
                        RecordFileHelper.WriteModuleUpdated(module.module_id, module.module_version_name);
                    }
                    else
                    {
                        itemStatus = TaskCompletedStatus.Failed;
                        failed.Add(module.module_id);
                    }
                    CallEventHandler(ref InstallItemCompleted, this, new CAsyncTaskCompletedEventArgs(this, module.module_id, exitCode, itemStatus, exitCode, null, null));
                    done++;
                    OnProgress(done * 100 / modules.Count);
                }
                if (failed.Count > 0)
                {
                    ErrorText = "Install failed: " + string.Join(", ", failed);
                }
                DoComplete(failed.Count == 0);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex, "InstallTask");
                ErrorText = "Install service (port file " + portPath + "): " + ex.Message;
                Error = ex;
                DoComplete(false);
            }
        }

        private static int Install(int port, string package)
        {
            using (TcpClient client = new TcpClient("127.0.0.1", port))
            {
                NetworkStream stream = client.GetStream();
                StreamWriter writer = new StreamWriter(stream);
                writer.WriteLine(JsonConvert.SerializeObject(new { path = package }));
                writer.Flush();
                return int.Parse(new StreamReader(stream).ReadLine());
            }
        }
    }
}
