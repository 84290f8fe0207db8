// Stand-in for WUL's GLabel (WUL skin UI library): a plain Label.
using System.Drawing;
using System.Windows.Forms;

namespace WUL.Ctrls
{
    public class GLabel : Label
    {
        private bool autoHeight;
        private bool wordWrap = true;

        public GLabel()
        {
            UseCompatibleTextRendering = GControl.UseCompatibleTextRenderingDefault;
        }

        /// <summary>Grows or shrinks the height to the text wrapped at the label's width.</summary>
        public bool AutoHeight
        {
            get { return autoHeight; }
            set { autoHeight = value; FitHeight(); }
        }

        /// <summary>False keeps the text on one line.</summary>
        public bool WordWrap
        {
            get { return wordWrap; }
            set { wordWrap = value; Invalidate(); }
        }

        private void FitHeight()
        {
            if (autoHeight)
                Height = TextRenderer.MeasureText(Text, Font, new Size(Width - Padding.Horizontal, int.MaxValue),
                    TextFormatFlags.WordBreak).Height + Padding.Vertical;
        }

        protected override void OnTextChanged(System.EventArgs e)
        {
            base.OnTextChanged(e);
            FitHeight();
        }

        protected override void OnFontChanged(System.EventArgs e)
        {
            base.OnFontChanged(e);
            FitHeight();
        }

        protected override void OnResize(System.EventArgs e)
        {
            base.OnResize(e);
            FitHeight();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (wordWrap)
            {
                base.OnPaint(e);
                return;
            }
            // ContentAlignment is one bit per cell: 0x111 left, 0x222 centre, 0x444 right column;
            // 0x007 top, 0x070 middle, 0x700 bottom row.
            int a = (int)TextAlign;
            TextFormatFlags flags = TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis
                | ((a & 0x222) != 0 ? TextFormatFlags.HorizontalCenter : (a & 0x444) != 0 ? TextFormatFlags.Right : TextFormatFlags.Left)
                | ((a & 0x070) != 0 ? TextFormatFlags.VerticalCenter : (a & 0x700) != 0 ? TextFormatFlags.Bottom : TextFormatFlags.Top);
            TextRenderer.DrawText(e.Graphics, Text, Font, ClientRectangle, ForeColor, flags);
        }
    }
}
