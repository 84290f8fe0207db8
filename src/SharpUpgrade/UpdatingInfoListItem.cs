/*
 * A list row that shows one pending update. The constructor builds the labels and keeps an
 * UpdatingItemInfo. OnLoad copies its product, version, size and notes text into the labels.
 * Whenever the auto-height notes label is resized, the row's height changes to fit it. The date
 * label stays hidden and is never filled.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using WUL.Ctrls;
using WUL.Forms;

namespace Syromex.SharpUpgrade
{
    [ToolboxItem(false)]
    public class UpdatingInfoListItem : GUserControl
    {
        private UpdatingItemInfo info;
        private IContainer components;
        private GLabel lbProductName;
        private GLabel lbVersion;
        private GLabel lbSize;
        private GLabel lbWhatsNew;
        private GLabel lbDate;

        public UpdatingInfoListItem(UpdatingItemInfo info)
        {
            InitializeComponent();
            this.info = info;
        }

        /// <summary>
        /// Labels are filled at load time rather than in the constructor, so info must be non-null
        /// before the control loads.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.lbProductName.Text = info.Product;
            this.lbVersion.Text = info.Version;
            this.lbSize.Text = info.Size;
            this.lbWhatsNew.Text = info.WhatsNew;
        }

        protected override void OnPaint(SkinPaintEventArgs e)
        {
            base.OnPaint(e);
        }

        private void lbWhatsNew_SizeChanged(object sender, EventArgs e)
        {
            // Keeps a 16-pixel bottom margin to match the top inset. For example, notes at y 72
            // that grow to 40 high give a Bottom of 112 and a row height of 128.
            this.Height = this.lbWhatsNew.Bottom + 16;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lbProductName = new GLabel();
            this.lbVersion = new GLabel();
            this.lbSize = new GLabel();
            this.lbWhatsNew = new GLabel();
            this.lbDate = new GLabel();
            this.SuspendLayout();
            // 
            // lbProductName
            // 
            this.lbProductName.AutoHeight = true;
            this.lbProductName.Font = new Font("Tahoma", 10.5f, FontStyle.Bold);
            this.lbProductName.ForeColor = Color.Black;
            this.lbProductName.Location = new Point(16, 16);
            this.lbProductName.Name = "lbProductName";
            this.lbProductName.Size = new Size(442, 17);
            this.lbProductName.TabIndex = 1;
            this.lbProductName.Text = "dr.fone - Recover";
            // 
            // lbVersion
            // 
            this.lbVersion.AutoEllipsis = true;
            this.lbVersion.Font = new Font("Tahoma", 9f);
            this.lbVersion.ForeColor = Color.Black;
            this.lbVersion.Location = new Point(16, 48);
            this.lbVersion.Name = "lbVersion";
            this.lbVersion.Size = new Size(132, 18);
            this.lbVersion.TabIndex = 1;
            this.lbVersion.Text = "Version: 10.3.0";
            // 
            // lbSize
            // 
            this.lbSize.AutoEllipsis = true;
            this.lbSize.Font = new Font("Tahoma", 9f);
            this.lbSize.ForeColor = Color.Black;
            this.lbSize.Location = new Point(154, 48);
            this.lbSize.Name = "lbSize";
            this.lbSize.Size = new Size(287, 18);
            this.lbSize.TabIndex = 1;
            this.lbSize.Text = "Size: 200MB";
            // 
            // lbWhatsNew
            // 
            this.lbWhatsNew.AutoHeight = true;
            this.lbWhatsNew.Font = new Font("Tahoma", 9f);
            this.lbWhatsNew.ForeColor = Color.Black;
            this.lbWhatsNew.Location = new Point(16, 72);
            this.lbWhatsNew.Name = "lbWhatsNew";
            this.lbWhatsNew.Size = new Size(425, 14);
            this.lbWhatsNew.TabIndex = 1;
            this.lbWhatsNew.Text = "WhatsNew";
            this.lbWhatsNew.SizeChanged += new EventHandler(this.lbWhatsNew_SizeChanged);
            // 
            // lbDate
            // 
            this.lbDate.AutoEllipsis = true;
            this.lbDate.Font = new Font("Tahoma", 9f);
            this.lbDate.ForeColor = Color.Black;
            this.lbDate.Location = new Point(258, 48);
            this.lbDate.Name = "lbDate";
            this.lbDate.Size = new Size(199, 18);
            this.lbDate.TabIndex = 1;
            this.lbDate.Text = "Release Date: 10-10-2019";
            this.lbDate.Visible = false;
            // 
            // UpdatingInfoListItem
            // 
            this.AutoScaleDimensions = new SizeF(96f, 96f);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.GControls.Add(this.lbDate);
            this.GControls.Add(this.lbSize);
            this.GControls.Add(this.lbWhatsNew);
            this.GControls.Add(this.lbVersion);
            this.GControls.Add(this.lbProductName);
            this.Margin = new Padding(0);
            this.Name = "UpdatingInfoListItem";
            this.Size = new Size(460, 152);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }

    /// <summary>
    /// Holds read-only strings that are shown exactly as given, with no parsing or formatting.
    /// </summary>
    public class UpdatingItemInfo
    {
        public UpdatingItemInfo(string product, string version, string size, string datetime, string whatsnew)
        {
            this.Product = product;
            this.Version = version;
            this.Size = size;
            this.DateTime = datetime;
            this.WhatsNew = whatsnew;
        }
        public string Product { get; private set; }
        public string Version { get; private set; }
        public string Size { get; private set; }
        public string DateTime { get; private set; }
        public string WhatsNew { get; private set; }
    }


}
