/*
 * Keeps pan and tilt drive current samples in two graph controls; adding a sample does not redraw,
 * only GenerateCharts (the Generate button or a caller) draws both, and Clear empties both.
 */
using System;
using System.Windows.Forms;

using PanTiltControls.UserControls.Graphs;

namespace PanTiltControls.Forms
{
	/// <summary>
	/// Graphs of the pan and tilt drive currents: the samples added while the form is open, drawn
	/// with their figures when Generate is pressed.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible( false )]
	public class FormDriveCurrentGraph : Form
	{
		private readonly UserControlDriveCurrentGraph panGraph;
		private readonly UserControlDriveCurrentGraph tiltGraph;

		public FormDriveCurrentGraph()
		{
			Text = "Drive Current";
			panGraph = new UserControlDriveCurrentGraph { Axis = "Pan", Dock = DockStyle.Top };
			tiltGraph = new UserControlDriveCurrentGraph { Axis = "Tilt", Dock = DockStyle.Fill };
			Button buttonGenerate = new Button { Text = "Generate", Dock = DockStyle.Bottom };
			buttonGenerate.Click += ( sender, e ) => GenerateCharts();
			// The Fill graph is added first because WinForms docks the last-added controls first:
			// the button takes the bottom, the pan graph the top, and the tilt graph the rest.
			Controls.Add( tiltGraph );
			Controls.Add( panGraph );
			Controls.Add( buttonGenerate );
		}

		public UserControlDriveCurrentGraph PanGraph { get { return panGraph; } }

		public UserControlDriveCurrentGraph TiltGraph { get { return tiltGraph; } }

		public void AddPanCurrent( double current, DateTime timeStamp )
		{
			panGraph.AddDriveCurrentData( current, timeStamp );
		}

		public void AddTiltCurrent( double current, DateTime timeStamp )
		{
			tiltGraph.AddDriveCurrentData( current, timeStamp );
		}

		/// <summary>
		/// Draws pan then tilt from all samples added since the last Clear.
		/// </summary>
		public void GenerateCharts()
		{
			panGraph.GenerateChart();
			tiltGraph.GenerateChart();
		}

		public void Clear()
		{
			panGraph.ClearDriveCurrentData();
			tiltGraph.ClearDriveCurrentData();
		}
	}
}
