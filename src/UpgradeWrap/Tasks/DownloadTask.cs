/*
 * The download work runs on one background thread started by Start. It first sums the declared
 * file sizes, then fetches the modules one by one in the dictionary's order, stopping at the first
 * that fails or once the task is cancelled. The curl callbacks run on that same thread:
 * OnWriteData writes to the FileStream handed over as WriteData and adds to downloadSize with
 * Interlocked, so DownloadSize can be read from any thread. Whatever happens, Download ends with
 * one DoComplete, which carries the status and error fields set along the way.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using CurlSharp;
using Syromex.UpgradeWrap.Helpers;

namespace Syromex.UpgradeWrap.Tasks
{
    /// <summary>
    /// Downloads each module's package with curl into DownloadDir as module_id.file_ext, on its own
    /// thread, and checks its MD5. ErrorCode is the curl code on a curl error, the HTTP status on
    /// an HTTP error, and Md5ErrorCode on an MD5 mismatch.
    /// </summary>
    public class DownloadTask : BaseAsyncTask
    {
        public const int Md5ErrorCode = 1000;

        private Dictionary<string, ModuleUpgradeInfo> modules;
        private int timeOutSec;
        private bool debug;
        /// <summary>
        /// Sum of the declared file_size values, written only by the download thread before any
        /// transfer starts; it is the base for the percent in ReportProgress.
        /// </summary>
        private long totalSize;
        /// <summary>
        /// Bytes written so far, updated with Interlocked because DownloadSize may be read from
        /// other threads.
        /// </summary>
        private long downloadSize;

        public DownloadTask(string appId, string downloadDir, Dictionary<string, ModuleUpgradeInfo> modules, int timeOutSec, bool debug, AsyncTaskCompletedEventHandler completed, object userState)
            : base(completed, userState)
        {
            // A null folder falls back to the Download folder under RecordFileHelper.AppIdPath.
            DownloadDir = downloadDir ?? Path.Combine(RecordFileHelper.AppIdPath, "Download");
            this.modules = modules;
            this.timeOutSec = timeOutSec;
            this.debug = debug;
        }

        public string DownloadDir { get; private set; }

        /// <summary>
        /// Bytes received so far, over all modules.
        /// </summary>
        public long DownloadSize
        {
            get { return Interlocked.Read(ref downloadSize); }
        }

        public void Start()
        {
            // Running: a Cancel leaves completion to the download thread.
            State = AsyncTaskState.Running;
            // A background thread does not keep the process alive if the app exits in the middle
            // of a download.
            new Thread(Download) { IsBackground = true }.Start();
        }

        private void Download()
        {
            try
            {
                Directory.CreateDirectory(DownloadDir);
                foreach (ModuleUpgradeInfo module in modules.Values)
                {
                    long size;
                    // A size that is missing or does not parse counts as 0; if every size is 0,
                    // the percent stays at 0 throughout.
                    long.TryParse(module.file_size, out size);
                    totalSize += size;
                }
                foreach (ModuleUpgradeInfo module in modules.Values)
                {
                    if (!DownloadModule(module))
                    {
                        // Modules after a failure are not tried, and files already fetched stay on
                        // disk.
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions, such as a failed directory or file creation, end the task as Failed
                // with the exception kept in Error.
                CompletedStatus = TaskCompletedStatus.Failed;
                Error = ex;
            }
            // Reached on every path, including cancel, so Completed is raised once per run.
            DoComplete();
        }

        /// <summary>
        /// Returns false, with the status set, when the download has to stop.
        /// </summary>
        private bool DownloadModule(ModuleUpgradeInfo module)
        {
            // Example: module "mod.b" with file_ext "zip" is saved as mod.b.zip; FileMode.Create
            // truncates any earlier copy.
            string fileName = Path.Combine(DownloadDir, module.module_id + "." + module.file_ext);
            CurlCode code;
            long httpCode;
            // Both are disposed before the checks below, so the file is closed by the time its MD5
            // is read.
            using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            using (CurlEasy easy = new CurlEasy())
            {
                easy.FollowLocation = true;
                easy.Url = module.download_site;
                easy.WriteFunction = OnWriteData;
                easy.WriteData = fs;
                easy.ProgressFunction = OnCurlProgress;
                // Zero or less keeps libcurl's default, under which a transfer never times out.
                if (timeOutSec > 0)
                {
                    easy.Timeout = timeOutSec;
                }
                if (debug)
                {
                    easy.Verbose = true;
                    easy.DebugFunction = OnCurlDebug;
                }
                code = easy.Perform();
                httpCode = easy.ResponseCode;
            }
            // Checked first because a cancel aborts curl through OnCurlProgress, and the curl
            // error that results must not be reported as a failure.
            if (IsCancelled)
            {
                return false;
            }
            if (code != CurlCode.Ok)
            {
                // Example: a port with nothing listening gives curl code 7 and Failed; only
                // OperationTimedOut maps to Timeout.
                CompletedStatus = code == CurlCode.OperationTimedOut ? TaskCompletedStatus.Timeout : TaskCompletedStatus.Failed;
                ErrorCode = (int)code;
                ErrorText = string.Format("curl error {0} ({1}) for {2}", (int)code, Curl.StrError(code), module.download_site);
                return false;
            }
            // With FollowLocation on, this is the status of the last response, so a redirect to a
            // missing file gives 404 here, for example.
            if (httpCode >= 400)
            {
                CompletedStatus = TaskCompletedStatus.Failed;
                ErrorCode = (int)httpCode;
                ErrorText = string.Format("HTTP status {0} for {1}", httpCode, module.download_site);
                return false;
            }
            string md5 = HashHelper.ComputeFileMD5(fileName);
            // Letter case is ignored, so an upper-case hex digest matches the computed one.
            if (!string.Equals(md5, module.file_md5, StringComparison.OrdinalIgnoreCase))
            {
                CompletedStatus = TaskCompletedStatus.Failed;
                ErrorCode = Md5ErrorCode;
                ErrorText = string.Format("MD5 mismatch for {0}: {1} instead of {2}", module.module_id, md5, module.file_md5);
                return false;
            }
            // Reports after each finished module, so the percent is current even when no progress
            // callback followed the last bytes.
            ReportProgress();
            return true;
        }

        private int OnWriteData(byte[] buf, int size, int nmemb, object extraData)
        {
            ((FileStream)extraData).Write(buf, 0, buf.Length);
            Interlocked.Add(ref downloadSize, buf.Length);
            // libcurl treats any count other than size * nmemb as a write error and aborts the
            // transfer.
            return size * nmemb;
        }

        /// <summary>
        /// A non-zero return stops the running transfer once the task is cancelled.
        /// </summary>
        private int OnCurlProgress(object extraData, double dlTotal, double dlNow, double ulTotal, double ulNow)
        {
            ReportProgress();
            // The abort comes back as a curl error from Perform, and DownloadModule then treats it
            // as a cancel through IsCancelled.
            return IsCancelled ? 1 : 0;
        }

        /// <summary>
        /// Raises ProgressChanged with the overall percent, only when it changed.
        /// </summary>
        private void ReportProgress()
        {
            // Integer division rounds down: 151500 of 303000 bytes gives 50. The product is a
            // long, so large files do not overflow it.
            int percent = totalSize > 0 ? (int)(DownloadSize * 100 / totalSize) : 0;
            if (percent != lastPercent)
            {
                OnProgress(percent);
            }
        }

        private void OnCurlDebug(CurlInfoType infoType, string message, int size, object extraData)
        {
            // Only text and header lines are traced; body data parts are skipped.
            if (infoType == CurlInfoType.Text || infoType == CurlInfoType.HeaderIn || infoType == CurlInfoType.HeaderOut)
            {
                Trace.WriteLine(message.TrimEnd(), "DownloadTask.curl");
            }
        }
    }
}
