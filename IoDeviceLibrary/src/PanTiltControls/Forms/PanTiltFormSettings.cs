using System.Windows.Forms;

using PanTiltLibrary.Devices;

namespace PanTiltControls.Forms
{
	/// <summary>
	/// Shows the settings of the pan-tilt device (its properties; the writable ones can be changed
	/// here).
	/// </summary>
	[System.Runtime.InteropServices.ComVisible( false )]
	public class PanTiltFormSettings : Form
	{
		private readonly PropertyGrid propertyGridSettings;

		public PanTiltFormSettings()
		{
			Text = "Pan-Tilt Settings";
			propertyGridSettings = new PropertyGrid { Dock = DockStyle.Fill };
			Controls.Add( propertyGridSettings );
		}

		/// <summary>The device whose settings are shown.</summary>
		public IPanTiltDevice PanTilt
		{
			get { return propertyGridSettings.SelectedObject as IPanTiltDevice; }
			set { propertyGridSettings.SelectedObject = value; }
		}
	}
}
