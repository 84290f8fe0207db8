using System;
using System.Diagnostics;

namespace Syromex.SharpUpgrade.Loger
{
    /// <summary>
    /// Writes each line to the file behind its local time, e.g.
    /// "2019-12-16 18:02:48.123 SharpUpgrade.InitApp 1.0.0.0: Start".
    /// </summary>
    class TimeTextWriterTraceListener : TextWriterTraceListener
    {
        public TimeTextWriterTraceListener(string fileName) : base(fileName)
        {
        }

        public override void WriteLine(string message)
        {
            base.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + message);
        }
    }
}
