// Stand-in for WUL's GHostForm (WUL skin UI library): a plain Form, no skin drawing.
using System;
using System.Windows.Forms;
using WUL.OS;

namespace WUL.Ctrls
{
    public class GHostForm : Form
    {
        public GHostForm()
        {
            CaptionLabel = new GLabel { AutoSize = true, Visible = false };
            Controls.Add(CaptionLabel);
        }

        public Control.ControlCollection GControls { get { return Controls; } }
        public string SkinName { get; set; }
        public bool FullSkin { get; set; }
        public bool CloseBox { get { return ControlBox; } set { ControlBox = value; } }

        /// <summary>A label showing the caption; hidden until shown, as the title bar shows it too.</summary>
        public GLabel CaptionLabel { get; private set; }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            CaptionLabel.Text = Text;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            OnLoadLanguage(e);
        }

        protected virtual void OnLoadLanguage(EventArgs e)
        {
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            OnShowWindow(new ShowWindowEventArgs(Visible));
        }

        protected virtual void OnShowWindow(ShowWindowEventArgs args)
        {
        }

        /// <summary>Runs the delegate on the UI thread and waits for it.</summary>
        public object SafeInvoke(Delegate method, object[] args)
        {
            return InvokeRequired ? Invoke(method, args) : method.DynamicInvoke(args);
        }

        /// <summary>Queues the delegate on the UI thread without waiting; on the UI thread it runs at once.</summary>
        public void SafeBeginInvoke(Delegate method, object[] args)
        {
            if (InvokeRequired)
                BeginInvoke(method, args);
            else
                method.DynamicInvoke(args);
        }
    }
}
