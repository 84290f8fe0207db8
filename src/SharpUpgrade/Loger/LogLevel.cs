/*
 * Bit flags for log verbosity; Default combines Error, Warning and Info but leaves out Debug.
 */
using System;

namespace Syromex.SharpUpgrade.Loger
{
    [Flags]
    enum LogLevel
    {
        None = 0,
        Error = 1,
        Warning = 2,
        Info = 4,
        Debug = 8,
        Default = Error | Warning | Info
    }
}
