/*
 * Parses a reply that maps several keys to upgrade entries. setJsonStr keeps the raw text and
 * reads errcode and errmsg. It then deserializes each property of the result object into an
 * UpgradeResult and stores it under that property's key.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace Syromex.UpgradeWrap.Helpers
{
    [Obfuscation]
    public class MultiUpgradeResult {

        public Dictionary<String, UpgradeResult>  Result;
        public MultiUpgradeResult()
        {
            Result = new Dictionary<string, UpgradeResult>();
        }

        public String JsonStr { get; set; }
        public String Errcode { get; set; }
        public String Errmsg { get; set; }

        public void setJsonStr(String jsonStr)
        {
            this.JsonStr = jsonStr;
            JObject jo = JObject.Parse(jsonStr);
            this.Errcode = jo["errcode"].ToString();
            this.Errmsg = jo["errmsg"].ToString();
            var resultJo= (JObject)jo["result"];
            // Result is never cleared, so a second call that repeats a key throws
            // ArgumentException. A missing errcode or errmsg throws on ToString above, and result
            // must be a JSON object.
            foreach (var item in resultJo)
            {
                string key = item.Key;
                string jsonStrResult = item.Value.ToString();
                UpgradeResult upgradeItem = JsonConvert.DeserializeObject<UpgradeResult>(jsonStrResult);
                Result.Add(key, upgradeItem);
            }
        }
    }
}
