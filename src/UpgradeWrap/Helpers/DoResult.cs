/*
 * Holds the Version, Downloaded and Path strings reported for a download. Clear resets all three
 * to null so one instance can be refilled.
 */
using System;
using System.Reflection;

namespace Syromex.UpgradeWrap.Helpers
{
     [Obfuscation]
    public class DoResult
    {   
        public String Version { get; set; }

        public String Downloaded { get; set; }

        public String Path { get; set; }

        public void Clear()
        {
            this.Version = null;
            this.Downloaded = null;
            this.Path = null;
        }
    }
}
