/*
 * Holds an error code, an error message and a nested DoResult. Clear nulls the two strings and
 * empties the nested result in place, keeping the same DoResult instance and skipping it when it
 * is null.
 */
using System;
using System.Reflection;

namespace Syromex.UpgradeWrap.Helpers
{
   [Obfuscation]
   public class DownloadResult
    {
        public String Errcode { get; set; }
        public String Errmsg { get; set; }

        public DoResult Result { get; set; }

        public void Clear()
        {
            this.Errcode = null;
            this.Errmsg = null;
            if (this.Result != null)
                this.Result.Clear();
        }
    }
}
