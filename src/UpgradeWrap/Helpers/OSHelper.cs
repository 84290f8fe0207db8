/*
 * Answers two environment questions for the upgrader: whether the current Windows user is in the
 * built-in Administrators role, and how much free space the drive holding a path has. It also
 * declares the user32 foreground-window calls. GetDiskFreeSpace reports 0 whenever it cannot find
 * the answer, so callers cannot tell an unknown result from a full disk.
 */
namespace Syromex.UpgradeWrap.Helpers
{
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Security.Principal;

    internal static class OSHelper
    {
        [DllImport("user32.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        public static extern IntPtr GetForegroundWindow();
        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Indicates whether the current user is an administrator or not
        /// </summary>
        /// <returns>Whether the current windows user is an administrator or not</returns>
        public static bool IsAdministrator()
        {
            WindowsIdentity id = WindowsIdentity.GetCurrent();
            WindowsPrincipal p = new WindowsPrincipal(id);
            // IsInRole checks the group membership of the current token; under UAC, the
            // non-elevated token of an administrator does not report the role.
            return p.IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// Return available free space of the drive where the path located
        /// </summary>
        /// <param name="path"></param>
        /// <returns>available free space, count by byte. 0 for cannot confirm</returns>
        public static long GetDiskFreeSpace(string path)
        {
            // Stays 0 if no drive name is a prefix of the path, or if enumerating drives or
            // reading a drive throws.
            long availableFreeSpace = 0;
            try
            {
                // Linux GetLogicalDrives may throw exception. Must use GetDrives.
                // The longest matching drive name wins, so a mount below "/" is found.
                var drives = DriveInfo.GetDrives();
                string matched = string.Empty;
                foreach (var drive in drives)
                {
                    // For example, with path "/home/u/x" and drives "/" and "/home/", both match,
                    // but "/home/" is longer and wins. The path must be absolute and use the same
                    // separators as the drive names; case is ignored.
                    if (path.StartsWith(drive.Name, StringComparison.OrdinalIgnoreCase) && drive.Name.Length > matched.Length)
                    {
                        availableFreeSpace = drive.AvailableFreeSpace;
                        matched = drive.Name;
                    }
                }
            }
            catch(Exception)
            {
            }
            return availableFreeSpace; 
        }
    }
}
