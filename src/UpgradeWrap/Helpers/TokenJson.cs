/*
 * Holds a token reply's code and msg strings, with its payload in data.
 */
using System;
using System.Reflection;

namespace Syromex.UpgradeWrap.Helpers
{
     [Obfuscation]
    public class TokenJson
    {
        public String code { get; set; }

        public TokenJsonData data { get; set; }

        public String msg { get; set; }
    }
}
