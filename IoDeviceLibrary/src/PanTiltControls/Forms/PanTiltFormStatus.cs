using System.Windows.Forms;

using PanTiltControls.UserControls;

using PanTiltLibrary.Devices;

namespace PanTiltControls.Forms
{
	/// <summary>
	/// Window with the status control of the pan-tilt device.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible( false )]
	public class PanTiltFormStatus : Form
	{
		private readonly PanTiltUserControlStatus panTiltUserControlStatus;

		public PanTiltFormStatus()
		{
			Text = "Pan-Tilt Status";
			panTiltUserControlStatus = new PanTiltUserControlStatus { Dock = DockStyle.Fill };
			Controls.Add( panTiltUserControlStatus );
		}

		/// <summary>The device whose status is shown.</summary>
		public IPanTiltDevice PanTilt
		{
			get { return panTiltUserControlStatus.PanTilt; }
			set { panTiltUserControlStatus.PanTilt = value; }
		}
	}
}
