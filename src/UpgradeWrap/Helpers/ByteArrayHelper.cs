using System.Text;

namespace Syromex.UpgradeWrap.Helpers
{
    internal static class ByteArrayHelper
    {
        /// <summary>
        /// Two lowercase hex digits a byte, e.g. { 0x0A, 0xFF } gives "0aff".
        /// </summary>
        public static string ToHexString(byte[] bytes)
        {
            StringBuilder sb = new StringBuilder(bytes.Length * 2);
            foreach (byte b in bytes)
            {
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
    }
}
