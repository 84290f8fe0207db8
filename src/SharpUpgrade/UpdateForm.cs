using System;
using System.Diagnostics;
using System.Windows.Forms;
using Syromex.UpgradeWrap.Tasks;
using Syromex.SharpUpgrade.Helpers;
using Syromex.UpgradeWrap.Helpers;

namespace Syromex.SharpUpgrade
{
	public partial class UpdateForm : BaseUpdateForm
	{
		/// <summary>
		/// A non-zero owner window is disabled while the form runs; Program's ThreadExit enables
		/// and focuses it again.
		/// </summary>
		public UpdateForm(IWin32Window owner, DisplayParameters parameters) : base(parameters)
		{
			this.InitializeComponent();
			if (owner.Handle != IntPtr.Zero)
			{
				AppNativeMethods.EnableWindow(owner.Handle, false);
			}
		}

		/// <summary>
		/// Lists one item per module, or shows the query failure instead when the host could not
		/// get the update information.
		/// </summary>
		protected override void OnLoadLanguage(EventArgs e)
		{
			base.OnLoadLanguage(e);
			this.Text = string.Format(Languages.UpdateForm_Notify, parameters.appid);
			btnInstall.Text = Languages.INF_INSTALL;
			btnCancel.Text = Languages.INF_Cancel;
			if (parameters.bQueryUpgradeError)
			{
				lblInformation.Text = Languages.INF_QueryUpdateFail;
				btnInstall.Visible = false;
				this.pageControl.ActivePage = InforPage;
				return;
			}
			this.pageControl.ActivePage = listPage;
			foreach (ModuleUpgradeInfo info in m_id2UpgradeInfo.Values)
			{
				listPanel.GControls.Add(new UpdatingInfoListItem(new UpdatingItemInfo(info.module_id,
					string.Format(Languages.UpdateForm_Version, info.module_version_name),
					string.Format(Languages.UpdateForm_Size, UnitConvert.GetFileSizeStr(long.Parse(info.file_size))),
					string.Format(Languages.UpdateForm_Date, info.release_date),
					info.module_whatsnew)));
			}
		}

		private void btnInstall_Click(object sender, EventArgs e)
		{
			btnInstall.Enabled = false;
			lblProgressMsg.Text = Languages.Progress_Downloading;
			StartDownload();
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			this.Close();
		}

		protected override void OnSafeDownloadProgressChanged(object sender, IProgressChangedEventArgs e)
		{
			base.OnSafeDownloadProgressChanged(sender, e);
			DownloadTask task = sender as DownloadTask;
			if (task != null)
			{
				lblProgressMsg.Text = string.Format("{1}({0} {2})", UnitConvert.GetFileSizeStr(task.DownloadSize), Languages.Progress_Downloading, Languages.Progress_Finished);
			}
		}

		/// <summary>
		/// A finished download asks before the running app is closed: OK goes on through the base
		/// (record, close the app, install), Cancel closes the form. A failed one is recorded by
		/// the base and shown, and Install can be clicked again.
		/// </summary>
		protected override void OnSafeDownloadCompleted(object sender, AsyncTaskCompletedEventArgs e)
		{
			if (e.Status == TaskCompletedStatus.Success)
			{
				if (ShowMessage(Languages.INF_DownCompleted, MessageBoxButtons.OKCancel, MessageBoxIcon.Question) != DialogResult.OK)
				{
					this.Close();
					return;
				}
				lblProgressMsg.Text = Languages.Progress_Installing;
				base.OnSafeDownloadCompleted(sender, e);
			}
			else
			{
				base.OnSafeDownloadCompleted(sender, e);
				Trace.WriteLine("error:" + e.ErrorText, "UpdateForm.OnSafeDownloadCompleted");
				lblProgressMsg.Text = string.Empty;
				ShowMessage(e.ErrorCode == DownloadTask.Md5ErrorCode ? Languages.UpdateForm_Md5error : Languages.INF_InternetFailed, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
				btnInstall.Enabled = true;
			}
		}

		protected override void OnSafeInstallProgressChanged(object sender, IProgressChangedEventArgs e)
		{
			base.OnSafeInstallProgressChanged(sender, e);
			if (e.ProgressPercentage > 0)
			{
				lblProgressMsg.Text = string.Format("{1}({0}% {2})", e.ProgressPercentage, Languages.Progress_Installing, Languages.Progress_Finished);
			}
		}

		/// <summary>
		/// TopMost is dropped so the installer's own windows are not hidden behind this form.
		/// </summary>
		protected override void OnSafeInstallCancelTop(object sender, AsyncTaskCompletedEventArgs e)
		{
			base.OnSafeInstallCancelTop(sender, e);
			this.TopMost = false;
		}

		/// <summary>
		/// Only a successful install relaunches the app; either way the form closes.
		/// </summary>
		protected override void OnSafeInstallComplete(object sender, AsyncTaskCompletedEventArgs e)
		{
			if (e.Status == TaskCompletedStatus.Success)
			{
				base.OnSafeInstallComplete(sender, e);
			}
			else
			{
				Trace.WriteLine("error:" + e.ErrorText, "UpdateForm.OnSafeInstallComplete");
				ShowMessage(Languages.INF_InstallationFailed, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
			}
			this.Close();
		}

		private DialogResult ShowMessage(string message, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			using (MessageForm msg = new MessageForm(message, Languages.INF_Information, buttons, icon, MessageBoxDefaultButton.Button1))
			{
				return msg.ShowDialog(this);
			}
		}
	}
}
