// Stand-in for the CurlSharp binding (Curl, its enums, callback types and libcurl imports):
// every call is handed on to Debian's libcurl (libcurl.so.4) through P/Invoke.
using System;
using System.Runtime.InteropServices;

namespace CurlSharp
{
    public enum CurlInitFlag
    {
        All = 3
    }

    /// <summary>libcurl's CURLcode; codes without a name here still pass through as numbers.</summary>
    public enum CurlCode
    {
        Ok = 0,
        OperationTimedOut = 28
    }

    /// <summary>libcurl's curl_infotype, in its order.</summary>
    public enum CurlInfoType
    {
        Text,
        HeaderIn,
        HeaderOut,
        DataIn,
        DataOut,
        SslDataIn,
        SslDataOut,
        End
    }

    /// <summary>The SSL library's context that libcurl hands to the SSL context callback.</summary>
    public class CurlSslContext
    {
        internal CurlSslContext(IntPtr context)
        {
            Context = context;
        }

        public IntPtr Context { get; private set; }
    }

    public delegate int CurlWriteCallback(byte[] buf, int size, int nmemb, object extraData);

    public delegate int CurlProgressCallback(object extraData, double dlTotal, double dlNow, double ulTotal, double ulNow);

    public delegate CurlCode CurlSslContextCallback(CurlSslContext ctx, object extraData);

    public delegate void CurlDebugCallback(CurlInfoType infoType, string message, int size, object extraData);

    public static class Curl
    {
        public static CurlCode GlobalInit(CurlInitFlag flags)
        {
            return (CurlCode)NativeMethods.curl_global_init((long)flags);
        }

        public static void GlobalCleanup()
        {
            NativeMethods.curl_global_cleanup();
        }

        /// <summary>libcurl's text for a code, e.g. "Couldn't connect to server".</summary>
        public static string StrError(CurlCode code)
        {
            return Marshal.PtrToStringAnsi(NativeMethods.curl_easy_strerror((int)code));
        }
    }

    internal static class NativeMethods
    {
        const string Lib = "libcurl.so.4";

        // curl_easy_setopt and curl_easy_getinfo are variadic; on x86-64 Linux their integer and
        // pointer arguments travel as in a plain call, and a C long is 64 bits.
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate IntPtr WriteFunction(IntPtr data, IntPtr size, IntPtr nmemb, IntPtr userData);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate int ProgressFunction(IntPtr clientData, double dlTotal, double dlNow, double ulTotal, double ulNow);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate int SslContextFunction(IntPtr curl, IntPtr sslContext, IntPtr userData);

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        internal delegate int DebugFunction(IntPtr curl, int infoType, IntPtr data, IntPtr size, IntPtr userData);

        [DllImport(Lib)]
        internal static extern int curl_global_init(long flags);

        [DllImport(Lib)]
        internal static extern void curl_global_cleanup();

        [DllImport(Lib)]
        internal static extern IntPtr curl_easy_strerror(int code);

        [DllImport(Lib)]
        internal static extern IntPtr curl_easy_init();

        [DllImport(Lib)]
        internal static extern void curl_easy_cleanup(IntPtr curl);

        [DllImport(Lib)]
        internal static extern int curl_easy_perform(IntPtr curl);

        [DllImport(Lib)]
        internal static extern int curl_easy_setopt(IntPtr curl, int option, long value);

        [DllImport(Lib)]
        internal static extern int curl_easy_setopt(IntPtr curl, int option, IntPtr value);

        [DllImport(Lib)]
        internal static extern int curl_easy_setopt(IntPtr curl, int option, string value);

        [DllImport(Lib)]
        internal static extern int curl_easy_getinfo(IntPtr curl, int info, out long value);

        [DllImport(Lib)]
        internal static extern IntPtr curl_mime_init(IntPtr curl);

        [DllImport(Lib)]
        internal static extern IntPtr curl_mime_addpart(IntPtr mime);

        [DllImport(Lib)]
        internal static extern int curl_mime_name(IntPtr part, string name);

        [DllImport(Lib)]
        internal static extern int curl_mime_filedata(IntPtr part, string fileName);

        [DllImport(Lib)]
        internal static extern void curl_mime_free(IntPtr mime);
    }
}
