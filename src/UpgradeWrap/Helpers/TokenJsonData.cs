/*
 * Holds the token payload fields. All are strings except product_id, an int, so the value bound to
 * it must convert to an integer.
 */
using System.Reflection;

namespace Syromex.UpgradeWrap.Helpers
{
     [Obfuscation]
    public class TokenJsonData
    {
        public string access_token { set; get; }

        public string expires_in { set; get; }

        public string scope { set; get; }

        public string token_type { set; get; }
        public string name { get; set; }

        public string sku { get; set; }

        public string language_name { get; set;}

        public int product_id { get; set; }
    }
}
