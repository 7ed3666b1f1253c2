/*
 * Lets the user edit the FTP server settings of a streaming device, saves them, sends them to the
 * device, and copies the remote audio file list into a local FTP directory so the device can fetch
 * each file in turn. The OK button closes the form, and OnClosing then saves the settings, calls
 * SetFtpServer, starts a BackgroundWorker and shows a modal progress dialog. The worker copies the
 * files locally, then asks the device to fetch each one and polls its Status.
 * HandleDevicePropertyChanged and RunWorkerCompleted share the dialogProgress and ftpSynchronizer
 * fields to close the progress dialog, cancel the worker or report errors.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.IO;
using System.Text;
using System.Diagnostics;
using CommonLibrary;
using CommonControls.Forms;
using AudioStreamerLibrary;
using AudioStreamerLibrary.Devices;
using AudioStreamerLibrary.Protocol.Barix.Custom;
using AudioStreamerControls.UserControls.Network;
using AudioStreamerControls.Properties;

namespace AudioStreamerControls.Forms
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AudioStreamerFormFtpServer : AudioStreamerDeviceDialog
	{
		#region Fields

		/// <summary>
		/// Prefix used in every trace message from this form.
		/// </summary>
		private const string className = "AudioStreamerFormFtpServer";
		/// <summary>
		/// Progress dialog shown modally by OnClosing. HandleDevicePropertyChanged closes it, and
		/// RunWorkerCompleted or Dispose disposes it.
		/// </summary>
		private DialogProgress dialogProgress;
		/// <summary>
		/// Worker that runs the copy and FTP transfer. It is recreated each time the form closes
		/// with OK and a file list exists.
		/// </summary>
		private BackgroundWorker ftpSynchronizer;

		#endregion

		#region Constructors

		public AudioStreamerFormFtpServer()
		{
			String functionName = "::AudioStreamerFormFtpServer";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + functionName);

			InitializeComponent();
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Checks in order: device gone closes the progress dialog; USB lost during a run cancels
		/// the worker; a busy worker or a download in progress leaves the dialog open; otherwise
		/// the dialog closes once the device reports the entered settings.
		/// </summary>
		protected override void HandleDevicePropertyChanged()
		{
			String functionName = "::HandleDevicePropertyChanged";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + functionName);

			if (CustomBarix == null || CustomBarix.NotConnected)
			{
				if (dialogProgress != null)
				{
					dialogProgress.Close();
				}

				return;
			}

			// Requesting cancellation ends the polling loops in ftpSynchronizer_DoWork at their
			// next CancellationPending check.
			if (!CustomBarix.UsbDeviceConnected)
			{
				if (ftpSynchronizer != null && ftpSynchronizer.IsBusy)
				{
					ftpSynchronizer.CancelAsync();

					return;
				}
			}

			if (ftpSynchronizer != null && ftpSynchronizer.IsBusy)
			{
				return;
			}

			if (CustomBarix.Status == BarixCustomFirmwareStatus.downloading_file)
			{
				return;
			}

			if (dialogProgress == null || !dialogProgress.Visible)
			{
				return;
			}

			// All four values reported by the device must equal the entered ones, so a partial
			// update keeps the dialog open.
			if (CustomBarix.BarixFtpServer.Folder == barixUserControlFtpServer.Folder &&
				CustomBarix.BarixFtpServer.Password == barixUserControlFtpServer.Password &&
				CustomBarix.BarixFtpServer.Url == barixUserControlFtpServer.Url &&
				CustomBarix.BarixFtpServer.UserName == barixUserControlFtpServer.UserName
				)
			{
				dialogProgress.Close();
			}
		}

		/// <summary>
		/// Runs the base handler first, then does nothing unless the form closes with
		/// DialogResult.OK, which only buttonOk_Click sets.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			String functionName = "::OnClosing";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + functionName);

			base.OnClosing(e);

			if (DialogResult != DialogResult.OK)
			{
				return;
			}

			// Settings are saved before being pushed to the device, so they are kept even if the
			// transfer fails.
			Settings.Default.SettingFtpServerFolder = barixUserControlFtpServer.Folder;
			Settings.Default.SettingFtpServerPassword = barixUserControlFtpServer.Password;
			Settings.Default.SettingFtpServerUrl = barixUserControlFtpServer.Url;
			Settings.Default.SettingFtpServerUserName = barixUserControlFtpServer.UserName;
			Settings.Default.SettingLocalFtpServerDirectory = barixUserControlFtpServer.LocalFtpServerDirectory;
			Settings.Default.Save();

			if (dialogProgress != null)
			{
				dialogProgress.Dispose();
			}
	
			// Replaces any earlier progress dialog with a new one for this close.
			dialogProgress = new DialogProgress("Synchronizing FTP Properties...", true, true);

			var transferFileList = AudioStreamerLibrary.DataManager.Instance.SettingAudioFileListRemote;

			// With a null or empty list, only the settings are sent. The dialog then waits for
			// HandleDevicePropertyChanged to close it when the device matches.
			if (transferFileList == null || !(transferFileList.Count > 0))
			{
				CustomBarix.SetFtpServer(barixUserControlFtpServer.Url, barixUserControlFtpServer.UserName, barixUserControlFtpServer.Password, barixUserControlFtpServer.Folder);

				dialogProgress.ShowDialog();

				return;
			}

			CustomBarix.SetFtpServer(barixUserControlFtpServer.Url, barixUserControlFtpServer.UserName, barixUserControlFtpServer.Password, barixUserControlFtpServer.Folder);

			// Any previous worker is disposed before a fresh one with cancellation support is set
			// up.
			if (ftpSynchronizer != null)
			{
				ftpSynchronizer.Dispose();
				ftpSynchronizer = null;
			}

			ftpSynchronizer = new BackgroundWorker();
			ftpSynchronizer.WorkerSupportsCancellation = true;
			ftpSynchronizer.DoWork += new DoWorkEventHandler(ftpSynchronizer_DoWork);
			ftpSynchronizer.RunWorkerCompleted += new RunWorkerCompletedEventHandler(ftpSynchronizer_RunWorkerCompleted);

			// DoWork unpacks these by index and returns without work unless exactly four items are
			// present.
			object[] arg = new object[4];
			// For example, local directory C:\ftp and folder audio give C:\ftp\audio.
			arg[0] = barixUserControlFtpServer.LocalFtpServerDirectory + "\\" + barixUserControlFtpServer.Folder;
			arg[1] = dialogProgress;
			arg[2] = transferFileList;
			arg[3] = CustomBarix;

			ftpSynchronizer.RunWorkerAsync(arg);

			// Blocks OnClosing until the progress dialog closes.
			DialogResult result = dialogProgress.ShowDialog();

			// If the dialog ends with anything but OK while the worker still runs, cancellation is
			// requested and the field is cleared. The worker stops at its next CancellationPending
			// check.
			if (result != DialogResult.OK && ftpSynchronizer != null && ftpSynchronizer.IsBusy)
			{
				// The thread is probably blocked in Status == BarixCustomFirmwareStatus.downloading_file loop.
				// Indicate the ftpSynchronizer thread should quit.

				// from BackgroundWorkerr documentation:
				// When the ReportsProgress, WorkerSupportsCancellation, and CancellationPending properties is
				// used along with the DoWork event handler, Windows Forms applications can interact with a
				// BackgroundWorker while the BackgroundWorker is running.

				// From http://msdn.microsoft.com/en-us/library/system.componentmodel.backgroundworker.cancelasync.aspx:
				// You must write your background operation to explicitly poll the CancellationPending
				// property periodically. If your background operation is in a loop, polling the CancellationPending
				// property lets you break from the loop if it becomes True.

				ftpSynchronizer.CancelAsync();

				ftpSynchronizer.Dispose();
				ftpSynchronizer = null;
			}
		}

		/// <summary>
		/// Prompts for the local FTP directory only when no directory has been saved yet.
		/// </summary>
		protected override void OnShown(EventArgs e)
		{
			String functionName = "::OnShown";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + functionName);

			base.OnShown(e);

			if (!String.IsNullOrEmpty(Settings.Default.SettingLocalFtpServerDirectory)
				)
			{
				return;
			}

			DialogResult result = 
				ShowMessageDialog
				(
					"Please set the local FTP server directory.",
					"Local FTP Server Directory",
					MessageBoxButtons.OK,
					MessageBoxIcon.Asterisk
				);

			// The folder browser starts at the user's Personal folder plus \ftp. The chosen path
			// is saved so later openings skip this prompt.
			folderBrowserDialog.SelectedPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\ftp";
			folderBrowserDialog.ShowDialog();

			barixUserControlFtpServer.LocalFtpServerDirectory = folderBrowserDialog.SelectedPath;

			Settings.Default.SettingLocalFtpServerDirectory = barixUserControlFtpServer.LocalFtpServerDirectory;
			Settings.Default.Save();
		}

		/// <summary>
		/// Win32 call that writes the short form of a path into the buffer and returns its length.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "GetShortPathName", SetLastError=true)]
		private static extern int GetShortPathName(
			 string pathName,
			 StringBuilder shortName,
			 int cbShortName);

		/// <summary>
		/// Runs in two phases: first it copies each listed file into the sync directory under its
		/// short name, then it asks the device to fetch each matching file and waits on its status.
		/// </summary>
		private void ftpSynchronizer_DoWork(object sender, DoWorkEventArgs e)
		{
			String functionName = "::ftpSynchronizer_DoWork";

			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + functionName);
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Start, 256, "FTP transfer process: " + DateTime.Now.ToLongTimeString());

			BackgroundWorker bgw = sender as BackgroundWorker;

			if (bgw == null)
			{
				return;
			}

			var arg = e.Argument as object[];

			if (arg == null || arg.Length != 4)
			{
				return;
			}

			var ftpSynchronizerDirectory = arg[0] as string;
			var dialogProgress = arg[1] as DialogProgress;
			var transferFileList = arg[2] as StringCollection;
			var customBarix = arg[3] as IBarixControllerCustomTelvotecFirmware;

			var ftpServerFileNameList = new List<string>();
			var displayFileNameList = new List<string>();

			try
			{
				// Creates the sync directory if it is missing; an existing directory is left as
				// is.
				Directory.CreateDirectory(ftpSynchronizerDirectory);

				foreach (string transferFile in transferFileList)
				{
					if (bgw.CancellationPending)
					{
						break;
					}

					StringBuilder sb = new StringBuilder(300);

					// If the call fails, sb stays empty and the long file name is used as is.
					int NoOfCharCopied = GetShortPathName(transferFile, sb, 300);

					var fn = Path.GetFileName(transferFile);
					var sfn = fn;

					if (sb.Length > 0)
					{
						// The short name, an 8.3 form such as LONGAU~1.MP3 where the volume
						// provides one, is the name the device is asked to fetch.
						sfn = Path.GetFileName(sb.ToString());
					}

					var localFilePath = ftpSynchronizerDirectory;

					// Makes sure exactly one separator sits between directory and file name.
					if (localFilePath[localFilePath.Length - 1] != '\\')
					{
						localFilePath += "\\";
					}

					localFilePath += sfn;

					// A file already inside the sync directory is not copied again but is still
					// recorded. For example, C:\ftp\audio\A.MP3 with sync directory C:\ftp\audio
					// matches here.
					if (localFilePath == transferFile ||
						String.Equals(Path.GetFullPath(localFilePath), Path.GetFullPath(Path.Combine(Path.GetDirectoryName(transferFile), sfn)), StringComparison.OrdinalIgnoreCase))
					{
						ftpServerFileNameList.Add(sfn);
						displayFileNameList.Add(fn);

						continue;
					}

					dialogProgress.UpdateText("Copying file (local): " + fn);

					System.Threading.Thread.Sleep(100);

					// File.Copy without overwrite throws if the target exists, so any stale copy
					// is deleted first.
					if (File.Exists(localFilePath))
					{
						Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + functionName + ": deleting " + localFilePath);

						File.Delete(localFilePath);
					}

					Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + functionName + ": copying " + localFilePath);

					File.Copy(transferFile, localFilePath);

					ftpServerFileNameList.Add(sfn);
					displayFileNameList.Add(fn);
				}


				// Walks the directory rather than the list, so only files whose names were
				// recorded above are sent. Any other file is skipped.
				string[] fileEntries = Directory.GetFiles(ftpSynchronizerDirectory);

				foreach (var entry in fileEntries)
				{
					if (bgw.CancellationPending)
					{
						break;
					}

					var f = System.IO.Path.GetFileName(entry);

					// IndexOf compares case-sensitively, and the index also selects the long name
					// shown to the user.
					int ndx = ftpServerFileNameList.IndexOf(f);

					if (ndx < 0)
					{
						Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + functionName + ": skipping " + entry);

						continue;
					}

					Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Start, 256, "FTP file transfer: " + entry + ", " + DateTime.Now.ToLongTimeString());

					// Asks the device to fetch this file by name from the FTP server.
					customBarix.Update(f);

					if (ndx < displayFileNameList.Count)
					{
						dialogProgress.UpdateText("Transfering file (FTP): " + displayFileNameList[ndx]);
					}

					// Waits up to 200 × 50 ms = 10 s for the device to enter downloading_file.
					int cycles = 0;
					while (customBarix.Status != BarixCustomFirmwareStatus.downloading_file && cycles < 200 && !bgw.CancellationPending)
					{
						Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + functionName + ": " + customBarix.Status.ToString());

						System.Threading.Thread.Sleep(50);

						++cycles;
					}

					if (cycles >= 200)
					{
						Debugging.TRACE_EVENT(TraceEventType.Warning, 4, className + functionName + ": Barix did not enter downloading_file state for 10 seconds.");
					}

					// Sleeps at least once, then polls every second until the device leaves
					// downloading_file or cancellation is requested.
					do
					{
						// Wait for the file to be FTP transferred.

						System.Threading.Thread.Sleep(1000);
					}
					while (customBarix.Status == BarixCustomFirmwareStatus.downloading_file && !bgw.CancellationPending);

					Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Stop, 512, "FTP file transfer: " + entry + ", " + DateTime.Now.ToLongTimeString());
				}
			}
			catch (Exception x)
			{
				// Rethrown so the BackgroundWorker passes it to RunWorkerCompleted as e.Error.
				throw x;
			}
		}

		/// <summary>
		/// Disposes and clears the shared progress dialog, shows any error raised in DoWork, and
		/// traces the end of the transfer.
		/// </summary>
		private void ftpSynchronizer_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			String functionName = "::ftpSynchronizer_RunWorkerCompleted";
			
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + functionName);

			if (dialogProgress != null)
			{
				dialogProgress.Dispose();

				dialogProgress = null;
			}

			if (e.Error != null && e.Error != null)
			{
				Exception exception = e.Error;

				Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Stop, 512, "FTP transfer error: " + exception.ToString());

				ShowErrorDialog(exception.Message);
			}

			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Stop, 512, "FTP transfer process: " + DateTime.Now.ToLongTimeString());
		}

		/// <summary>
		/// Setting OK here is what lets OnClosing save and transfer. The Cancel button gets
		/// DialogResult.Cancel from the designer and skips all of that.
		/// </summary>
		private void buttonOk_Click(object sender, EventArgs e)
		{
			String functionName = "::buttonOk_Click";
			Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + functionName);

			DialogResult = DialogResult.OK;

			Close();
		}

		#endregion

		#region Protected

		/// <summary>
		/// Returns null when the device is not a BarixStreamingDevice or its controller lacks this
		/// interface.
		/// </summary>
		protected IBarixControllerCustomTelvotecFirmware CustomBarix
		{
			get
			{
				BarixStreamingDevice barixStreamingDevice = AudioStreamer as BarixStreamingDevice;
				if (barixStreamingDevice == null)
				{
					return null;
				}

				return barixStreamingDevice.AudioController as IBarixControllerCustomTelvotecFirmware;
			}
		}

		#endregion

        #region Component Designer generated code

        /// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			// Besides the designer components, also disposes the worker and the progress dialog
			// and clears both fields.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);

			if (ftpSynchronizer != null)
			{
				ftpSynchronizer.Dispose();

				ftpSynchronizer = null;
			}

			if (dialogProgress != null)
			{
				dialogProgress.Dispose();

				dialogProgress = null;
			}
		}

		private void InitializeComponent()
        {
            this.barixUserControlFtpServer = new AudioStreamerControls.UserControls.Network.BarixUserControlFtpServer();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOk = new System.Windows.Forms.Button();
            this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.PanelMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // PanelMain
            // 
            this.PanelMain.Controls.Add(this.buttonOk);
            this.PanelMain.Controls.Add(this.buttonCancel);
            this.PanelMain.Controls.Add(this.barixUserControlFtpServer);
            this.PanelMain.Size = new System.Drawing.Size(406, 126);
            // 
            // barixUserControlFtpServer
            // 
            this.barixUserControlFtpServer.AutoSize = true;
            this.barixUserControlFtpServer.BackColor = System.Drawing.Color.Transparent;
            this.barixUserControlFtpServer.Dock = System.Windows.Forms.DockStyle.Top;
            this.barixUserControlFtpServer.Location = new System.Drawing.Point(0, 0);
            this.barixUserControlFtpServer.Margin = new System.Windows.Forms.Padding(1);
            this.barixUserControlFtpServer.MinimumSize = new System.Drawing.Size(226, 109);
            this.barixUserControlFtpServer.Name = "barixUserControlFtpServer";
            this.barixUserControlFtpServer.Size = new System.Drawing.Size(406, 109);
            this.barixUserControlFtpServer.TabIndex = 0;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(319, 91);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = CommonControls.StringResourceManager.Instance.Cancel;
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonOk
            // 
            this.buttonOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOk.Location = new System.Drawing.Point(238, 91);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(75, 23);
            this.buttonOk.TabIndex = 2;
            this.buttonOk.Text = CommonControls.StringResourceManager.Instance.OK;
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // AudioStreamerFormFtpServer
            // 
            this.AcceptButton = this.buttonOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(406, 126);
            this.Name = "AudioStreamerFormFtpServer";
            this.PanelMain.ResumeLayout(false);
            this.PanelMain.PerformLayout();
            this.ResumeLayout(false);

		}

        #endregion

        private Button buttonCancel;
		private Button buttonOk;
		private FolderBrowserDialog folderBrowserDialog;
		/// <summary>
		/// Holds the entered URL, user name, password, folder and local FTP directory that
		/// OnClosing reads.
		/// </summary>
		private BarixUserControlFtpServer barixUserControlFtpServer;
    }
}
