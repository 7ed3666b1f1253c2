using System;
using System.Diagnostics;
using System.Windows.Forms;
using CommonLibrary;
using IoDeviceLibrary.Devices;
using IoDeviceLibrary.Protocol.Lantronix;

namespace IoDeviceControls.Forms
{
	/// <summary>
	/// Edits the serial port channels of a serial port server: a channel is chosen, a copy of its
	/// settings is edited in the grid, and OK sends the copy to the server with
	/// ChangeChannelSetup; Cancel closes without a change.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class SerialPortServerDialogPortSettings : Form
	{
		private const string className = "SerialPortServerDialogPortSettings";

		private readonly ComboBox comboBoxChannel = new ComboBox();
		private readonly PropertyGrid propertyGridChannel = new PropertyGrid();
		private readonly Button buttonOk = new Button();
		private readonly Button buttonCancel = new Button();
		private ISerialPortServerDevice serialPortServer;
		private SerialPortChannel editedChannel;

		public SerialPortServerDialogPortSettings()
		{
			string methodName = "::SerialPortServerDialogPortSettings";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

			Text = "Serial Port Settings";
			ClientSize = new System.Drawing.Size(360, 420);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;

			comboBoxChannel.DropDownStyle = ComboBoxStyle.DropDownList;
			comboBoxChannel.SetBounds(12, 12, 336, 21);
			comboBoxChannel.SelectedIndexChanged += (sender, e) => showChannel();

			propertyGridChannel.SetBounds(12, 42, 336, 330);
			propertyGridChannel.ToolbarVisible = false;

			buttonOk.Text = "OK";
			buttonOk.SetBounds(192, 384, 75, 23);
			buttonOk.Click += buttonOk_Click;

			buttonCancel.Text = "Cancel";
			buttonCancel.SetBounds(273, 384, 75, 23);
			buttonCancel.Click += (sender, e) => Close();

			AcceptButton = buttonOk;
			CancelButton = buttonCancel;
			Controls.AddRange(new Control[] { comboBoxChannel, propertyGridChannel, buttonOk, buttonCancel });
		}

		/// <summary>
		/// The server whose channels are edited; setting it lists its channels.
		/// </summary>
		public ISerialPortServerDevice SerialPortServer
		{
			get { return serialPortServer; }
			set
			{
				serialPortServer = value;
				comboBoxChannel.Items.Clear();
				if (serialPortServer != null && serialPortServer.SerialPortChannel != null)
				{
					for (int i = 0; i < serialPortServer.SerialPortChannel.Count; i++)
					{
						comboBoxChannel.Items.Add("Channel " + (i + 1));
					}
				}
				if (comboBoxChannel.Items.Count > 0)
				{
					comboBoxChannel.SelectedIndex = 0;
				}
				else
				{
					showChannel();
				}
			}
		}

		private void showChannel()
		{
			int index = comboBoxChannel.SelectedIndex;
			editedChannel = (serialPortServer == null || index < 0) ? null : new SerialPortChannel(serialPortServer.SerialPortChannel[index]);
			propertyGridChannel.SelectedObject = editedChannel;
			buttonOk.Enabled = (editedChannel != null);
		}

		private void buttonOk_Click(object sender, EventArgs e)
		{
			string methodName = "::buttonOk_Click";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);

			if (serialPortServer != null && editedChannel != null)
			{
				// Channels are numbered from 1 in the server's setup menu.
				serialPortServer.ChangeChannelSetup(comboBoxChannel.SelectedIndex + 1, editedChannel);
			}
			Close();
		}
	}
}
