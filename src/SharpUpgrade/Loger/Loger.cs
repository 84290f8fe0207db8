/*
 * Filters diagnostic messages against a process-wide log level and sends the ones that pass to
 * Trace, so they go to whatever trace listeners are configured. The level is set to
 * LogLevel.Default in the static constructor and is only read afterwards. Contain treats LogLevel
 * as a bit set, while the exception overloads require the Error bit itself.
 */
using System;
using System.Diagnostics;

namespace Syromex.SharpUpgrade.Loger
{
    static class Loger
    {
        #region private fields
        static LogLevel level;
        #endregion
        static Loger()
        {
            level = LogLevel.Default;
        }
        #region public methods
        public static void WriteLine(string message, LogLevel level)
        {
            if (Contain(level))
            {
                Trace.WriteLine(message);
            }
        }
        public static void WriteFormat(LogLevel level, string format, params object[] args)
        {
            if (Contain(level))
            {
                Trace.WriteLine(string.Format(format, args));
            }
        }
        public static void Write(string message, Exception ex)
        {
            if ((LogerLevel & LogLevel.Error) == LogLevel.Error)
            {

                Trace.WriteLine(string.Format("{0} : {1}", message, ex.ToString()));
            }
        }
        public static void Write(Exception ex)
        {
            if ((LogerLevel & LogLevel.Error) == LogLevel.Error)
            {
                Trace.WriteLine(ex.ToString());
            }
        }
        public static void Write(string message, LogLevel level)
        {
            if (Contain(level))
            {
                Trace.WriteLine(message);
            }
        }
        public static bool Contain(LogLevel level)
        {
            // A message passes if the current level shares at least one bit with the requested
            // level, so a combined request passes on any overlap; LogLevel.None never passes.
            return (Loger.level & level) != LogLevel.None;
        }
        public static LogLevel LogerLevel
        {
            get { return level; }
        }

        #endregion

    }
}
