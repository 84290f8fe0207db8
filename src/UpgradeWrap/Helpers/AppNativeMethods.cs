/*
 * Gathers Win32 calls and process helpers for keeping one running copy of the program, bringing an
 * existing copy's window forward, and opening web links. GetExistProcess finds another process
 * with the same name and the same executable file, and SetForeground then restores and activates
 * that process's main window. AllowSetForegroundWindow lets any process take the foreground, so
 * focus is not lost when this process exits. OpenUrl tries the shell's default handler first and
 * falls back to OpenUrlWithIE.
 */
namespace Syromex.UpgradeWrap.Helpers
{
    using System;
    using System.Diagnostics;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Security;
    using System.Security.Permissions;
    using System.Text;

    /// <summary>
    /// Skips the runtime's per-call security stack walk for the P/Invoke declarations in this
    /// class.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    internal static class AppNativeMethods
    {
        private const int SW_SHOWNORMAL = 1;
        private const int SW_RESTORE = 9;

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern int GetModuleFileName([In] HandleRef hModule, [Out] StringBuilder buffer, int length);
        [DllImport("User32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);
        [DllImport("User32.dll")]
        public static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);
        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        static extern private bool AllowSetForegroundWindow(int dwProcessId);
        [DllImport("user32.dll")]
        public static extern bool EnableWindow(IntPtr hWnd, bool bEnable);

        public static string GetLocalPath(string fileName)
        {
            // Converts a file URI into a local path. Uri splits off everything after '#' as
            // Fragment, so it is appended again to keep file names that contain '#'. A relative
            // path makes the Uri constructor throw UriFormatException.
            Uri uri = new Uri(fileName);
            return uri.LocalPath + uri.Fragment;
        }

        /// <summary>
        ///  Return existing process instance, null if none...
        /// </summary>
        /// <returns>Exist process</returns>
        public static Process GetExistProcess()
        {
            Process current = Process.GetCurrentProcess();
            string entryAssemblyLocation = Assembly.GetEntryAssembly().Location;

            // Candidates are matched first by process name, then the start time excludes this
            // process, and finally the main module path must equal this executable, so another
            // program with the same process name is skipped.
            foreach (Process process in Process.GetProcessesByName(current.ProcessName))
            {
                // Ignore the current process
                if ((process.StartTime != current.StartTime))
                {
                    //check loaded module file name
                    if (entryAssemblyLocation == process.MainModule.FileName)
                    {
                        // Returns the first match; if several other copies are running, the one
                        // returned depends on enumeration order.
                        return process;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Set exist instance to foreground
        /// </summary>
        /// <param name="instance"></param>
        public static void SetForeground(Process instance)
        {
            IntPtr hWnd = instance.MainWindowHandle;
            // A process without a visible main window has a zero handle, and then nothing is done.
            if (hWnd != IntPtr.Zero)
            {
                // Restores a minimized window to normal size before activating it; ShowWindowAsync
                // posts the request instead of waiting on the target's message loop.
                ShowWindowAsync(hWnd, SW_SHOWNORMAL);
                SetForegroundWindow(hWnd);
            }
        }
        /// <summary>
        /// this monitor replaced this upgrade's main window and it's woken on current active desktop
        /// in the end this monitor will lost focus because it's app finish.
        /// call this method to avoid lost focus
        /// </summary>
        public static void AllowSetForegroundWindow()
        {
            // Passing -1 (ASFW_ANY) lets any process set the foreground window.
            if (Environment.OSVersion.Version.Major >= 5) // winXP or higher
                AllowSetForegroundWindow(-1);
        }

        /// <summary>
        /// A default HandleRef wraps a zero handle; passed to GetModuleFileName, it asks for the
        /// path of this process's own executable.
        /// </summary>
        public static HandleRef NullHandleRef = new HandleRef();

        /// <summary>
        /// 以新开窗口（不覆盖客户端）打开指定链接
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static bool OpenUrlWithIE(string url, bool openInNewWindow)
        {
            try
            {
                string tag;
                if (openInNewWindow)
                    tag = "-new " + url;
                else
                    tag = url;
                // Starts iexplore.exe by name and puts "-new" before the URL when a separate
                // window is wanted; any failure to start returns false instead of throwing.
                ProcessStartInfo info = new ProcessStartInfo("iexplore.exe", tag);
                Process.Start(info);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 以新开窗口（不覆盖客户端）打开指定链接
        /// </summary>
        /// <param name="url"></param>
        /// <returns></returns>
        public static bool OpenUrl(string url, bool openInNewWindow)
        {
            bool result = false;
            try
            {
                //首先尝试用默认浏览器打开
                ProcessStartInfo info = new ProcessStartInfo(url);
                // UseShellExecute lets Windows hand the URL to the handler registered for its
                // scheme; without it, Process.Start would try to run the URL as a program file.
                info.UseShellExecute = true;
                Process.Start(info);
                result = true;
            }
            catch (Exception)
            {
                //使用IE浏览器打开
                result = OpenUrlWithIE(url, openInNewWindow);
            }
            // openInNewWindow matters only on the fallback path; the default-browser attempt
            // ignores it.
            return result;
        }
    }
}
