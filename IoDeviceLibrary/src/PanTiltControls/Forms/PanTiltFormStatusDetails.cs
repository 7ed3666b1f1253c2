/*
 * Shows a pan-tilt device's error status, machine status and both drives' detail status in a
 * read-only text box, rewritten whenever the device raises PropertyChanged. Setting PanTilt moves
 * the handler from the old device to the new one and redraws at once, and closing the form clears
 * it so the device no longer holds this form's handler.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using PanTiltLibrary.Devices;

namespace PanTiltControls.Forms
{
	/// <summary>
	/// Shows the detailed status of the pan-tilt device: error status, machine status and the
	/// detail status of both drives, refreshed as they change.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible( false )]
	public class PanTiltFormStatusDetails : Form
	{
		private readonly TextBox textBoxDetails;
		private IPanTiltDevice panTilt;

		public PanTiltFormStatusDetails()
		{
			Text = "Pan-Tilt Status Details";
			textBoxDetails = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both };
			Controls.Add( textBoxDetails );
		}

		/// <summary>The device whose status is shown.</summary>
		public IPanTiltDevice PanTilt
		{
			get { return panTilt; }
			set
			{
				if ( panTilt != null )
				{
					// Unhooking first stops a replaced device from still rewriting this form.
					panTilt.PropertyChanged -= panTilt_PropertyChanged;
				}
				panTilt = value;
				if ( panTilt != null )
				{
					panTilt.PropertyChanged += panTilt_PropertyChanged;
				}
				updateDetails();
			}
		}

		/// <summary>The details shown, one a line.</summary>
		public string Details
		{
			get { return textBoxDetails.Text; }
		}

		protected override void OnFormClosed( FormClosedEventArgs e )
		{
			// Going through the setter unsubscribes and empties the text.
			PanTilt = null;
			base.OnFormClosed( e );
		}

		private void panTilt_PropertyChanged( object sender, PropertyChangedEventArgs e )
		{
			if ( InvokeRequired )
			{
				// BeginInvoke needs a window handle, so a change raised before one exists is
				// dropped, and the next change or PanTilt set redraws.
				if ( IsHandleCreated )
				{
					BeginInvoke( new MethodInvoker( updateDetails ) );
				}
				return;
			}
			updateDetails();
		}

		private void updateDetails()
		{
			if ( panTilt == null )
			{
				textBoxDetails.Text = string.Empty;
				return;
			}
			textBoxDetails.Text = "Error status: " + panTilt.ErrorStatus + Environment.NewLine +
								  "Machine status: " + panTilt.MachineStatus + Environment.NewLine +
								  "Pan drive: " + panTilt.PanDriveDetailStatus + Environment.NewLine +
								  "Tilt drive: " + panTilt.TiltDriveDetailStatus;
		}
	}
}
