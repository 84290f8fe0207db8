/*
 * Turns a byte count into a short size string using the largest binary unit (1024-based) the value
 * reaches. TB, KB and byte values are rounded to whole numbers, while GB and MB values under 100
 * keep one decimal place.
 */
namespace Syromex.SharpUpgrade.Helpers
{
    static class UnitConvert
    {
        private const long KB = 1024L;
        private const long MB = 1024L * KB;
        private const long GB = 1024L * MB;
        private const long TB = 1024L * GB;

        /// <summary>
        /// 单位换算，文件大小是以B(1024 单位)为单位的，将文件大小转换为带单位的大小
        /// </summary>
        /// <param name="fileSize">文件大小</param>
        /// <returns>带单位（带单位为 GB、MB、KB、B）</returns>
        internal static string GetFileSizeStr(long fileSize)
        {
            // Zero is handled first because the "####" pattern prints nothing for a zero value.
            if (fileSize == 0)
            {
                return "0B";
            }
            if (fileSize >= TB)
            {
                return string.Format("{0:####}", fileSize / (double)TB) + "TB";
            }
            if (fileSize >= GB)
            {
                // Values of 100 units or more drop the decimal: 1610612736 bytes prints "1.5GB",
                // while 161061273600 bytes prints "150GB".
                if (fileSize >= 100 * GB)
                {
                    return string.Format("{0:####}", fileSize / (double)GB) + "GB";
                }
                else
                {
                    return string.Format("{0:###.#}", fileSize / (double)GB) + "GB";
                }
            }
            if (fileSize >= MB)
            {
                if (fileSize >= 100 * MB)
                {
                    return string.Format("{0:####}", fileSize / (double)MB) + "MB";
                }
                else
                {
                    return string.Format("{0:###.#}", fileSize / (double)MB) + "MB";
                }
            }
            if (fileSize >= KB)
            {
                return string.Format("{0:####}", fileSize / (double)KB) + "KB";
            }
            return string.Format("{0:####}", (double)fileSize) + "B";
        }
    }
}
