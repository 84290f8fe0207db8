// Stand-in for WUL's GWizardControl and GWizardPage (WUL skin UI library): a panel of pages
// that shows only its active page.
using System.ComponentModel;
using System.Windows.Forms;

namespace WUL.Ctrls
{
    public class GWizardControl : Panel, ISupportInitialize
    {
        private GWizardPage activePage;

        public Control.ControlCollection Pages { get { return Controls; } }

        public GWizardPage ActivePage
        {
            get { return activePage; }
            set
            {
                activePage = value;
                foreach (Control page in Controls)
                    page.Visible = page == value;
            }
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            e.Control.Dock = DockStyle.Fill;
            e.Control.Visible = e.Control == activePage;
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    public class GWizardPage : Panel
    {
        public Control.ControlCollection GControls { get { return Controls; } }
    }
}
