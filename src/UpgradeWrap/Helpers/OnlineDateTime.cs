/*
 * Provides a clock that starts from a given reference time and advances with a Stopwatch, so later
 * readings follow elapsed real time instead of changes to the system clock. Until Start is called,
 * Now, UtcNow and Today fall back to the local system time.
 */
namespace Syromex.UpgradeWrap.Helpers
{
    using System;
    using System.Diagnostics;

    /// <summary>
    /// Get online date time
    /// Need invoke Online.start to sync local time to server time.
    /// </summary>
    internal static class OnlineDateTime
    {
        private static DateTime startTime;
        private static Stopwatch watch;

        public static void Start()
        {
            Start(DateTime.Now);
        }
        /// <summary>
        /// Calling Start again replaces the reference time and restarts the stopwatch from zero, so
        /// the last call wins.
        /// </summary>
        public static void Start(DateTime serverTime)
        {
            if (watch == null)
            {
                watch = Stopwatch.StartNew();
            }
            else
            {
                watch.Reset();
                watch.Start();
            }
            startTime = serverTime;
        }

        public static bool IsRunning
        {
            get
            {
                return watch != null && watch.IsRunning;
            }
        }

        public static DateTime Now
        {
            get
            {
                if (IsRunning)
                {
                    // Started at 10:00:00 with 90 seconds elapsed, this returns 10:01:30. The Kind
                    // of serverTime is kept, and it decides whether UtcNow converts the value or
                    // returns it unchanged.
                    return startTime.Add(watch.Elapsed);
                }
                else
                {
                    return DateTime.Now;
                }
            }
        }
        public static DateTime UtcNow
        {
            get
            {
                return Now.ToUniversalTime();
            }
        }

        public static DateTime Today
        {
            get
            {
                return Now.Date;
            }
        }
    }
}
