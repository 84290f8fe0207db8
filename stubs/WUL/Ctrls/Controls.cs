// Stand-ins for WUL's small controls (WUL skin UI library): GControl, GButton, GImage, GPanel,
// GFlowLayoutPanel, GUserControl and SkinMessageBox, as plain Windows Forms, no skin drawing.
using System.Windows.Forms;

namespace WUL.Ctrls
{
    public static class GControl
    {
        /// <summary>The UseCompatibleTextRendering that new labels and buttons take.</summary>
        public static bool UseCompatibleTextRenderingDefault { get; set; }
    }

    public class GButton : Button
    {
        public GButton()
        {
            UseCompatibleTextRendering = GControl.UseCompatibleTextRenderingDefault;
        }

        public string BackgroundSkin { get; set; }
    }

    public class GImage : PictureBox
    {
        public string SkinName { get; set; }

        /// <summary>Whether the current skin has an image named SkinName; the stand-in skin has none.</summary>
        public bool IsSkinValid { get { return false; } }
    }

    public class GPanel : Panel
    {
        public Control.ControlCollection GControls { get { return Controls; } }
    }

    public class GFlowLayoutPanel : FlowLayoutPanel
    {
        public Control.ControlCollection GControls { get { return Controls; } }
    }

    public class SkinPaintEventArgs : PaintEventArgs
    {
        public SkinPaintEventArgs(PaintEventArgs e) : base(e.Graphics, e.ClipRectangle)
        {
        }
    }

    public class GUserControl : UserControl
    {
        public Control.ControlCollection GControls { get { return Controls; } }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            OnPaint(new SkinPaintEventArgs(e));
        }

        protected virtual void OnPaint(SkinPaintEventArgs e)
        {
        }
    }

    public static class SkinMessageBox
    {
        public static DialogResult ShowError(IWin32Window owner, string text)
        {
            return MessageBox.Show(owner, text, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
