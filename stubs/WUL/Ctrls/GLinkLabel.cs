// Stand-in for WUL's GLinkLabel (WUL skin UI library): a plain LinkLabel whose text marks its
// link with <a>...</a> (also written &lt;a&gt;...&lt;/a&gt;).
using System.Windows.Forms;

namespace WUL.Ctrls
{
    public delegate void GLinkLabelLinkClickedEventHandler(object sender, GLinkLabelLinkClickedEventArgs e);

    public class GLinkLabelLinkClickedEventArgs : LinkLabelLinkClickedEventArgs
    {
        public GLinkLabelLinkClickedEventArgs(LinkLabel.Link link) : base(link)
        {
        }
    }

    public class GLinkLabel : LinkLabel
    {
        public new event GLinkLabelLinkClickedEventHandler LinkClicked;

        /// <summary>The text is shown without the tags, and the tagged part becomes the link.</summary>
        public override string Text
        {
            get { return base.Text; }
            set
            {
                string s = (value ?? "").Replace("&lt;", "<").Replace("&gt;", ">");
                int start = s.IndexOf("<a>");
                int end = s.IndexOf("</a>");
                if (start < 0 || end < start)
                {
                    base.Text = value;
                    return;
                }
                base.Text = s.Remove(end, 4).Remove(start, 3);
                LinkArea = new LinkArea(start, end - start - 3);
            }
        }

        protected override void OnLinkClicked(LinkLabelLinkClickedEventArgs e)
        {
            base.OnLinkClicked(e);
            if (LinkClicked != null)
                LinkClicked(this, new GLinkLabelLinkClickedEventArgs(e.Link));
        }
    }
}
