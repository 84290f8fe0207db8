/*
 * Drives a module upgrade from a form. The parameter constructor reads the module upgrade map from
 * a record file, and StartDownload runs a DownloadTask with that map. A successful download
 * records a tracking event, ends running processes under the configured path, and starts an
 * InstallTask that copies from the download folder into parameters.portPath. Each task event is
 * dropped if the form is disposing or disposed; otherwise it goes through SafeInvoke or
 * SafeBeginInvoke to a virtual OnSafe hook that a derived form can override. When installing
 * finishes, or an exception follows a good download, the base OnSafeInstallComplete starts the
 * application again; a failed download only records its error text.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using System.Collections.Generic;
using System.Threading;
using WUL.Ctrls;
using WUL.Localization;
using Syromex.UpgradeWrap.Tasks;
using Syromex.UpgradeWrap;
using Syromex.UpgradeWrap.Helpers;
using Syromex.DrFone.Common.DataTracker;
using Syromex.SharpUpgrade.Loger;

namespace Syromex.SharpUpgrade
{
    public class BaseUpdateForm : GHostForm
    {
        /// <summary>
        /// Upgrade info keyed by string. It is read once in the parameter constructor and handed
        /// unchanged to both the download task and the install task.
        /// </summary>
        protected Dictionary<string, ModuleUpgradeInfo> m_id2UpgradeInfo;
        /// <summary>
        /// Settings for the whole run: the app id, timeout and debug flag for the download, the
        /// target and kill paths for the install, and the program and arguments to launch
        /// afterwards.
        /// </summary>
        protected DisplayParameters parameters;

        /// <summary>
        /// Leaves parameters and the upgrade map null, so StartDownload and launchApp need a form
        /// built with the DisplayParameters constructor.
        /// </summary>
        public BaseUpdateForm()
        {
        }

        public BaseUpdateForm(DisplayParameters parameters) : this()
        {
            this.parameters = parameters;
            m_id2UpgradeInfo = RecordFileHelper.ReadModuleUpdatedInfoArg();
        }

        protected void StartDownload()
        {
            // Passes the app id, the module map, the timeout in seconds and the debug flag; the
            // remaining arguments are null.
            DownloadTask downloadTask = new DownloadTask(parameters.appid, null, m_id2UpgradeInfo, parameters.downloadTimeOutSec, parameters.bDebug, null, null);
            // Handlers are attached before Start so that events raised as soon as the task runs
            // still reach the form.
            downloadTask.ProgressChanged += new IProgressChangedEventHandler(downloadTask_ProgressChanged);
            downloadTask.Completed += new AsyncTaskCompletedEventHandler(downloadTask_Completed);
            downloadTask.Start();
        }

        private void downloadTask_Completed(object sender, AsyncTaskCompletedEventArgs e)
        {
            // A task can outlive the form. Once disposal has begun, the event is dropped instead
            // of being marshalled to a form that is going away.
            if (!Disposing && !IsDisposed)
            {
                SafeInvoke(new AsyncTaskCompletedEventHandler(OnSafeDownloadCompleted), new object[] { sender, e });
            }
        }

        private void downloadTask_ProgressChanged(object sender, IProgressChangedEventArgs e)
        {
            if (!Disposing && !IsDisposed)
            {
                SafeInvoke(new IProgressChangedEventHandler(OnSafeDownloadProgressChanged), new object[] { sender, e });
            }
        }

        protected virtual void OnSafeDownloadProgressChanged(object sender, IProgressChangedEventArgs e)
        {
        }

        /// <summary>
        /// Runs on the UI thread. On success the order matters: the running application is killed
        /// before installing, so the files it holds can be replaced. An exception after a
        /// successful download is logged and reported as a failed install.
        /// </summary>
        protected virtual void OnSafeDownloadCompleted(object sender, AsyncTaskCompletedEventArgs e)
        {
            try
            {
                if (e.Status == TaskCompletedStatus.Success)
                {
                    DataTracker tracker = DataTracker.Instace;
                    const string ACTION = "Update_Behaviour";
                    const string LABEL = "CheckedUpdate";

                    tracker.DataEvent(ACTION, LABEL, new Dictionary<string, string> {
                        { "result", "Success" },
                        { "reason", "" }
                    });
                    KillLaunchExe();
                    // The sender is the finished DownloadTask. Its DownloadDir is where the
                    // install task reads the downloaded files from.
                    DownloadTask curDownload = (DownloadTask)sender;
                    InstallTask install = new InstallTask(parameters.portPath, curDownload.DownloadDir, m_id2UpgradeInfo);
                    install.ProgressChanged += new IProgressChangedEventHandler(install_ProgressChanged);
                    install.Completed += new AsyncTaskCompletedEventHandler(install_Completed);
                    install.InstallItemCompleted += new AsyncTaskCompletedEventHandler(install_InstallItemCompleted);
                    install.InstallCancelTop += new AsyncTaskCompletedEventHandler(install_InstallCancelTop);
                    install.Start();
                }
                else
                {
                    DataTracker tracker = DataTracker.Instace;
                    const string ACTION = "Update_Behaviour";
                    const string LABEL = "CheckedUpdate";

                    tracker.DataEvent(ACTION, LABEL, new Dictionary<string, string> {
                        { "result", "Fail" },
                        { "reason", e.ErrorText }
                    });
                }
            }
            catch (Exception ex)
            {
                Loger.Loger.Write(ex);
                // Only an exception after a successful download is turned into a failed install
                // result, with a false result and the exception message as error text, so the base
                // hook still relaunches the application. An exception on the failure branch is
                // only logged.
                if (e.Status == TaskCompletedStatus.Success)
                {
                    OnSafeInstallComplete(sender, new CAsyncTaskCompletedEventArgs(null, null, false, TaskCompletedStatus.Failed, 0, ex.Message, ex));
                }
            }
        }

        private void install_InstallCancelTop(object sender, AsyncTaskCompletedEventArgs e)
        {
            if (!Disposing && !IsDisposed)
            {
                SafeInvoke(new AsyncTaskCompletedEventHandler(OnSafeInstallCancelTop), new object[] { sender, e });
            }
        }

        protected virtual void OnSafeInstallCancelTop(object sender, AsyncTaskCompletedEventArgs e)
        {
        }

        private void install_InstallItemCompleted(object sender, AsyncTaskCompletedEventArgs e)
        {
            if (!Disposing && !IsDisposed)
            {
                SafeBeginInvoke(new AsyncTaskCompletedEventHandler(OnSafeInstallItemCompleted), new object[] { sender, e });
            }
        }

        protected virtual void OnSafeInstallItemCompleted(object sender, AsyncTaskCompletedEventArgs e)
        {
        }

        private void KillLaunchExe()
        {
            try
            {
                // A process is ended when its main module path begins with this string. A folder
                // prefix therefore matches every program stored beneath that folder, and the
                // comparison is case sensitive.
                string killAppPath = parameters.killAppPath;
                Trace.WriteLine("killAppPath:" + killAppPath, "BaseUpdateForm.KillLaunchExe");
                Process[] procs = Process.GetProcesses();
                foreach (Process item in procs)
                {
                    try
                    {
                        // Reading MainModule throws for processes this one may not inspect. That
                        // exception, and any from the prefix test, falls to the empty catch, so
                        // such processes are skipped.
                        string path = item.MainModule.FileName;

                        if (path.StartsWith(killAppPath))
                        {
                            Trace.WriteLine("item:" + path, "BaseUpdateForm.KillLaunchExe");
                            Kill(item);
                        }
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        // Every enumerated Process is disposed here, whether or not it matched.
                        item.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                // Only a failure to enumerate the processes reaches this handler.
                Loger.Loger.Write(ex);
            }
        }

        private bool Kill(Process process)
        {
            try
            {
                // A graceful close is tried first. The process is killed outright only when no
                // close message was posted, or when the windowed process is still alive after the
                // short pause.
                if (!TerminateByMessage(process))
                {
                    process.Kill();
                }

                // Waits up to 5000 * 4 = 20000 ms for exit and returns whether it happened. A
                // process that accepted the close message is not killed afterwards, so this wait
                // is its only bound. KillLaunchExe does not use the return value.
                return process.WaitForExit(5000 * 4);
            }
            catch (Exception ex)
            {
                Loger.Loger.Write("UpdateForm.Kill Process Id Invalid: ", ex);
            }

            // Reached only after an exception, which is logged and then reported as true.
            return true;
        }

        /// <summary>
        /// Returns true when the close message was posted. When it was refused and the process
        /// still has a main window, it returns whether the process exited within a 100 ms pause,
        /// so one that is still running is killed by the caller.
        /// </summary>
        private bool TerminateByMessage(Process process)
        {
            try
            {
                if (!process.CloseMainWindow())
                {
                    IntPtr handle = process.MainWindowHandle;
                    // A process with no main window skips the pause and falls through to the final
                    // return false, so the caller kills it.
                    if (handle != IntPtr.Zero)
                    {
                        Thread.Sleep(100);
                        return process.HasExited;
                    }
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                // After an exception the method also returns false, so the caller still calls Kill
                // on the process.
                Loger.Loger.Write("UpdateForm.TerminateByMessage Error: ", ex);
            }
            return false;
        }

        private void install_Completed(object sender, AsyncTaskCompletedEventArgs e)
        {
            if (!Disposing && !IsDisposed)
            {
                SafeBeginInvoke(new AsyncTaskCompletedEventHandler(OnSafeInstallComplete), new object[] { sender, e });
            }
        }

        protected void launchApp(string newArguments = null)
        {
            // Nothing is started when the path is empty or the file is missing; both cases are
            // only traced.
            if (!string.IsNullOrEmpty(parameters.launchAppPath))
            {
                if (File.Exists(parameters.launchAppPath))
                {
                    ProcessStartInfo startInfo = new ProcessStartInfo(parameters.launchAppPath);
                    startInfo.CreateNoWindow = true;
                    startInfo.WindowStyle = ProcessWindowStyle.Normal;
                    // A null or empty newArguments falls back to the configured launchArguments.
                    if (string.IsNullOrEmpty(newArguments))
                    {
                        startInfo.Arguments = parameters.launchArguments;
                    }
                    else
                    {
                        startInfo.Arguments = newArguments;
                    }
                    Process appProcess = Process.Start(startInfo);
                    // The handle is read straight after Start, so it is whatever main window the
                    // new process has by that moment.
                    OSHelper.SetForegroundWindow(appProcess.MainWindowHandle);
                }
                else
                {
                    Trace.WriteLine(parameters.launchAppPath + ",not Exists ", "BaseUpdateForm.InstallCompleted");
                }
            }
            else
            {
                Trace.WriteLine(parameters.launchModuleId + ",not launchAppPath ", "BaseUpdateForm.InstallCompleted");
            }
        }

        /// <summary>
        /// The base hook relaunches the application whatever e.Status holds, including the failed
        /// result built in OnSafeDownloadCompleted.
        /// </summary>
        protected virtual void OnSafeInstallComplete(object sender, AsyncTaskCompletedEventArgs e)
        {
            launchApp();
        }

        private void install_ProgressChanged(object sender, IProgressChangedEventArgs e)
        {
            if (!Disposing && !IsDisposed)
            {
                SafeInvoke(new IProgressChangedEventHandler(OnSafeInstallProgressChanged), new object[] { sender, e });
            }
        }

        protected virtual void OnSafeInstallProgressChanged(object sender, IProgressChangedEventArgs e)
        {
        }
    }
}
