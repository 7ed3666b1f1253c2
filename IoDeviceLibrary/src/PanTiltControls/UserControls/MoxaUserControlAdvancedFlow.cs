/*
 * Provides a Windows Forms control that shows a Moxa device's serial number and firmware revision
 * and offers buttons to start a firmware update and to open a telnet session to the device. When
 * device properties change, the overridden handler disables the control unless a Moxa device is
 * present and connected, and otherwise refreshes the read-only text boxes. The telnet button
 * starts one telnet process aimed at the device's remote IP address and keeps it in a field. A
 * later click brings that process's window forward instead of starting another. The process's
 * Exited event and Dispose both clear the field, so the next click can start a fresh session.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;
using CommonLibrary;

using Moxa = PanTiltLibrary.Devices.MoxaDevice;

/// <summary>
/// Namespace for Pan/Tilt User Controls.
/// </summary>
namespace PanTiltControls.UserControls
{
	/************************************************************************//**
	* @brief	Moxa Control User Control for Device.
	* 
	* Note: This class implements a User Control that provides a view
	* and control for updating Moxa with file:
	* - Provide view of Moxa serial number and firmware version
	* - Provide firmware update of Moxa
	* - Provide shortcut to telnet session with Moxa
	********************************************************************************/
	[ComVisible(false)]
	public class MoxaUserControlAdvancedFlow : PanTiltUserControl
	{
		 // global textual identifier for trace events
		private const string className = "MoxaUserControlAdvancedFlow";

		/// <summary>
		/// Null means no session is tracked, so a Telnet click starts a new process; non-null makes
		/// a click focus the existing window.
		/// </summary>
		private Process telnetProcess;

		#region New Controls

		private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel;
		private System.Windows.Forms.Panel panelSerialNumber;
		private System.Windows.Forms.TextBox textBoxSerialNumber;
		private System.Windows.Forms.Label labelSerialNumber;
		private System.Windows.Forms.Panel panelVersion;
		private System.Windows.Forms.Label labelVersion;
		private System.Windows.Forms.TextBox textBoxVersion;
		private System.Windows.Forms.Button buttonUpdate;
		private System.Windows.Forms.Panel panelTelnet;
		private System.Windows.Forms.Button buttonTelnet;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;

		#endregion New Controls

		// pinvoke windows

		[DllImport("user32.dll")]
		static extern bool SetForegroundWindow(IntPtr hWnd);

		// Properties

		/// <summary>
		/// Accessor for associated Moxa.
		/// </summary>
		protected Moxa Moxa { get { return this.Device as Moxa; } }

		// View Elements

		private System.ComponentModel.IContainer components = null;

		/********************************************************************//**
		* @brief	Constructor.
		* @return	Nothing.
		*
		* This constructor initializes the graphical interface of the
		* MoxaUserControlAdvancedFlow and establishes an event handler for 
		* changes to the associated MoxaDevice.
		***********************************************************************/
		public MoxaUserControlAdvancedFlow()
		{
			// The class name and method name are joined so that trace output identifies where each
			// event came from.
			string fun = className + "::MoxaUserControlAdvancedFlow";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE.TRACE_UI_VERBOSE, 
				fun);

			// Builds the child controls, which the handlers below read and write.
			InitializeComponent();

			// initialize the telnet process object
			telnetProcess = null;
		}

		/********************************************************************//**
		* @brief	Update Controls when associated device changes.
		* @return	Nothing.
		*
		* This method is an event handler invoked upon every change to the
		* associated moxa instance.  If Moxa is null or not connected, it
		* disables itself. Otherwise, it enables itself and updates the view
		* elements.
		***********************************************************************/
		protected override void HandleDevicePropertyChanged(string propertyName)
		{
			string fun = className + "::HandleDevicePropertyChanged";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE.TRACE_UI_VERBOSE, 
				fun);

			// The Moxa property casts Device with 'as', so a device of another type also reads as
			// null and leaves the control disabled.
			if (Moxa == null || Moxa.ConnectionState != 
				CommonLibrary.Devices.ConnectionStateType.Connected) {
				Disable();
				return;
			}

			Enable();

			// The telnet button is switched on in its own call, after the general Enable().
			SetControlEnableState(buttonTelnet, true);
			// Values are copied again on every property change, so the boxes always show the
			// device's latest reported values.
			textBoxSerialNumber.Text = Moxa.SerialNumber;
			textBoxVersion.Text = Moxa.FirmwareRevision;
		}

		private void disposeTelnetProcess()
		{
			string fun = className + "::disposeTelnetProcess";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE.TRACE_UI_VERBOSE,
				fun);

			// Runs from Exited, from a failed start and from Dispose; once the field is null,
			// later calls do nothing.
			if (telnetProcess != null) {
				// terminate telnet process
				telnetProcess.Dispose();
				// Clearing the field lets the next Telnet click start a new process.
				telnetProcess = null;
				Debugging.TRACE_EVENT(TraceEventType.Stop, 512, 
					fun + ": telnet stopped");
			}
		}

		/********************************************************************//**
		* @brief	Handle event when Update button is clicked.
		*
		* @return	Nothing.
		***********************************************************************/
		private void buttonUpdate_Click(object sender, EventArgs e)
		{
			string fun = className + "::buttonUpdate_Click";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE.TRACE_UI_VERBOSE, 
				fun);

			if (Moxa == null) {
				Debugging.TRACE_EVENT(TraceEventType.Warning, 
					4, fun + ": Moxa == null");
				return;
			}
			// FindForm returns null if this control is not placed on a form.
			Moxa.UpdateFirmware(this.FindForm());
		}

		/********************************************************************//**
		* @brief	Handle event when Telnet button is clicked: launch telnet
		*			process, or switch to the running one.
		*
		* @return	Nothing.
		***********************************************************************/
		private void buttonTelnet_Click(object sender, EventArgs e)
		{
			string fun = className + "::buttonTelnet_Click";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE.TRACE_UI_VERBOSE, 
				fun);

			// Clicks are ignored unless the device is present and connected.
			if (Moxa == null || Moxa.ConnectionState != 
				CommonLibrary.Devices.ConnectionStateType.Connected)
				return;

			// With no tracked process a new one is launched; otherwise the existing window is
			// brought to the foreground.
			if (telnetProcess == null) {
				// On 64-bit Windows, a 32-bit process that asks for System32 is redirected to
				// SysWOW64. Sysnative lets it reach the real System32.
				string path = @"C:\windows\sysnative\telnet.exe";
				if (!File.Exists(path)) {
					// If that file is absent, the bare name is passed and the system's normal
					// search locates the program.
					path = @"telnet.exe";
				}
				try {
					ProcessStartInfo odbcProcessStartInfo = 
						new ProcessStartInfo();
					string address = Moxa.RemoteIpAddress;
					odbcProcessStartInfo.Arguments = string.IsNullOrEmpty(address) ?
						address : "\"" + address.Replace("\"", "") + "\"";
					odbcProcessStartInfo.FileName = path;
					telnetProcess = new Process();
					// Exited is raised only when EnableRaisingEvents is true.
					telnetProcess.EnableRaisingEvents = true;
					telnetProcess.StartInfo = odbcProcessStartInfo;
					// The handler is attached before Start so that a process which exits at once
					// still clears the field.
					telnetProcess.Exited += 
						new EventHandler(telnetProcess_Exited);
					telnetProcess.Start();
					Debugging.TRACE_EVENT(TraceEventType.Start, 
						256, fun + ": telnet started");
				} catch (Exception ex) {
					Debugging.TRACE_EVENT(TraceEventType.Error, 
						2, fun + ": " + ex.ToString());
					// Clears a process object that failed to start, so the next click tries again
					// instead of focusing a window that does not exist.
					disposeTelnetProcess();
				}
			} else {
				// switch to telnet dialog
				SetForegroundWindow(telnetProcess.MainWindowHandle);
			}
		}

		private void telnetProcess_Exited(object sender, EventArgs e)
		{
			string fun = className + "::telnetProcess_Exited";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TRACE.TRACE_UI_VERBOSE, 
				fun);
			// Once the session ends, the next Telnet click starts a new one.
			disposeTelnetProcess();
		}

		/********************************************************************//**
		* @brief	Implements dispose pattern for object cleanup.
		* @param[in]	True on dispose, false otherwise.
		* @return	Nothing.
		***********************************************************************/
		protected override void Dispose(bool disposing)
		{
			// component cleanup
			if (disposing && (components != null)) {
				// Designer components are released only on an explicit dispose. The telnet process
				// below is released on both paths, after base cleanup.
				components.Dispose();
			}

			// base class cleanup
			base.Dispose(disposing);

			// control local cleanup
			disposeTelnetProcess();
		}

		/********************************************************************//**
		* @brief	Initialize Controls.
		* @return	Nothing.
		*
		* This method instantiates visual elements, registers them with their
		* container, and sets their persistent properties.
		***********************************************************************/
		private void InitializeComponent()
		{
			this.flowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
			this.panelSerialNumber = new System.Windows.Forms.Panel();
			this.textBoxSerialNumber = new System.Windows.Forms.TextBox();
			this.labelSerialNumber = new System.Windows.Forms.Label();
			this.panelVersion = new System.Windows.Forms.Panel();
			this.buttonUpdate = new System.Windows.Forms.Button();
			this.labelVersion = new System.Windows.Forms.Label();
			this.textBoxVersion = new System.Windows.Forms.TextBox();
			this.panelTelnet = new System.Windows.Forms.Panel();
			this.buttonTelnet = new System.Windows.Forms.Button();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.PanelMain.SuspendLayout();
			this.flowLayoutPanel.SuspendLayout();
			this.panelSerialNumber.SuspendLayout();
			this.panelVersion.SuspendLayout();
			this.panelTelnet.SuspendLayout();
			this.SuspendLayout();
			// 
			// PanelMain
			// 
			this.PanelMain.Controls.Add(this.flowLayoutPanel);
			this.PanelMain.Size = new System.Drawing.Size(568, 32);
			this.PanelMain.TabIndex = 0;
			// 
			// flowLayoutPanel
			// 
			this.flowLayoutPanel.Controls.Add(this.panelSerialNumber);
			this.flowLayoutPanel.Controls.Add(this.panelVersion);
			this.flowLayoutPanel.Controls.Add(this.panelTelnet);
			this.flowLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.flowLayoutPanel.Location = new System.Drawing.Point(0, 0);
			this.flowLayoutPanel.Name = "flowLayoutPanel";
			this.flowLayoutPanel.Size = new System.Drawing.Size(568, 32);
			this.flowLayoutPanel.TabIndex = 0;
			// 
			// panelSerialNumber
			// 
			this.panelSerialNumber.Controls.Add(this.textBoxSerialNumber);
			this.panelSerialNumber.Controls.Add(this.labelSerialNumber);
			this.panelSerialNumber.Location = new System.Drawing.Point(3, 3);
			this.panelSerialNumber.Name = "panelSerialNumber";
			this.panelSerialNumber.Size = new System.Drawing.Size(217, 26);
			this.panelSerialNumber.TabIndex = 1;
			// 
			// textBoxSerialNumber
			// 
			this.textBoxSerialNumber.Location = new System.Drawing.Point(85, 3);
			this.textBoxSerialNumber.Name = "textBoxSerialNumber";
			this.textBoxSerialNumber.ReadOnly = true;
			this.textBoxSerialNumber.Size = new System.Drawing.Size(128, 20);
			this.textBoxSerialNumber.TabIndex = 1;
			this.textBoxSerialNumber.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			// 
			// labelSerialNumber
			// 
			this.labelSerialNumber.AutoSize = true;
			this.labelSerialNumber.Location = new System.Drawing.Point(3, 6);
			this.labelSerialNumber.Name = "labelSerialNumber";
			this.labelSerialNumber.Size = new System.Drawing.Size(76, 13);
			this.labelSerialNumber.TabIndex = 0;
			this.labelSerialNumber.Text = 
			       CommonControls.StringResourceManager.Instance.SerialNumber + " ";
            // 
            // panelVersion
            // 
            this.panelVersion.Controls.Add(this.buttonUpdate);
            this.panelVersion.Controls.Add(this.labelVersion);
            this.panelVersion.Controls.Add(this.textBoxVersion);
            this.panelVersion.Location = new System.Drawing.Point(226, 3);
            this.panelVersion.Name = "panelVersion";
            this.panelVersion.Size = new System.Drawing.Size(258, 26);
            this.panelVersion.TabIndex = 2;
            // 
            // buttonUpdate
            // 
            this.buttonUpdate.Location = new System.Drawing.Point(189, 1);
            this.buttonUpdate.Name = "buttonUpdate";
            this.buttonUpdate.Size = new System.Drawing.Size(67, 23);
            this.buttonUpdate.TabIndex = 2;
            this.buttonUpdate.Text = 
                CommonControls.StringResourceManager.Instance.Update;
            this.buttonUpdate.UseVisualStyleBackColor = true;
            this.buttonUpdate.Click += 
                new System.EventHandler(this.buttonUpdate_Click);
            // 
            // labelVersion
            // 
            this.labelVersion.AutoSize = true;
            this.labelVersion.Location = new System.Drawing.Point(4, 6);
            this.labelVersion.Name = "labelVersion";
            this.labelVersion.Size = new System.Drawing.Size(45, 13);
            this.labelVersion.TabIndex = 0;
            this.labelVersion.Text = 
                CommonControls.StringResourceManager.Instance.Version + " ";
            // 
            // textBoxVersion
            // 
            this.textBoxVersion.Location = new System.Drawing.Point(55, 3);
            this.textBoxVersion.Name = "textBoxVersion";
            this.textBoxVersion.ReadOnly = true;
            this.textBoxVersion.Size = new System.Drawing.Size(128, 20);
            this.textBoxVersion.TabIndex = 1;
            this.textBoxVersion.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // panelTelnet
            // 
            this.panelTelnet.Controls.Add(this.buttonTelnet);
            this.panelTelnet.Location = new System.Drawing.Point(490, 3);
            this.panelTelnet.Name = "panelTelnet";
            this.panelTelnet.Size = new System.Drawing.Size(75, 26);
            this.panelTelnet.TabIndex = 3;
            // 
            // buttonTelnet
            // 
            this.buttonTelnet.Location = new System.Drawing.Point(3, 1);
            this.buttonTelnet.Name = "buttonTelnet";
            this.buttonTelnet.Size = new System.Drawing.Size(67, 23);
            this.buttonTelnet.TabIndex = 0;
            this.buttonTelnet.Text = 
                CommonControls.StringResourceManager.Instance.Telnet;
            this.buttonTelnet.UseVisualStyleBackColor = true;
            this.buttonTelnet.Click += new System.EventHandler(this.buttonTelnet_Click);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // MoxaUserControlAdvancedFlow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Name = className;
            this.Size = new System.Drawing.Size(568, 32);
            this.PanelMain.ResumeLayout(false);
            this.flowLayoutPanel.ResumeLayout(false);
            this.panelSerialNumber.ResumeLayout(false);
            this.panelSerialNumber.PerformLayout();
            this.panelVersion.ResumeLayout(false);
            this.panelVersion.PerformLayout();
            this.panelTelnet.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
