/*
 * A window that runs a forced update with no way to dismiss it mid-run (no close, minimize or
 * maximize box): applying the localized texts switches to the progress page and starts the
 * download through the base class. The base class's download and install events update a
 * percentage label and a status line. A failed download is restarted once, tracked by bretry; a
 * second failure, or a failed install, switches to the information page with its link and Close
 * button. A successful install closes the form.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using Syromex.UpgradeWrap.Tasks;
using WUL.Ctrls;
using CurlSharp;
using Syromex.SharpUpgrade.Helpers;
using Syromex.UpgradeWrap.Helpers;

namespace Syromex.SharpUpgrade
{
	public partial class ForcedUpdateForm : BaseUpdateForm
	{
		public ForcedUpdateForm(DisplayParameters parameters) : base(parameters)
		{
			this.InitializeComponent();
			// Allows exactly one automatic restart of a failed download; OnSafeDownloadCompleted
			// sets it on first use.
			bretry = false;
		}

		protected override void OnLoad(System.EventArgs e)
		{
			base.OnLoad(e);
		}

		protected override void OnLoadLanguage(System.EventArgs e)
		{
			base.OnLoadLanguage(e);
			btnClose.Text = Languages.INF_Close;
			this.Text = Languages.INF_ForcedUpdateTitle;
			this.lblInformation.Text = Languages.INF_FUpdateFailInfo;
			// The download starts here, right after the texts are applied, so the progress page is
			// active and reset to 0% before any progress event arrives.
			this.pageControl.ActivePage = updatingPage;
			SetProgress(0);
			Start();
		}

		private void lblInformation_LinkClicked(object sender, GLinkLabelLinkClickedEventArgs e)
		{
			AppNativeMethods.OpenUrl(this.parameters.failJmpUrl, true);
		}

		private void btnClose_Click(object sender, EventArgs e)
		{
			this.Close();
			// After closing, launchApp is called with "-ForcedUpdate"; this is the only exit
			// offered from the information page.
			launchApp("-ForcedUpdate");
		}

		private void Start()
		{
			lblProgressMsg.Text = Languages.Progress_Downloading;
			SetProgress(0);
			StartDownload();
		}

		protected override void OnSafeDownloadProgressChanged(object sender, IProgressChangedEventArgs e)
		{
			base.OnSafeDownloadProgressChanged(sender, e);
			DownloadTask task = sender as DownloadTask;
			if (task != null)
			{
				// The placeholders are reordered: the downloading text comes first, then the
				// downloaded size and the finished text in parentheses.
				lblProgressMsg.Text = string.Format("{1}({0} {2})", UnitConvert.GetFileSizeStr(task.DownloadSize), Languages.Progress_Downloading, Languages.Progress_Finished);
			}
			SetProgress(e.ProgressPercentage);
		}

		protected override void OnSafeDownloadCompleted(object sender, AsyncTaskCompletedEventArgs e)
		{
			base.OnSafeDownloadCompleted(sender, e);
			try
			{
				if (e.Status != TaskCompletedStatus.Success)
				{
					Trace.WriteLine("error:" + e.Error, "ForcedUpdate.OnDownloadFileComplete");												
					// First failure: the flag is set and Start resets the display to 0% and
					// downloads again. Second failure: the information page is shown and the error
					// text is tracked.
					if(!bretry)
					{
						bretry = true;
						Start();
						return;
					}					

					this.pageControl.ActivePage = this.InforPage;
					UpgradeGATracker.Instance.TrackEvent("Update_Behaviour", "ToolkitForcedUpdateFailed", e.ErrorText);
				}
			}
			catch (Exception)
			{
			}
		}

		protected override void OnSafeInstallProgressChanged(object sender, IProgressChangedEventArgs e)
		{
			base.OnSafeInstallProgressChanged(sender, e);
			// Reports of 0% are skipped, so the label keeps the last download percentage until
			// installing actually advances.
			if (e.ProgressPercentage > 0)
			{
				lblProgressMsg.Text = string.Format("{1}({0}% {2})", e.ProgressPercentage, Languages.Progress_Installing, Languages.Progress_Finished);
				SetProgress(e.ProgressPercentage);
			}
		}



		private void SetProgress(int progress)
		{
			lbUpdateProgress.Text = string.Format("{0}%", progress);
		}

		protected override void OnSafeInstallCancelTop(object sender, AsyncTaskCompletedEventArgs e)
		{
			base.OnSafeInstallCancelTop(sender, e);
			// Dropping TopMost lets other windows come in front of this form.
			this.TopMost = false;
		}

		protected override void OnSafeInstallComplete(object sender, AsyncTaskCompletedEventArgs e)
		{
			// The base handler runs only on success; any other status shows the information page
			// instead of closing.
			if (e.Status == TaskCompletedStatus.Success)
			{
				base.OnSafeInstallComplete(sender, e);
				this.Close();
			}
			else
			{
				this.pageControl.ActivePage = this.InforPage;
			}
		}		
	}
}
