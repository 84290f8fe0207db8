namespace Syromex.SharpUpgrade
{
    partial class MessageForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.btnOK = new WUL.Ctrls.GButton();
            this.labMessage = new WUL.Ctrls.GLabel();
            this.btnCancel = new WUL.Ctrls.GButton();
            this.imgIcon = new WUL.Ctrls.GImage();
            this.btnYes = new WUL.Ctrls.GButton();
            this.panelBottom = new WUL.Ctrls.GFlowLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)(this.imgIcon)).BeginInit();
            this.panelBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.AutoSize = true;
            this.btnOK.BackgroundSkin = "DFButton";
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(326, 3);
            this.btnOK.Margin = new System.Windows.Forms.Padding(8, 3, 3, 3);
            this.btnOK.MinimumSize = new System.Drawing.Size(70, 32);
            this.btnOK.Name = "btnOK";
            this.btnOK.Padding = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.btnOK.Size = new System.Drawing.Size(70, 32);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "No";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // labMessage
            // 
            this.labMessage.AutoHeight = true;
            this.labMessage.ForeColor = System.Drawing.Color.FromArgb(69, 69, 69);
            this.labMessage.Location = new System.Drawing.Point(86, 28);
            this.labMessage.Name = "labMessage";
            this.labMessage.Size = new System.Drawing.Size(380, 14);
            this.labMessage.TabIndex = 1;
            this.labMessage.Text = "Message";
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.AutoSize = true;
            this.btnCancel.BackgroundSkin = "DFButton";
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(407, 3);
            this.btnCancel.Margin = new System.Windows.Forms.Padding(8, 3, 3, 3);
            this.btnCancel.MinimumSize = new System.Drawing.Size(70, 32);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Padding = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.btnCancel.Size = new System.Drawing.Size(70, 32);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Visible = false;
            this.btnCancel.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // imgIcon
            // 
            this.imgIcon.ErrorImage = null;
            this.imgIcon.InitialImage = null;
            this.imgIcon.Location = new System.Drawing.Point(41, 17);
            this.imgIcon.Margin = new System.Windows.Forms.Padding(0);
            this.imgIcon.Name = "imgIcon";
            this.imgIcon.Size = new System.Drawing.Size(36, 36);
            this.imgIcon.SkinName = "MsgBoxWarningMarkImage";
            // 
            // btnYes
            // 
            this.btnYes.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnYes.AutoSize = true;
            this.btnYes.BackgroundSkin = "DFBlueButton";
            this.btnYes.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnYes.Location = new System.Drawing.Point(245, 3);
            this.btnYes.Margin = new System.Windows.Forms.Padding(8, 3, 3, 3);
            this.btnYes.MinimumSize = new System.Drawing.Size(70, 32);
            this.btnYes.Name = "btnYes";
            this.btnYes.Padding = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.btnYes.Size = new System.Drawing.Size(70, 32);
            this.btnYes.Text = "Yes";
            // 
            // panelBottom
            // 
            this.panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelBottom.FlowDirection = System.Windows.Forms.FlowDirection.RightToLeft;
            this.panelBottom.GControls.Add(this.btnCancel);
            this.panelBottom.GControls.Add(this.btnOK);
            this.panelBottom.GControls.Add(this.btnYes);
            this.panelBottom.Location = new System.Drawing.Point(0, 88);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.Padding = new System.Windows.Forms.Padding(0, 0, 20, 0);
            this.panelBottom.Size = new System.Drawing.Size(500, 52);
            // 
            // MessageForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(500, 140);
            this.DoubleBuffered = true;
            this.Font = new System.Drawing.Font("Tahoma", 9F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.FullSkin = true;
            this.GControls.Add(this.panelBottom);
            this.GControls.Add(this.imgIcon);
            this.GControls.Add(this.labMessage);
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MessageForm";
            this.ShowInTaskbar = false;
            this.SkinName = "MsgBoxForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Information";
            ((System.ComponentModel.ISupportInitialize)(this.imgIcon)).EndInit();
            this.panelBottom.ResumeLayout(false);
            this.panelBottom.PerformLayout();
            this.ResumeLayout(false);
        }

        private WUL.Ctrls.GButton btnOK;
        private WUL.Ctrls.GLabel labMessage;
        private WUL.Ctrls.GButton btnCancel;
        private WUL.Ctrls.GImage imgIcon;
        private WUL.Ctrls.GButton btnYes;
        private WUL.Ctrls.GFlowLayoutPanel panelBottom;
    }
}
