using System.Drawing;
using WUL.Ctrls;
namespace Syromex.SharpUpgrade
{
	partial class ForcedUpdateForm
	{
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		#region Windows 窗体设计器生成的代码
		private void InitializeComponent()
		{
			this.pageControl = new WUL.Ctrls.GWizardControl();
			this.updatingPage = new WUL.Ctrls.GWizardPage();
			this.lblProgressMsg = new WUL.Ctrls.GLabel();
			this.gPanel1 = new WUL.Ctrls.GPanel();
			this.imgChecking = new WUL.Ctrls.GImage();
			this.lbUpdateProgress = new WUL.Ctrls.GLabel();
			this.InforPage = new WUL.Ctrls.GWizardPage();
			this.lblInformation = new WUL.Ctrls.GLinkLabel();
			this.imgInfoPageIcon = new WUL.Ctrls.GImage();
			this.btnClose = new WUL.Ctrls.GButton();
			((System.ComponentModel.ISupportInitialize)(this.pageControl)).BeginInit();
			this.pageControl.SuspendLayout();
			this.updatingPage.SuspendLayout();
			this.gPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.imgChecking)).BeginInit();
			this.InforPage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.imgInfoPageIcon)).BeginInit();
			this.SuspendLayout();
			// 
			// pageControl
			// 
			this.pageControl.ActivePage = this.InforPage;
			this.pageControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pageControl.Location = new System.Drawing.Point(0, 72);
			this.pageControl.Name = "pageControl";
			this.pageControl.Pages.Add(this.updatingPage);
			this.pageControl.Pages.Add(this.InforPage);
			this.pageControl.Size = new System.Drawing.Size(520, 188);
			this.pageControl.TabStop = true;
			// 
			// updatingPage
			// 
			this.updatingPage.GControls.Add(this.lblProgressMsg);
			this.updatingPage.GControls.Add(this.gPanel1);
			this.updatingPage.Location = new System.Drawing.Point(0, 0);
			this.updatingPage.Name = "updatingPage";
			this.updatingPage.Size = new System.Drawing.Size(520, 188);
			this.updatingPage.TabStop = false;
			// 
			// lblProgressMsg
			// 
			this.lblProgressMsg.AutoEllipsis = true;
			this.lblProgressMsg.BackColor = System.Drawing.Color.Transparent;
			this.lblProgressMsg.Font = new Font("Tahoma", 10.5F);
			this.lblProgressMsg.ForeColor = System.Drawing.Color.FromArgb(38, 41, 66);
			this.lblProgressMsg.Location = new Point(22, 115);
			this.lblProgressMsg.Name = "lblProgressMsg";
			this.lblProgressMsg.Size = new Size(477, 40);
			this.lblProgressMsg.Text = "Download, please wait...";
			this.lblProgressMsg.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			this.lblProgressMsg.WordWrap = false;
			// 
			// gPanel1
			// 
			this.gPanel1.GControls.Add(this.imgChecking);
			this.gPanel1.GControls.Add(this.lbUpdateProgress);
			this.gPanel1.Location = new System.Drawing.Point(210, 13);
			this.gPanel1.Name = "gPanel1";
			this.gPanel1.Size = new System.Drawing.Size(100, 100);
			// 
			// imgChecking
			// 
			this.imgChecking.Location = new System.Drawing.Point(14, 14);
			this.imgChecking.Name = "imgChecking";
			this.imgChecking.Size = new System.Drawing.Size(72, 72);
			this.imgChecking.SkinName = "ImgLoading";
			this.imgChecking.TabIndex = 2;
			// 
			// lbUpdateProgress
			// 
			this.lbUpdateProgress.AutoEllipsis = true;
			this.lbUpdateProgress.BackColor = System.Drawing.Color.Transparent;
			this.lbUpdateProgress.Font = new Font("Tahoma", 12F, FontStyle.Bold);
			this.lbUpdateProgress.ForeColor = System.Drawing.Color.FromArgb(3, 159, 247);
			this.lbUpdateProgress.Location = new Point(20, 35);
			this.lbUpdateProgress.Name = "lbUpdateProgress";
			this.lbUpdateProgress.Size = new Size(60, 30);
			this.lbUpdateProgress.Text = "75%";
			this.lbUpdateProgress.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.lbUpdateProgress.WordWrap = false;
			// 
			// InforPage
			// 
			this.InforPage.GControls.Add(this.lblInformation);
			this.InforPage.GControls.Add(this.imgInfoPageIcon);
			this.InforPage.GControls.Add(this.btnClose);
			this.InforPage.Location = new System.Drawing.Point(0, 0);
			this.InforPage.Name = "InforPage";
			this.InforPage.Size = new System.Drawing.Size(520, 188);
			this.InforPage.TabStop = false;
			// 
			// lblInformation
			// 
			this.lblInformation.ActiveLinkColor = Color.FromArgb(0, 123, 255);
			this.lblInformation.Font = new Font("Tahoma", 10.5F);
			this.lblInformation.LinkColor = Color.FromArgb(0, 123, 255);
			this.lblInformation.Location = new System.Drawing.Point(76, 38);
			this.lblInformation.Name = "lblInformation";
			this.lblInformation.Size = new Size(409, 99);
			this.lblInformation.TabStop = true;
			this.lblInformation.Text = "Update abnormal, please view the official website download using the latest version,&lt;a&gt;click jump.&lt;/a&gt;";
			this.lblInformation.VisitedLinkColor = Color.FromArgb(0, 123, 255);
			this.lblInformation.LinkClicked += new WUL.Ctrls.GLinkLabelLinkClickedEventHandler(this.lblInformation_LinkClicked);
			// 
			// imgInfoPageIcon
			// 
			this.imgInfoPageIcon.Location = new System.Drawing.Point(30, 28);
			this.imgInfoPageIcon.Name = "imgInfoPageIcon";
			this.imgInfoPageIcon.Size = new System.Drawing.Size(36, 36);
			this.imgInfoPageIcon.SkinName = "MsgBoxWarningMarkImage";
			// 
			// btnClose
			// 
			this.btnClose.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
			this.btnClose.BackgroundSkin = "DFBlueButton";
			this.btnClose.Location = new System.Drawing.Point(410, 143);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(98, 32);
			this.btnClose.TabIndex = 1;
			this.btnClose.Text = "Close";
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// ForcedUpdateForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(520, 260);
			this.CloseBox = false;
			this.DoubleBuffered = true;
			this.Font = new System.Drawing.Font("Tahoma", 8F);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.FullSkin = true;
			this.GControls.Add(this.pageControl);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ForcedUpdateForm";
			this.Padding = new System.Windows.Forms.Padding(0, 72, 0, 0);
			this.ShowInTaskbar = false;
			this.SkinName = "DFSkinForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Update";
			this.TopMost = true;
			((System.ComponentModel.ISupportInitialize)(this.pageControl)).EndInit();
			this.pageControl.ResumeLayout(false);
			this.updatingPage.ResumeLayout(false);
			this.gPanel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.imgChecking)).EndInit();
			this.InforPage.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.imgInfoPageIcon)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		private GWizardControl pageControl;
		private GWizardPage updatingPage;
		private GWizardPage InforPage;
		private GLinkLabel lblInformation;
		private GLabel lblProgressMsg;
		private GButton btnClose;
		private GImage imgInfoPageIcon;
		private GPanel gPanel1;
		private GImage imgChecking;
		private GLabel lbUpdateProgress;
		private bool bretry;
	}
}
