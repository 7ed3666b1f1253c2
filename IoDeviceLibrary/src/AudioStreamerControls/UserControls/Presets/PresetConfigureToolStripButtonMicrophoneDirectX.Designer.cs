namespace AudioStreamerControls.UserControls.Presets
{
	partial class PresetConfigureToolStripButtonMicrophoneDirectX
	{
		private System.ComponentModel.IContainer components = null;

		#region Component Designer generated code

		private void InitializeComponent()
		{
		}

		#endregion
	}
}
