/*
 * Holds the code, msg and data strings of a report reply.
 */
using System.Reflection;

namespace Syromex.UpgradeWrap.Helpers
{
    [Obfuscation]
    public class ReportReturn
    {
        public string code { get; set; }
        public string msg { get; set; }
        public string data { get; set; }
    }
}
