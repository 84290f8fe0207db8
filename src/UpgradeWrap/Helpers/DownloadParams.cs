/*
 * Carries the pid, version and path of a download request plus LocadPath. toString serializes only
 * the first three, so LocadPath never leaves the object that way.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Syromex.UpgradeWrap.Helpers
{
    [Obfuscation]
    public class DownloadParams
    {
        public String Pid { get; set; }

        public String Version { get; set; }

        public String Path { get; set; }

        public string LocadPath { get; set; }

        /// <summary>
        /// The lowercase name means this does not override object.ToString. Example: Pid 7, Version
        /// 2.1 and Path x give {"pid":"7","version":"2.1","path":"x"}, and unset values are written
        /// as null.
        /// </summary>
        public string toString()
        {
            var paramDic = new Dictionary<string, string>
      {
          {"pid", Pid},
          {"version", Version},
          {"path", Path}
      };

            return JsonConvert.SerializeObject(paramDic);
        }

        public void Clear()
        {
            this.Pid = null;
            this.Version = null;
            this.Path = null;
            this.LocadPath = null;
        }
    }
}
