/*
 * Builds a two-column form of labelled text boxes for an FTP server's URL, user name, password and
 * folder plus a local directory, then fills them from the application settings. Each property
 * reads or writes its box's text directly, so the boxes are the only storage, and nothing here
 * writes back to the settings.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AudioStreamerControls.Properties;
using CommonControls.UserControls;

namespace AudioStreamerControls.UserControls.Network
{
	/// <summary>
	/// The FTP server a custom-firmware streamer fetches its audio files from (URL, user name,
	/// password, folder) and the local directory that server serves. It starts with the values
	/// last saved in the settings.
	/// </summary>
	[ComVisible(false)]
	public class BarixUserControlFtpServer : UserControlBase
	{
		/// <summary>
		/// Filled row by row by addRow in the constructor; the order of the addRow calls is the
		/// order of the rows.
		/// </summary>
		private TableLayoutPanel tableLayoutPanel;
		private TextBox textBoxUrl;
		private TextBox textBoxUserName;
		private TextBox textBoxPassword;
		private TextBox textBoxFolder;
		private TextBox textBoxLocalFtpServerDirectory;

		public BarixUserControlFtpServer()
		{
			// Layout is suspended while the rows are added, so the panel isn't laid out again
			// after every control.
			SuspendLayout();
			tableLayoutPanel = new TableLayoutPanel();
			tableLayoutPanel.Dock = DockStyle.Fill;
			tableLayoutPanel.ColumnCount = 2;
			tableLayoutPanel.AutoSize = true;
			textBoxUrl = addRow("URL", "textBoxUrl");
			textBoxUserName = addRow("User name", "textBoxUserName");
			textBoxPassword = addRow("Password", "textBoxPassword");
			textBoxPassword.UseSystemPasswordChar = true;
			textBoxFolder = addRow("Folder", "textBoxFolder");
			textBoxLocalFtpServerDirectory = addRow("Local FTP server directory", "textBoxLocalFtpServerDirectory");
			PanelMain.Controls.Add(tableLayoutPanel);
			ResumeLayout(false);

			// Runs after every box exists, because each setter writes straight into its box;
			// placed above the addRow calls, these lines would dereference null fields.
			Url = Settings.Default.SettingFtpServerUrl;
			UserName = Settings.Default.SettingFtpServerUserName;
			Password = Settings.Default.SettingFtpServerPassword;
			Folder = Settings.Default.SettingFtpServerFolder;
			LocalFtpServerDirectory = Settings.Default.SettingLocalFtpServerDirectory;
		}

		/// <summary>
		/// Kept out of the Properties window and out of designer-generated code, so the text comes
		/// only from the settings and from later assignments.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Url
		{
			get { return textBoxUrl.Text; }
			set { textBoxUrl.Text = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string UserName
		{
			get { return textBoxUserName.Text; }
			set { textBoxUserName.Text = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Password
		{
			get { return textBoxPassword.Text; }
			set { textBoxPassword.Text = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string Folder
		{
			get { return textBoxFolder.Text; }
			set { textBoxFolder.Text = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string LocalFtpServerDirectory
		{
			get { return textBoxLocalFtpServerDirectory.Text; }
			set { textBoxLocalFtpServerDirectory.Text = value; }
		}

		/// <summary>
		/// Adds a label and then its text box. With two columns, the table fills cells left to
		/// right, so each call puts the label in column 0 and the box in column 1 of the next row.
		/// Returns the box so the caller can keep it in a field.
		/// </summary>
		private TextBox addRow(string text, string name)
		{
			Label label = new Label();
			label.AutoSize = true;
			label.Anchor = AnchorStyles.Left;
			label.Text = text;
			TextBox textBox = new TextBox();
			textBox.Name = name;
			textBox.Dock = DockStyle.Fill;
			tableLayoutPanel.Controls.Add(label);
			tableLayoutPanel.Controls.Add(textBox);
			return textBox;
		}
	}
}
