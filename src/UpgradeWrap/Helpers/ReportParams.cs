/*
 * Builds the report about an upgrade attempt. SetParams fills most fields from a CheckUpgradeFile,
 * and the caller sets installStart, installEnd, install_params, is_roll_back and result itself.
 * toString serializes all 25 string fields as one flat JSON object.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Reflection;

namespace Syromex.UpgradeWrap.Helpers
{
    [Obfuscation]
    public class ReportParams
    {
        public string brand { get; set; }
        public string client_sign { get; set; }
        public string full_md5 { get; set; }
        public string full_size { get; set; }
        public string full_url { get; set; }
        public string installStart { get; set; }
        public string installEnd { get; set; }
        public string install_params { get; set; }
        public string is_force { get; set; }
        public string is_roll_back { get; set; }
        public string ok_path { get; set; }
        public string old_md5 { get; set; }
        public string old_path { get; set; }
        public string old_version { get; set; }
        public string patch_md5 { get; set; }
        public string patch_size { get; set; }
        public string patch_url { get; set; }
        public string pid { get; set; }
        public string remind_freq { get; set; }
        public string result { get; set; }
        public string skipped { get; set; }
        public string version { get; set; }
        public string whats_new_content { get; set; }
        public string whats_new_title { get; set; }
        public string wsid { get; set; }

        /// <summary>
        /// Keys match the property names exactly, including the camel-case installStart and
        /// installEnd. Unset fields are written as JSON null rather than left out. Being lowercase,
        /// this method does not override object.ToString.
        /// </summary>
        public string toString()
        {
            var paramDic = new Dictionary<string, string>
      {
          {"brand", brand},
          {"client_sign", client_sign},
          {"full_md5", full_md5},
          {"full_size", full_size},
          {"full_url", full_url},
          {"installStart", installStart},
          {"installEnd", installEnd},
          {"install_params", install_params},
          { "is_force", is_force},
          {"is_roll_back", is_roll_back},
          {"ok_path", ok_path},
          {"old_md5", old_md5},
          {"old_path", old_path},
          {"old_version", old_version},
          {"patch_md5", patch_md5},
          {"patch_size", patch_size},
          {"patch_url", patch_url},
          {"pid", pid},
          {"remind_freq", remind_freq},
          {"result", result},
          {"skipped", skipped},
          {"version", version},
          {"whats_new_content", whats_new_content},
          {"whats_new_title", whats_new_title},
          {"wsid", wsid}
      };

            return JsonConvert.SerializeObject(paramDic);
        }

        /// <summary>
        /// Copies 20 fields by name and leaves installStart, installEnd, install_params,
        /// is_roll_back and result as they were. A null argument throws NullReferenceException on
        /// the first read.
        /// </summary>
        public void SetParams(CheckUpgradeFile upgradeParams)
        {
            brand = upgradeParams.brand;
            client_sign = upgradeParams.client_sign;
            full_md5 = upgradeParams.full_md5;
            full_size = upgradeParams.full_size;
            full_url = upgradeParams.full_url;
            is_force = upgradeParams.is_force;
            ok_path = upgradeParams.ok_path;
            old_md5 = upgradeParams.old_md5;
            old_path = upgradeParams.old_path;
            old_version = upgradeParams.old_version;
            patch_md5 = upgradeParams.patch_md5;
            patch_size = upgradeParams.patch_size;
            patch_url = upgradeParams.patch_url;
            pid = upgradeParams.pid;
            remind_freq = upgradeParams.remind_freq;
            skipped = upgradeParams.skipped;
            version = upgradeParams.version;
            whats_new_content = upgradeParams.whats_new_content;
            whats_new_title = upgradeParams.whats_new_title;
            wsid = upgradeParams.wsid;
        
        }
    }
}
