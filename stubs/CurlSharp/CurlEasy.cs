// Stand-in for the CurlSharp binding's CurlEasy and multipart form: one libcurl easy handle,
// whose options and callbacks are handed on to Debian's libcurl (libcurl.so.4).
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace CurlSharp
{
    public class CurlEasy : IDisposable
    {
        const int OptTimeout = 13;
        const int OptVerbose = 41;
        const int OptNoProgress = 43;
        const int OptPost = 47;
        const int OptFollowLocation = 52;
        const int OptAutoReferer = 58;
        const int OptPostFieldSize = 60;
        const int OptUrl = 10002;
        const int OptPostFields = 10015;
        const int OptCaInfo = 10065;
        const int OptMimePost = 10269;
        const int OptWriteFunction = 20011;
        const int OptProgressFunction = 20056;
        const int OptDebugFunction = 20094;
        const int OptSslContextFunction = 20108;
        const int InfoResponseCode = 0x200002;

        internal IntPtr handle;
        string url;
        IntPtr postFields;
        CurlMime mimePost;
        // The callers' delegates and the native thunks libcurl calls; held here so that neither
        // is collected while Perform runs.
        CurlWriteCallback writeFunction;
        CurlProgressCallback progressFunction;
        CurlSslContextCallback sslContextFunction;
        CurlDebugCallback debugFunction;
        NativeMethods.WriteFunction nativeWrite;
        NativeMethods.ProgressFunction nativeProgress;
        NativeMethods.SslContextFunction nativeSslContext;
        NativeMethods.DebugFunction nativeDebug;

        public CurlEasy()
        {
            handle = NativeMethods.curl_easy_init();
        }

        public bool AutoReferer
        {
            set { SetLong(OptAutoReferer, value ? 1 : 0); }
        }

        public bool FollowLocation
        {
            set { SetLong(OptFollowLocation, value ? 1 : 0); }
        }

        public bool Post
        {
            set { SetLong(OptPost, value ? 1 : 0); }
        }

        public bool Verbose
        {
            set { SetLong(OptVerbose, value ? 1 : 0); }
        }

        /// <summary>Seconds the whole transfer may take.</summary>
        public int Timeout
        {
            set { SetLong(OptTimeout, value); }
        }

        public string Url
        {
            get { return url; }
            set
            {
                url = value;
                NativeMethods.curl_easy_setopt(handle, OptUrl, value);
            }
        }

        public string CaInfo
        {
            set { NativeMethods.curl_easy_setopt(handle, OptCaInfo, value); }
        }

        /// <summary>libcurl does not copy the POST data, so a native copy lives until Dispose.</summary>
        public string PostFields
        {
            set
            {
                Marshal.FreeHGlobal(postFields);
                postFields = Marshal.StringToHGlobalAnsi(value);
                NativeMethods.curl_easy_setopt(handle, OptPostFields, postFields);
            }
        }

        public int PostFieldSize
        {
            set { SetLong(OptPostFieldSize, value); }
        }

        /// <summary>A multipart form body; it is freed with this handle.</summary>
        public CurlMime MimePost
        {
            set
            {
                mimePost = value;
                NativeMethods.curl_easy_setopt(handle, OptMimePost, value.handle);
            }
        }

        public object WriteData { get; set; }

        public CurlWriteCallback WriteFunction
        {
            set
            {
                writeFunction = value;
                nativeWrite = OnWrite;
                SetFunction(OptWriteFunction, nativeWrite);
            }
        }

        public object ProgressData { get; set; }

        /// <summary>A non-zero return from the callback makes libcurl abort the transfer.</summary>
        public CurlProgressCallback ProgressFunction
        {
            set
            {
                progressFunction = value;
                nativeProgress = OnProgress;
                SetFunction(OptProgressFunction, nativeProgress);
                SetLong(OptNoProgress, 0);
            }
        }

        public CurlSslContextCallback SslContextFunction
        {
            set
            {
                sslContextFunction = value;
                nativeSslContext = OnSslContext;
                SetFunction(OptSslContextFunction, nativeSslContext);
            }
        }

        /// <summary>Called with libcurl's verbose output once Verbose is set.</summary>
        public CurlDebugCallback DebugFunction
        {
            set
            {
                debugFunction = value;
                nativeDebug = OnDebug;
                SetFunction(OptDebugFunction, nativeDebug);
            }
        }

        /// <summary>The last HTTP status received, 0 when none was.</summary>
        public long ResponseCode
        {
            get
            {
                long code;
                NativeMethods.curl_easy_getinfo(handle, InfoResponseCode, out code);
                return code;
            }
        }

        public CurlCode Perform()
        {
            CurlCode code = (CurlCode)NativeMethods.curl_easy_perform(handle);
            GC.KeepAlive(this);
            return code;
        }

        public void Dispose()
        {
            NativeMethods.curl_easy_cleanup(handle);
            if (mimePost != null)
            {
                NativeMethods.curl_mime_free(mimePost.handle);
            }
            Marshal.FreeHGlobal(postFields);
        }

        void SetLong(int option, long value)
        {
            NativeMethods.curl_easy_setopt(handle, option, value);
        }

        void SetFunction(int option, Delegate function)
        {
            NativeMethods.curl_easy_setopt(handle, option, Marshal.GetFunctionPointerForDelegate(function));
        }

        IntPtr OnWrite(IntPtr data, IntPtr size, IntPtr nmemb, IntPtr userData)
        {
            byte[] buf = new byte[(int)size * (int)nmemb];
            Marshal.Copy(data, buf, 0, buf.Length);
            return (IntPtr)writeFunction(buf, (int)size, (int)nmemb, WriteData);
        }

        int OnProgress(IntPtr clientData, double dlTotal, double dlNow, double ulTotal, double ulNow)
        {
            return progressFunction(ProgressData, dlTotal, dlNow, ulTotal, ulNow);
        }

        int OnSslContext(IntPtr curl, IntPtr sslContext, IntPtr userData)
        {
            // The callback always gets null as its extra data, because this stub has no
            // SslContextData property. CurlSharp's CurlEasy passes the object set in
            // SslContextData.
            return (int)sslContextFunction(new CurlSslContext(sslContext), null);
        }

        int OnDebug(IntPtr curl, int infoType, IntPtr data, IntPtr size, IntPtr userData)
        {
            // Data parts may be binary: decoded leniently, never rejected.
            byte[] buf = new byte[(int)size];
            Marshal.Copy(data, buf, 0, buf.Length);
            // The extra data is always null here too. CurlSharp's CurlEasy passes the object set
            // in its DebugData property, and this stub has no such property.
            debugFunction((CurlInfoType)infoType, Encoding.UTF8.GetString(buf), buf.Length, null);
            return 0;
        }
    }

    /// <summary>A multipart form (libcurl's curl_mime) built for one CurlEasy.</summary>
    public class CurlMime
    {
        internal IntPtr handle;

        public CurlMime(CurlEasy easy)
        {
            handle = NativeMethods.curl_mime_init(easy.handle);
        }

        /// <summary>Adds a part named name that carries the file's content and name.</summary>
        public void AddFile(string name, string fileName)
        {
            IntPtr part = NativeMethods.curl_mime_addpart(handle);
            NativeMethods.curl_mime_name(part, name);
            NativeMethods.curl_mime_filedata(part, fileName);
        }
    }
}
