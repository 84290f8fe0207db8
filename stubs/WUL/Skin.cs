// Stand-ins for WUL's skin settings (WUL skin UI library): SkinForm and WindowAnimateType
// (WUL.Forms), SkinEngine (WUL.Engine), SkinUtils (WUL.Graphics), ShowWindowEventArgs (WUL.OS).
// The stand-in keeps the settings and draws no skin.
using System.Drawing.Text;

namespace WUL.Forms
{
    public enum WindowAnimateType
    {
        None,
        SlideInFromBottom
    }

    public static class SkinForm
    {
        public static TextRenderingHint DefaultTextRenderingHint { get; set; }

        public static readonly WindowTransition DefaultTransition = new WindowTransition();

        public class WindowTransition
        {
            public WindowAnimateType AnimateType { get; set; }
        }
    }
}

namespace WUL.Engine
{
    public static class SkinEngine
    {
        public static string CurrentSkin { get; private set; }

        public static void ChangeSkin(string name)
        {
            CurrentSkin = name;
        }
    }
}

namespace WUL.Graphics
{
    public static class SkinUtils
    {
        /// <summary>The screen's DPI.</summary>
        public static float PixelsPerInch
        {
            get
            {
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(System.IntPtr.Zero))
                    return g.DpiX;
            }
        }
    }
}

namespace WUL.OS
{
    public class ShowWindowEventArgs : System.EventArgs
    {
        public ShowWindowEventArgs(bool show)
        {
            Show = show;
        }

        public bool Show { get; private set; }
    }
}
