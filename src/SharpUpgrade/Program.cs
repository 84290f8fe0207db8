/*
 * Entry point of the updater. Main moves the working directory to the program folder, hooks
 * exception handlers, captures the UI dispatcher and initializes curl. With an argument, it parses
 * the target app name and optional tracking values, reads display parameters, sets up logging,
 * skin and language, and then uses a per-app named mutex so only one instance shows either the
 * forced or the normal update form. Without arguments it shows a curl test form. On UI-thread exit
 * the parent window is re-enabled and curl is cleaned up.
 */
using System;
using System.Windows.Forms;
using WUL.Ctrls;
using WUL.Localization;
using CurlSharp;
using WUL.Engine;
using WUL.Forms;
using System.Diagnostics;
using Syromex.SharpUpgrade.Helpers;
using System.Text;
using System.IO;
using Syromex.SharpUpgrade.Loger;
using Syromex.UpgradeWrap.Helpers;
using System.Threading;
using System.Security;
using System.Security.Permissions;
using System.Reflection;
using WUL.Threading;


namespace Syromex.SharpUpgrade
{

	static class Program
	{

		/// <summary>
		/// The path is resolved once and cached, but every read, not only the first, demands
		/// PathDiscovery when it is a file path.
		/// </summary>
		public static string ExecutablePath
		{
			get
			{
				if (executablePath == null)
				{
					Assembly execAssembly = Assembly.GetEntryAssembly();
					if (execAssembly == null)
					{
						// 260 matches the Windows MAX_PATH limit; this branch is used only when
						// there is no managed entry assembly.
						StringBuilder sb = new StringBuilder(260);
						AppNativeMethods.GetModuleFileName(AppNativeMethods.NullHandleRef, sb, sb.Capacity);
						executablePath = UnsafeGetFullPath(sb.ToString());
					}
					else
					{
						// Use EscapedCodeBase, because CodeBase will unescape %3f (aka ?) and other chars.
						string uri = execAssembly.EscapedCodeBase;
						Uri result = new Uri(uri);
						// File URIs become local paths; any other scheme is kept as the URI
						// string.
						if (result.Scheme == "file")
						{
							executablePath = AppNativeMethods.GetLocalPath(uri);
						}
						else
						{
							executablePath = result.ToString();
						}
					}
				}


				Uri fileRequested = new Uri(executablePath);
				if (fileRequested.Scheme == "file")
				{
					FileIOPermission fiop = new FileIOPermission(FileIOPermissionAccess.PathDiscovery, executablePath);
					fiop.Demand();
				}
				return executablePath;
			}
		}

		/// <summary>
		/// The all-files PathDiscovery assert covers only the GetFullPath call and is reverted in
		/// finally, so it never outlives this method.
		/// </summary>
		internal static string UnsafeGetFullPath(string fileName)
		{
			string fullPath = fileName;
			FileIOPermission fileIOPermission = new FileIOPermission(PermissionState.None);
			fileIOPermission.AllFiles = FileIOPermissionAccess.PathDiscovery;
			//Assert fileIOPermission, and revert after full path is retrieved
			fileIOPermission.Assert();
			try
			{
				fullPath = Path.GetFullPath(fileName);
			}
			finally
			{
				CodeAccessPermission.RevertAssert();
			}
			return fullPath;
		}

		private static void InitWSGA(string projectName, string userId, string sku, string lang)
		{
			Syromex.DrFone.Common.DataTracker.DataTracker.Instace = new Syromex.DrFone.Common.DataTracker.DataTracker("UA-000000000-2", 3360, "1.0.0.0", lang, System.Windows.Forms.Application.StartupPath, "syromex");
			Syromex.DrFone.Common.DataTracker.DataTracker.Instace.InitDataCollect();
			// The four command-line values are passed on in order: project, user id, sku and
			// language.
			UpgradeWasHelpers.InitSensorsData(projectName, "UA-000000000-2", userId, sku, lang);
		}

		/// <summary>
		/// 应用程序的主入口点。
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{

			// Later relative paths, such as the "*.dat" language files, then resolve against the
			// program folder instead of the caller's folder.
			string dir = Path.GetDirectoryName(ExecutablePath);
			Environment.CurrentDirectory = dir;
			InitExceptionHandlers();
			// Both exception handlers marshal their work onto this dispatcher.
			MainDispatcher = Dispatcher.CurrentDispatcher;

			Curl.GlobalInit(CurlInitFlag.All);


			if (args.Length > 0)
			{

				string startapp = string.Empty;

				// "App~p~u~s~en" splits into five parts, giving startapp "App" and starting
				// tracking; any other count, such as "App", uses the whole argument as the app
				// name without tracking.
				string[] actionInfo = args[0].Split('~');
				if (actionInfo.Length == 5)
				{
					startapp = actionInfo[0];
					InitWSGA(actionInfo[1],actionInfo[2],actionInfo[3],actionInfo[4]);
				}
				else
				{
					startapp = args[0];
				}

				// InitPath must run first, because ReadDisplayParameters reads the file it
				// locates.
				RecordFileHelper.InitPath(startapp);
				DisplayParameters parameters = RecordFileHelper.ReadDisplayParameters();
				int hwnd = parameters.hwnd;
				InitApp(startapp, parameters);

				// The name includes the app, so updates for different apps can run side by side.
				// The static field keeps the mutex alive for the whole run.
				mutex = new System.Threading.Mutex(true, "SharpUpgrade_OnlyRun_" + startapp);


				if (mutex.WaitOne(0, false))
				{

					UpgradeGATracker.Init(parameters.googleTrackingID,string.Empty);

					// The parent handle is used only by UpdateForm; ForcedUpdateForm centers
					// itself when the handle is zero.
					Win32Window win = new Win32Window(new IntPtr(hwnd));
					if (parameters.forced)
					{
						using (ForcedUpdateForm frm = new ForcedUpdateForm(parameters))
						{
							if (hwnd == 0)
							{
							frm.StartPosition = FormStartPosition.CenterScreen;
							}
							Application.Run(frm);
						}							
					}
					else
					{
						using (UpdateForm frm = new UpdateForm(win, parameters))
						{
							if (hwnd == 0)
							{
								frm.StartPosition = FormStartPosition.CenterScreen;
							}
							else
							{
								// Recorded only for the normal form with a real parent, so
								// ThreadExit can re-enable and raise that window.
								gMainhWnd = new System.IntPtr(hwnd);
							}
						Application.Run(frm);
						}
					}								
				}
				else
				{
					Trace.WriteLine("program is already running will exit", Application.ProductVersion);
					Application.Exit();
				}

			}
			else
			{
				Application.Run(new TestCurlForm());
			}
			Trace.WriteLine("Exit", Application.ProductVersion);
			Syromex.DrFone.Common.SensorsTracker.SensorsEvent.Flush();
			Trace.Flush();


		}

		private static void InitApp(string startapp, DisplayParameters parameters)
		{
			// For example, with app "App" the log is ModuleUpgrade\Log\<exe>_App.log under the
			// common application data and company folder, or <exe>_App_f.log when forced.
			string appdata = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Application.CompanyName), "ModuleUpgrade\\Log");
			string exeName = Path.GetFileNameWithoutExtension(Application.ExecutablePath);
			string path = Path.Combine(appdata, exeName + "_" + startapp + ".log");
			if (parameters.forced)
			{
				path = Path.Combine(appdata, exeName + "_" + startapp + "_f.log");
			}
			string dirName = Path.GetDirectoryName(path);
			if (!Directory.Exists(dirName)) { Directory.CreateDirectory(dirName); }
			RecordFileHelper.AddSecurityControll2Folder(dirName);

			// 3 * 1024 * 1024 = 3,145,728 bytes. A larger log is deleted before the listener opens
			// it, so a fresh file starts rather than being trimmed.
			AutoTruncLogFile(path, 3 * 1024 * 1024);
			var traceListener = new TimeTextWriterTraceListener(path);
			traceListener.TraceOutputOptions |= TraceOptions.DateTime;
			Trace.Listeners.Add(traceListener);
			// With AutoFlush on, each line reaches disk even if the process ends abruptly.
			Trace.AutoFlush = true;
			Trace.WriteLine("Start", "SharpUpgrade.InitApp " + Application.ProductVersion);
			RecordFileHelper.AddSecurityControll2File(path);
			SkinForm.DefaultTextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
			SkinForm.DefaultTransition.AnimateType = WindowAnimateType.SlideInFromBottom;
			GControl.UseCompatibleTextRenderingDefault = false;

			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Application.ThreadExit += Application_ThreadExit;
			ML.LoadDefaultLanguages("*.dat");
			ML.LoadLangResById(parameters.language);
			SkinEngine.ChangeSkin("Default");
		}

		static IntPtr gMainhWnd = IntPtr.Zero;

		private static void Application_ThreadExit(object sender, EventArgs e)
		{
			try
			{
				if (gMainhWnd != IntPtr.Zero)
				{
					AppNativeMethods.EnableWindow(gMainhWnd, true);
					AppNativeMethods.SetForegroundWindow(gMainhWnd);
				}
				gMainhWnd = IntPtr.Zero;
			}
			catch (Exception)
			{

			}
			// Pairs with Curl.GlobalInit in Main.
			Curl.GlobalCleanup();
		}

		private static void AutoTruncLogFile(string fileName, long fileSize)
		{
			if (!string.IsNullOrEmpty(fileName) && File.Exists(fileName))
			{
				try
				{
					FileInfo fi = new FileInfo(fileName);
					if (fi.Length > fileSize)
					{
						Trace.WriteLine("AutoTruncLogFile");
						File.Delete(fileName);
					}
				}
				catch
				{
				}
			}
		}

		private static void InitExceptionHandlers()
		{
			// CatchException sends UI-thread exceptions to ThreadException instead of the default
			// error dialog.
			Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
			Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(Application_ThreadException);
			AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
		}

		private static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
		{
			// Invoke runs the handler synchronously on the captured main dispatcher.
			MainDispatcher.Invoke(DispatcherPriority.Normal, new System.Threading.ThreadExceptionEventHandler(SafeThreadException), sender, e);
		}

		private static void SafeThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
		{
			Exception err = e.Exception;
			if (err != null)
			{
				// Logs the whole chain, outermost exception first, then each InnerException until
				// null.
				do
				{
					Trace.WriteLine(string.Format("ErrorType:{0}, ErrorMessage:{1}, ErrorStack:{2}", err.GetType().Name, err.Message, err.StackTrace), "Application_ThreadException");
					err = err.InnerException;
				} while (err != null);
			}
			else
			{
				Trace.WriteLine("UI Thread Exception", "Application_ThreadException");
				SkinMessageBox.ShowError(null, Languages.INF_SystemErrorInfo);
			}
		}

		/// <summary>
		/// The parent window and curl are released before logging, because the process may end
		/// after this event.
		/// </summary>
		private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			try
			{
				if (gMainhWnd != IntPtr.Zero)
				{
					AppNativeMethods.EnableWindow(gMainhWnd, true);
				}
				gMainhWnd = IntPtr.Zero;
			}
			catch (Exception)
			{

			}
			Curl.GlobalCleanup();
			MainDispatcher.Invoke(DispatcherPriority.Normal, new UnhandledExceptionEventHandler(SafeUnhandledException), sender, e);
		}

		private static void SafeUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			Exception err = e.ExceptionObject as Exception;
			if (err != null)
			{
				do
				{
					Trace.WriteLine(string.Format("ErrorType:{0}, ErrorMessage:{1}, ErrorStack:{2}", err.GetType().Name, err.Message, err.StackTrace), "CurrentDomain_UnhandledException");
					err = err.InnerException;
				} while (err != null);
			}
			else
			{
				Trace.WriteLine("Unhandled Exception", "CurrentDomain_UnhandledException");
				SkinMessageBox.ShowError(null, Languages.INF_SystemErrorInfo);
			}
		}
		private static string executablePath;
		private static System.Threading.Mutex mutex;

		#region Dispatcher
		public static Dispatcher MainDispatcher;
		#endregion
	}
}
