/*
 * Starts the pan, tilt or combined limit search on the device, but only if it is a MoxaDevice: any
 * other device leaves Moxa null, so the buttons do nothing and PanTilt reads back null. The status
 * label follows LimitsTestStatus through PropertyChanged.
 */
using System.Windows.Forms;

using PanTiltLibrary.Devices;

namespace PanTiltControls.Forms
{
	/// <summary>
	/// Starts the limit switch test of the pan-tilt head: it drives the chosen axes to their limit
	/// switches. The test status shows while the dialog is open.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible( false )]
	public class PanTiltFormFindLimits : Form
	{
		private readonly Label labelStatus;

		public PanTiltFormFindLimits()
		{
			Text = "Find Limit Switches";
			FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown };
			Button buttonPan = new Button { Text = "Find pan limits", AutoSize = true };
			Button buttonTilt = new Button { Text = "Find tilt limits", AutoSize = true };
			Button buttonBoth = new Button { Text = "Find pan and tilt limits", AutoSize = true };
			labelStatus = new Label { AutoSize = true };
			buttonPan.Click += ( sender, e ) => { if ( Moxa != null ) Moxa.FindPanLimits(); };
			buttonTilt.Click += ( sender, e ) => { if ( Moxa != null ) Moxa.FindTiltLimit(); };
			buttonBoth.Click += ( sender, e ) => { if ( Moxa != null ) Moxa.FindPanAndTiltLimits(); };
			panel.Controls.AddRange( new Control[] { buttonPan, buttonTilt, buttonBoth, labelStatus } );
			Controls.Add( panel );
		}

		/// <summary>The device whose limit switches are found.</summary>
		public IPanTiltDevice PanTilt
		{
			get { return Moxa; }
			set
			{
				// The old device is unsubscribed first; otherwise it would keep updating this
				// label and holding a reference to the form.
				if ( Moxa != null )
				{
					Moxa.PropertyChanged -= moxa_PropertyChanged;
				}
				Moxa = value as MoxaDevice;
				if ( Moxa != null )
				{
					Moxa.PropertyChanged += moxa_PropertyChanged;
					// Shows the current status at once instead of waiting for the next change;
					// setting null leaves the old text.
					labelStatus.Text = Moxa.LimitsTestStatus.ToString();
				}
			}
		}

		private MoxaDevice Moxa { get; set; }

		protected override void OnFormClosed( FormClosedEventArgs e )
		{
			// Setting null unsubscribes from the device when the form closes.
			PanTilt = null;
			base.OnFormClosed( e );
		}

		private void moxa_PropertyChanged( object sender, System.ComponentModel.PropertyChangedEventArgs e )
		{
			// The device may raise the event on another thread, so the update is marshalled with
			// BeginInvoke, which needs a window handle; Moxa is rechecked inside because it may be
			// cleared before the update runs.
			if ( e.PropertyName == "LimitsTestStatus" && IsHandleCreated )
			{
				BeginInvoke( new MethodInvoker( () => labelStatus.Text = Moxa == null ? string.Empty : Moxa.LimitsTestStatus.ToString() ) );
			}
		}
	}
}
