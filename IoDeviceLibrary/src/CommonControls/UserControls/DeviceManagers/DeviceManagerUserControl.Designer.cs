namespace CommonControls.UserControls.DeviceManagers
{
	partial class DeviceManagerUserControl
    {
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// PanelMain
			// 
			this.PanelMain.AutoScroll = true;
			this.PanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.PanelMain.Size = new System.Drawing.Size(350, 276);
			// 
			// DeviceManagerUserControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.Transparent;
			this.Name = "DeviceManagerUserControl";
			this.Size = new System.Drawing.Size(350, 276);
			this.ResumeLayout(false);

		}

		#endregion
    }
}
