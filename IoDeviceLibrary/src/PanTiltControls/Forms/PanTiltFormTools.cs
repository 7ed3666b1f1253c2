using System.Windows.Forms;

using PanTiltControls.UserControls;

using PanTiltLibrary.Devices;

namespace PanTiltControls.Forms
{
	/// <summary>
	/// Window with the tools of the pan-tilt device: jog, debug, firmware (advanced flow) and
	/// miscellaneous debug pages.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible( false )]
	public class PanTiltFormTools : Form
	{
		private readonly IPanTiltUserControl[] userControls;

		public PanTiltFormTools()
		{
			Text = "Pan-Tilt Tools";
			userControls = new IPanTiltUserControl[]
			{
				new PanTiltUserControlJog(),
				new MoxaUserControlDebug(),
				new MoxaUserControlAdvancedFlow(),
				new MoxaUserControlDebugMisc()
			};
			string[] titles = { "Jog", "Debug", "Firmware", "Misc" };
			TabControl tabControl = new TabControl { Dock = DockStyle.Fill };
			for ( int i = 0; i < userControls.Length; i++ )
			{
				TabPage page = new TabPage( titles[i] );
				Control control = (Control)userControls[i];
				control.Dock = DockStyle.Fill;
				page.Controls.Add( control );
				tabControl.TabPages.Add( page );
			}
			Controls.Add( tabControl );
		}

		/// <summary>The device the tools work on.</summary>
		public IPanTiltDevice PanTilt
		{
			get { return userControls[0].PanTilt; }
			set
			{
				foreach ( IPanTiltUserControl userControl in userControls )
				{
					userControl.PanTilt = value;
				}
			}
		}
	}
}
