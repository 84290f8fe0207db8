/*
 * Describes one module's upgrade file as strings: identifiers, version code and name, download
 * site, MD5 and size, extension, what's-new text in plain and HTML form, release date and
 * forced-upgrade settings. toString serializes them as a flat JSON object.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Syromex.UpgradeWrap.Helpers
{
    [Obfuscation]
    public class UpgradeFileParamOld
    {
        /// <summary>
        /// Every field starts non-null, so toString writes no JSON null unless a caller later
        /// assigns one. Most fields start empty, while file_ext starts as exe and release_date has
        /// a fixed non-empty default.
        /// </summary>
        public UpgradeFileParamOld()
        {
            version_id = "";
            module_id = "";
            module_version_code = "";
            module_version_name = "";
            download_site = "";
            file_md5 = "";
            file_size = "";
            file_ext = "exe";
            module_whatsnew = "";
            module_whatsnew_html = "";
            release_date = "2000.01.01";
            force_upgrade = "";
            force_condition = "";
            upgrade_sku = "";
        }

        public string version_id { get; set; }
        public string module_id { get; set; }


        public string module_version_code { get; set; }

        public string module_version_name { get; set; }

        public string download_site { get; set; }
        public string file_md5 { get; set; }

        public string file_size { get; set; }

        public string file_ext { get; set; }

        public string module_whatsnew { get; set; }
        public string module_whatsnew_html { get; set; }

        public String release_date { get; set; }
        public string force_upgrade { get; set; }

        public string force_condition { get; set; }

        public string upgrade_sku { get; set; }

        /// <summary>
        /// Writes all 14 properties under keys identical to their names. The lowercase name leaves
        /// object.ToString unchanged.
        /// </summary>
        public string toString()
        {
            var paramDic = new Dictionary<string, string>
      {
          {"version_id", version_id},
          {"module_id", module_id},
          {"module_version_code", module_version_code},
          {"module_version_name", module_version_name},
          {"download_site", download_site},
          {"file_md5", file_md5},
          {"file_size", file_size},
            { "file_ext", file_ext},
          {"module_whatsnew", module_whatsnew},
          {"module_whatsnew_html", module_whatsnew_html},
          {"release_date", release_date},
          { "force_upgrade", force_upgrade},
          {"force_condition", force_condition},
          {"upgrade_sku", upgrade_sku}
      };

            return JsonConvert.SerializeObject(paramDic);
        }
    }
}
