/*
 * A small Windows Forms test window in which each button runs one blocking libcurl transfer
 * through CurlSharp and prints what comes back to the console. The constructor runs libcurl's
 * global setup before any button can be clicked, and the public Dispose undoes it. Each click
 * creates its own CurlEasy handle in a using block, sets options, calls Perform and disposes the
 * handle, so no handle outlives its click. Write callbacks receive each chunk, print it or store
 * it, and return size times nmemb to tell libcurl the whole chunk was taken.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using CurlSharp;

namespace Syromex.SharpUpgrade
{
	/// <summary>
	/// Each handler calls Perform on the UI thread, so the window stops responding until that
	/// transfer ends.
	/// </summary>
	public class TestCurlForm : Form
	{
		/// <summary>
		/// Stays null unless something assigns it; Dispose(bool) checks for null before disposing
		/// it.
		/// </summary>
		System.ComponentModel.IContainer components;
		System.Windows.Forms.Button buttonGet;
		System.Windows.Forms.Button buttonDownload;
		System.Windows.Forms.Button buttonGets;
		System.Windows.Forms.Button buttonPost;
		System.Windows.Forms.Button buttonPosts;
		System.Windows.Forms.Button buttonUpload;
		System.Windows.Forms.Button buttonInstall;

		/// <summary>
		/// The container is disposed only on an explicit dispose (disposing true), not from the
		/// finalizer; Form then releases the window and its controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates the seven buttons, wires each Click to its handler and loads the form icon from
		/// the form's resources, with layout suspended while this is done.
		/// </summary>
		void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TestCurlForm));
			this.buttonGet = new System.Windows.Forms.Button();
			this.buttonDownload = new System.Windows.Forms.Button();
			this.buttonGets = new System.Windows.Forms.Button();
			this.buttonPost = new System.Windows.Forms.Button();
			this.buttonPosts = new System.Windows.Forms.Button();
			this.buttonUpload = new System.Windows.Forms.Button();
			this.buttonInstall = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// buttonGet
			// 
			this.buttonGet.Location = new System.Drawing.Point(68,43);
			this.buttonGet.Name = "buttonGet";
			this.buttonGet.Size = new System.Drawing.Size(75,23);
			this.buttonGet.TabIndex = 4;
			this.buttonGet.Text = "Get";
			this.buttonGet.UseVisualStyleBackColor = true;
			this.buttonGet.Click += new System.EventHandler(this.buttonGet_Click);
			// 
			// buttonDownload
			// 
			this.buttonDownload.Location = new System.Drawing.Point(68,166);
			this.buttonDownload.Name = "buttonDownload";
			this.buttonDownload.Size = new System.Drawing.Size(75,23);
			this.buttonDownload.TabIndex = 3;
			this.buttonDownload.Text = "Download";
			this.buttonDownload.UseVisualStyleBackColor = true;
			this.buttonDownload.Click += new System.EventHandler(this.buttonDownload_Click);
			// 
			// buttonGets
			// 
			this.buttonGets.Location = new System.Drawing.Point(68,102);
			this.buttonGets.Name = "buttonGets";
			this.buttonGets.Size = new System.Drawing.Size(75,23);
			this.buttonGets.TabIndex = 5;
			this.buttonGets.Text = "Gets";
			this.buttonGets.UseVisualStyleBackColor = true;
			this.buttonGets.Click += new System.EventHandler(this.buttonGets_Click);
			// 
			// buttonPost
			// 
			this.buttonPost.Location = new System.Drawing.Point(194,43);
			this.buttonPost.Name = "buttonPost";
			this.buttonPost.Size = new System.Drawing.Size(75,23);
			this.buttonPost.TabIndex = 6;
			this.buttonPost.Text = "Post";
			this.buttonPost.UseVisualStyleBackColor = true;
			this.buttonPost.Click += new System.EventHandler(this.buttonPost_Click);
			// 
			// buttonPosts
			// 
			this.buttonPosts.Location = new System.Drawing.Point(194,102);
			this.buttonPosts.Name = "buttonPosts";
			this.buttonPosts.Size = new System.Drawing.Size(75,23);
			this.buttonPosts.TabIndex = 7;
			this.buttonPosts.Text = "Posts";
			this.buttonPosts.UseVisualStyleBackColor = true;
			this.buttonPosts.Click += new System.EventHandler(this.buttonPosts_Click);
			// 
			// buttonUpload
			// 
			this.buttonUpload.Location = new System.Drawing.Point(194,166);
			this.buttonUpload.Name = "buttonUpload";
			this.buttonUpload.Size = new System.Drawing.Size(75,23);
			this.buttonUpload.TabIndex = 8;
			this.buttonUpload.Text = "Upload";
			this.buttonUpload.UseVisualStyleBackColor = true;
			this.buttonUpload.Click += new System.EventHandler(this.buttonUpload_Click);
			// 
			// buttonInstall
			// 
			this.buttonInstall.Location = new System.Drawing.Point(128,224);
			this.buttonInstall.Name = "buttonInstall";
			this.buttonInstall.Size = new System.Drawing.Size(75,23);
			this.buttonInstall.TabIndex = 9;
			this.buttonInstall.Text = "Install";
			this.buttonInstall.UseVisualStyleBackColor = true;
			this.buttonInstall.Click += new System.EventHandler(this.buttonInstall_Click);
			// 
			// TestCurlForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F,12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(350,300);
			this.Controls.Add(this.buttonInstall);
			this.Controls.Add(this.buttonUpload);
			this.Controls.Add(this.buttonPosts);
			this.Controls.Add(this.buttonPost);
			this.Controls.Add(this.buttonGets);
			this.Controls.Add(this.buttonGet);
			this.Controls.Add(this.buttonDownload);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "TestCurlForm";
			this.Text = "TestCurlForm";
			this.ResumeLayout(false);
		}
		
		
		public TestCurlForm()
		{
			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			InitializeComponent();

			// Global setup must come before any CurlEasy use, which is why it runs here;
			// CurlInitFlag.All includes the SSL and Windows socket setup that the https buttons
			// rely on.
			Curl.GlobalInit(CurlInitFlag.All);
		}
		
		  /// <summary>
        /// Calls the cleanup function for the Curl library to free resources.
        /// </summary>
        public new void Dispose()
        {
            // Because this hides Form.Dispose rather than overriding it, GlobalCleanup runs only
            // when Dispose is called through a TestCurlForm-typed reference; Dispose(bool) does
            // not call it.
            Curl.GlobalCleanup();
            base.Dispose();
        }
		  /// <summary>
        /// Received debug information. Dumps to the console.
        /// </summary>
        /// <param name="infoType">Type of information.</param>
        /// <param name="message">Debug message.</param>
        /// <param name="size">Size of the debug message... unused.</param>
        /// <param name="extraData">Extra data passed back... unused.</param>
        public static void OnDebug(CurlInfoType infoType, string message, int size, object extraData)
        {
            // Only Text messages have their content printed; the other listed types print just a
            // direction marker, and any type not listed prints nothing.
            switch (infoType)
            {
                case CurlInfoType.Text:
                    // TrimEnd strips trailing white space, such as a trailing newline.
                    Console.WriteLine("== Info: {" + message.TrimEnd() + "}");
                    break;

                case CurlInfoType.HeaderOut:
                    Console.WriteLine("=> Send header");
                    break;

                case CurlInfoType.HeaderIn:
                    Console.WriteLine("<= Recv header");
                    break;

                case CurlInfoType.DataOut:
                    Console.WriteLine("=> Send data");
                    break;

                case CurlInfoType.DataIn:
                    Console.WriteLine("<= Recv data");
                    break;

                case CurlInfoType.SslDataOut:
                    Console.WriteLine("=> Send SSL data");
                    break;

                case CurlInfoType.SslDataIn:
                    Console.WriteLine("<= Recv SSL data");
                    break;

                case CurlInfoType.End:
                    Console.WriteLine("== End");
                    break;
            }
        }
        void buttonGet_Click(object sender, EventArgs e)
        {
			using (CurlEasy easy = new CurlEasy()) {
                easy.AutoReferer = true;
                easy.FollowLocation = true;
                // A fixed URL whose query is already percent-encoded; AutoReferer and
                // FollowLocation let libcurl follow redirects and set Referer on each hop.
                easy.Url = "http://api.upgrade-service.example/v1/?app_id=com.example.app&lang=en-US&method=app.version.upgrade&module_id=%7B%22com.example.app.backup%22%3A%2210.0.17%22%2C%22com.example.app.unlock%22%3A%2210.0.16%22%7D&timestamp=1576491368&key=YOUR_API_KEY&vc=YOUR_VERIFY_CODE";
                easy.WriteFunction = OnGetWriteData;

                easy.Perform();
            }
        }


        int OnGetWriteData(byte[] buf, int size, int nmemb, object extraData)
        {
            Console.WriteLine("OnGet:" + Encoding.UTF8.GetString(buf));
            // Returning size * nmemb tells libcurl the whole chunk was handled, and any other
            // count makes libcurl stop with a write error; for example, size 1 and nmemb 1460
            // returns 1460. Each chunk prints on its own OnGet line.
            return size * nmemb;
        }
        
        void buttonPost_Click(object sender, EventArgs e)
        {
			using (CurlEasy easy = new CurlEasy()) {
				easy.AutoReferer = true;
                easy.FollowLocation = true;
                easy.Url = "http://httpbin.org/post";
                easy.WriteFunction = OnPostWriteData;

                // The data is already form-encoded ('+' for a space, %21 for '!'), so it is sent
                // as is. PostFieldSize uses the character count, which equals the byte count only
                // because the text is ASCII: here 32.
                string sendData = "parm1=12345&parm2=Hello+world%21";
                { // Set POST data directly.
                    easy.PostFields = sendData;
                    easy.PostFieldSize = sendData.Length;
                }
                
                // Set the HTTP method.
                easy.Post = true;
                
                easy.Perform();
            }
        }

        int OnPostWriteData(byte[] buf, int size, int nmemb, object extraData)
        {
            Console.WriteLine("OnPost:" + Encoding.UTF8.GetString(buf));
            return size * nmemb;
        }

        void buttonGets_Click(object sender, EventArgs e)
        {
			using (CurlEasy easy = new CurlEasy()) {
                easy.AutoReferer = true;
                easy.FollowLocation = true;
                easy.Url = "https://httpbin.org/get";
                easy.WriteFunction = OnGetsWriteData;
                // Returning CurlCode.Ok leaves the SSL context as curl built it.
                easy.SslContextFunction = OnSslContext;
                // The bundle path is relative, so libcurl looks for it in the process's current
                // directory when it verifies the server.
                easy.CaInfo = "curl-ca-bundle.crt";

                easy.Perform();
            }
        }
        
        /// <summary>
        /// Shared by the Gets and Posts handlers; it ignores both the context and extraData.
        /// </summary>
        public static CurlCode OnSslContext(CurlSslContext ctx, object extraData)
        {
            return CurlCode.Ok;
        }

        int OnGetsWriteData(byte[] buf, int size, int nmemb, object extraData)
        {
            Console.WriteLine("OnGets:" + Encoding.UTF8.GetString(buf));
            return size * nmemb;
        }

        void buttonPosts_Click(object sender, EventArgs e)
        {
			// Unlike buttonPost, this handler sets neither AutoReferer nor FollowLocation, so a
			// redirect response is returned as it is and not followed.
			using (CurlEasy easy = new CurlEasy()) {
                // Setup all the basic options.
                easy.Url = "https://httpbin.org/post";
                easy.WriteFunction = OnPostsWriteData;
                easy.SslContextFunction = OnSslContext;
                easy.CaInfo = "curl-ca-bundle.crt";

                string sendData = "parm1=12345&parm2=Hello+world%21";
                
                { // Set POST data directly.
                    easy.PostFields = sendData;
                    easy.PostFieldSize = sendData.Length;
                }
                
                // Set the HTTP method.
                easy.Post = true;
                
                easy.Perform();
            }
        }
        

        int OnPostsWriteData(byte[] buf, int size, int nmemb, object extraData)
        {
            Console.WriteLine("OnPosts:" + Encoding.UTF8.GetString(buf));
            return size * nmemb;
        }

        void buttonDownload_Click(object sender, EventArgs e)
        {
        	using (CurlEasy easy = new CurlEasy()) {
                easy.AutoReferer = true;
                easy.FollowLocation = true;
                
                easy.Url = "http://download.upgrade-service.example/com.example.app/com.example.app.backup_sku-ween_259.exe";

                easy.WriteFunction = OnDownloadWriteData;
                // libcurl hands the URL back as extraData to the callbacks, so OnDownloadWriteData
                // can print it beside each chunk's size.
                easy.WriteData = easy.Url;
                easy.ProgressFunction = OnDownloadProgress;
            	easy.ProgressData = easy.Url;

                easy.Perform();
            }
        }
		/// <summary>
		/// Counts and reports each chunk only; the downloaded bytes are not kept.
		/// </summary>
		int OnDownloadWriteData(byte[] buf, int size, int nmemb, object extraData)
        {
            int sizeWritten = size * nmemb;
            Console.WriteLine("Obtained {0} bytes from {1}", sizeWritten, extraData);
            return sizeWritten;
        }
		
		 int OnDownloadProgress(object extraData, double dlTotal, double dlNow, double ulTotal, double ulNow)
        {
            // dlTotal stays 0 until the size is known, for example before headers arrive, so this
            // check prevents a division by zero. With dlNow 512 and dlTotal 2048 it prints
            // "512,2048 25%".
            if(dlTotal > 0)
            {
                Console.WriteLine(string.Format("{0},{1} {2}%", dlNow, dlTotal, (dlNow * 100) / dlTotal));
            }
            // Returning 0 lets the transfer continue; a nonzero value would make libcurl abort it.
            return 0;
        }
		void buttonUpload_Click(object sender, EventArgs e)
		{
			using (CurlEasy easy = new CurlEasy()) {
                easy.AutoReferer = true;
                easy.FollowLocation = true;
                easy.Url = "http://httpbin.org/post";
                easy.WriteFunction = OnUploadWriteData;

                // A multipart form POST with one file part: the program's own executable. The form
                // is freed with the handle.
                CurlMime form = new CurlMime(easy);
                // Sends the running program's own executable under the form field name "file".
                form.AddFile("file", Application.ExecutablePath);
                easy.MimePost = form;

                easy.Perform();
            }
		}

        int OnUploadWriteData(byte[] buf, int size, int nmemb, object extraData)
        {
            Console.WriteLine("OnUpload:" + Encoding.UTF8.GetString(buf));
            return size * nmemb;
        }

		void buttonInstall_Click(object sender, EventArgs e)
		{
			// Fetches the installer that Download points at into a file beside the exe, then starts it.
			string url = "http://download.upgrade-service.example/com.example.app/com.example.app.backup_sku-ween_259.exe";
			// Path.GetFileName takes the last URL segment,
			// com.example.app.backup_sku-ween_259.exe, as the local name inside the startup
			// folder.
			string fileName = Path.Combine(Application.StartupPath, Path.GetFileName(url));
			CurlCode code;
			// FileMode.Create overwrites any earlier copy. Both using blocks end before
			// Process.Start, so the file is flushed and closed before it is launched.
			using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
			using (CurlEasy easy = new CurlEasy()) {
                easy.AutoReferer = true;
                easy.FollowLocation = true;
                easy.Url = url;
                easy.WriteFunction = OnInstallWriteData;
                // The file is handed back as extraData to the write callback.
                easy.WriteData = fs;

                code = easy.Perform();
            }
			Console.WriteLine("OnInstall: {0} saved to {1}", code, fileName);
			// Only CurlCode.Ok starts the file; on any other code a partly written file stays on
			// disk and nothing is launched.
			if (code == CurlCode.Ok)
			{
				Process.Start(fileName);
				Console.WriteLine("OnInstall: started " + fileName);
			}
		}

        /// <summary>
        /// extraData is the FileStream given as WriteData, and each chunk is appended in the order
        /// it arrives.
        /// </summary>
        int OnInstallWriteData(byte[] buf, int size, int nmemb, object extraData)
        {
            ((FileStream)extraData).Write(buf, 0, buf.Length);
            return size * nmemb;
        }

	}
}
