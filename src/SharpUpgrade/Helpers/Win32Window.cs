/*
 * Wraps a raw native window handle in IWin32Window so that it can be passed as an owner window to
 * Windows Forms calls.
 */
using System;
using System.Windows.Forms;

namespace Syromex.SharpUpgrade.Helpers
{
    class Win32Window : IWin32Window
    {
        IntPtr handle;

        public Win32Window(IntPtr handle)
        {
            this.handle = handle;
        }

        public IntPtr Handle
        {
            get
            {
                return handle;
            }
        }
    }
}
