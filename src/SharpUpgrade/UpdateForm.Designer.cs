using System.Drawing;
using WUL.Ctrls;
namespace Syromex.SharpUpgrade
{
	partial class UpdateForm
	{
		private System.ComponentModel.IContainer components = null;
		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.pageControl = new WUL.Ctrls.GWizardControl();
			this.listPage = new WUL.Ctrls.GWizardPage();
			this.listPanel = new WUL.Ctrls.GFlowLayoutPanel();
			this.InforPage = new WUL.Ctrls.GWizardPage();
			this.lblInformation = new WUL.Ctrls.GLabel();
			this.imgInfoPageIcon = new WUL.Ctrls.GImage();
			this.lblProgressMsg = new WUL.Ctrls.GLabel();
			this.btnInstall = new WUL.Ctrls.GButton();
			this.btnCancel = new WUL.Ctrls.GButton();
			((System.ComponentModel.ISupportInitialize)(this.pageControl)).BeginInit();
			this.pageControl.SuspendLayout();
			this.listPage.SuspendLayout();
			this.InforPage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.imgInfoPageIcon)).BeginInit();
			this.SuspendLayout();
			// 
			// pageControl
			// 
			this.pageControl.ActivePage = this.listPage;
			this.pageControl.Location = new System.Drawing.Point(0, 72);
			this.pageControl.Name = "pageControl";
			this.pageControl.Pages.Add(this.listPage);
			this.pageControl.Pages.Add(this.InforPage);
			this.pageControl.Size = new System.Drawing.Size(520, 256);
			this.pageControl.TabStop = true;
			// 
			// listPage
			// 
			this.listPage.GControls.Add(this.listPanel);
			this.listPage.Location = new System.Drawing.Point(0, 0);
			this.listPage.Name = "listPage";
			this.listPage.Size = new System.Drawing.Size(520, 256);
			this.listPage.TabStop = false;
			// 
			// listPanel
			// 
			this.listPanel.AutoScroll = true;
			this.listPanel.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
			this.listPanel.Location = new System.Drawing.Point(20, 0);
			this.listPanel.Name = "listPanel";
			this.listPanel.Size = new System.Drawing.Size(490, 256);
			this.listPanel.WrapContents = false;
			// 
			// InforPage
			// 
			this.InforPage.GControls.Add(this.lblInformation);
			this.InforPage.GControls.Add(this.imgInfoPageIcon);
			this.InforPage.Location = new System.Drawing.Point(0, 0);
			this.InforPage.Name = "InforPage";
			this.InforPage.Size = new System.Drawing.Size(520, 256);
			this.InforPage.TabStop = false;
			// 
			// lblInformation
			// 
			this.lblInformation.Font = new Font("Tahoma", 10.5F);
			this.lblInformation.ForeColor = System.Drawing.Color.FromArgb(38, 41, 66);
			this.lblInformation.Location = new System.Drawing.Point(76, 38);
			this.lblInformation.Name = "lblInformation";
			this.lblInformation.Size = new Size(409, 99);
			this.lblInformation.Text = "Failed to get the update information.";
			// 
			// imgInfoPageIcon
			// 
			this.imgInfoPageIcon.Location = new System.Drawing.Point(30, 28);
			this.imgInfoPageIcon.Name = "imgInfoPageIcon";
			this.imgInfoPageIcon.Size = new System.Drawing.Size(36, 36);
			this.imgInfoPageIcon.SkinName = "MsgBoxWarningMarkImage";
			// 
			// lblProgressMsg
			// 
			this.lblProgressMsg.AutoEllipsis = true;
			this.lblProgressMsg.BackColor = System.Drawing.Color.Transparent;
			this.lblProgressMsg.Font = new Font("Tahoma", 10.5F);
			this.lblProgressMsg.ForeColor = System.Drawing.Color.FromArgb(38, 41, 66);
			this.lblProgressMsg.Location = new Point(22, 345);
			this.lblProgressMsg.Name = "lblProgressMsg";
			this.lblProgressMsg.Size = new Size(270, 32);
			this.lblProgressMsg.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lblProgressMsg.WordWrap = false;
			// 
			// btnInstall
			// 
			this.btnInstall.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.btnInstall.BackgroundSkin = "DFBlueButton";
			this.btnInstall.Location = new System.Drawing.Point(302, 345);
			this.btnInstall.Name = "btnInstall";
			this.btnInstall.Size = new System.Drawing.Size(98, 32);
			this.btnInstall.TabIndex = 1;
			this.btnInstall.Text = "Install";
			this.btnInstall.Click += new System.EventHandler(this.btnInstall_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.btnCancel.BackgroundSkin = "DFButton";
			this.btnCancel.Location = new System.Drawing.Point(410, 345);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(98, 32);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// UpdateForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(520, 392);
			this.DoubleBuffered = true;
			this.Font = new System.Drawing.Font("Tahoma", 8F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.FullSkin = true;
			this.GControls.Add(this.pageControl);
			this.GControls.Add(this.lblProgressMsg);
			this.GControls.Add(this.btnInstall);
			this.GControls.Add(this.btnCancel);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "UpdateForm";
			this.SkinName = "DFSkinForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Update";
			this.TopMost = true;
			((System.ComponentModel.ISupportInitialize)(this.pageControl)).EndInit();
			this.pageControl.ResumeLayout(false);
			this.listPage.ResumeLayout(false);
			this.InforPage.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.imgInfoPageIcon)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		private GWizardControl pageControl;
		private GWizardPage listPage;
		private GFlowLayoutPanel listPanel;
		private GWizardPage InforPage;
		private GLabel lblInformation;
		private GImage imgInfoPageIcon;
		private GLabel lblProgressMsg;
		private GButton btnInstall;
		private GButton btnCancel;
	}
}
