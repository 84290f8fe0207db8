/*
 * Holds one product's upgrade description as string properties, so sizes and flags such as
 * is_force stay text. The same lowercase names reappear in ReportParams, whose SetParams copies 20
 * of these 23 values; email, ig_force_limit and is_silence are not carried over.
 */
using System.Dynamic;
using System.Reflection;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Syromex.UpgradeWrap.Helpers
{
    [Obfuscation]
    public class CheckUpgradeFile
    {
        public string brand { get; set; }
        public string client_sign { get; set; }
        public string email { get; set; }
        public string full_md5 { get; set; }
        public string full_size { get; set; }
        public string full_url { get; set; }
        public string ig_force_limit { get; set; }
        public string is_force { get; set; }
        public string is_silence { get; set; }
        public string ok_path { get; set; }
        public string old_md5 { get; set; }
        public string old_path { get; set; }
        public string old_version { get; set; }
        public string patch_md5 { get; set; }
        public string patch_size { get; set; }
        public string patch_url { get; set; }
        public string pid { get; set; }
        public string remind_freq { get; set; }
        public string skipped { get; set; }
        public string version { get; set; }
        public string whats_new_content { get; set; }
        public string whats_new_title { get; set; }
        public string wsid { get; set; }
    }
}
