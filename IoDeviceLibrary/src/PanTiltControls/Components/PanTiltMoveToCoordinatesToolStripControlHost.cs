using System;
using System.Windows.Forms;

using CommonControls.Components.ToolStripControlHosts;

using CommonLibrary.Devices;

using PanTiltControls.UserControls;

using PanTiltLibrary.Devices;

namespace PanTiltControls.Components
{
	/// <summary>
	/// Tool strip item with a pan and a tilt angle box and a Go button that moves the pan-tilt
	/// device to those coordinates. Its tool strip hands it the strip's device.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible( false )]
	public class PanTiltMoveToCoordinatesToolStripControlHost : ToolStripControlHostBase, IPanTiltUserControl
	{
		private readonly NumericUpDown numericUpDownPan;
		private readonly NumericUpDown numericUpDownTilt;
		private readonly Button buttonGo;

		public PanTiltMoveToCoordinatesToolStripControlHost()
		{
			numericUpDownPan = new NumericUpDown { Minimum = -327, Maximum = 327, DecimalPlaces = 1, Width = 60, Name = "numericUpDownPan" };
			numericUpDownTilt = new NumericUpDown { Minimum = -190, Maximum = 190, DecimalPlaces = 1, Width = 60, Name = "numericUpDownTilt" };
			buttonGo = new Button { Text = "Go", AutoSize = true, Name = "buttonGo" };
			buttonGo.Click += ( sender, e ) => goClick();
			Add( new Label { Text = "Pan", AutoSize = true } );
			Add( numericUpDownPan );
			Add( new Label { Text = "Tilt", AutoSize = true } );
			Add( numericUpDownTilt );
			Add( buttonGo );
		}

		/// <summary>The device of the tool strip (DeviceToolStrip hands it on to its items).</summary>
		public ICommunicationsDevice Device { get; set; }

		/// <summary>The device moved: the strip's device, or the pan-tilt head of the unit the strip hands on.</summary>
		public IPanTiltDevice PanTilt
		{
			get { return Device as IPanTiltDevice ?? ( Device as ObneVex.Devices.ITelvotecDevice )?.PanTiltController; }
			set { Device = value; }
		}

		public decimal Pan
		{
			get { return numericUpDownPan.Value; }
			set { numericUpDownPan.Value = value; }
		}

		public decimal Tilt
		{
			get { return numericUpDownTilt.Value; }
			set { numericUpDownTilt.Value = value; }
		}

		/// <summary>The entered angles: pan as X, tilt as Y.</summary>
		public System.Drawing.PointF Coordinate
		{
			get { return new System.Drawing.PointF( (float)Pan, (float)Tilt ); }
			set { Pan = (decimal)value.X; Tilt = (decimal)value.Y; }
		}

		/// <summary>Moves the device to the entered pan and tilt angles.</summary>
		public void MoveToCoordinates()
		{
			if ( PanTilt != null )
			{
				PanTilt.MoveToCoordinates( (float)numericUpDownPan.Value, (float)numericUpDownTilt.Value );
			}
		}

		/// <summary>The panel takes the width of its boxes and Go, whatever size the strip gives it, so none wraps out of view.</summary>
		protected override void OnBoundsChanged()
		{
			Control.Size = Control.PreferredSize;
			base.OnBoundsChanged();
		}

		/// <summary>Go: a move the head refuses (e.g. beyond its soft limits) is shown as an error.</summary>
		private void goClick()
		{
			try
			{
				MoveToCoordinates();
			}
			catch ( Exception exception )
			{
				using ( CommonControls.Forms.MessageDialog dialog = new CommonControls.Forms.MessageDialog( exception.Message, CommonControls.StringResourceManager.Instance.Error, MessageBoxButtons.OK, MessageBoxIcon.Error ) )
				{
					dialog.ShowDialog( Control.FindForm() );
				}
			}
		}
	}
}
