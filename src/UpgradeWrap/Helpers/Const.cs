using System;
using System.IO;
using System.Windows.Forms;

namespace Syromex.UpgradeWrap.Helpers
{
    internal static class Const
    {
        /// <summary>
        /// Root of the records of every app, and parent of the log folder:
        /// CommonApplicationData\CompanyName\ModuleUpgrade.
        /// </summary>
        public static readonly string rootFolder = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Application.CompanyName), "ModuleUpgrade");
    }
}
