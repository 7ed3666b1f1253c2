/*
 * Keeps pan and tilt drive health samples, each with its sine, cosine and fault values, in two
 * graph controls; samples build up unseen until GenerateCharts draws both, and Clear empties both.
 */
using System;
using System.Windows.Forms;

using PanTiltControls.UserControls.Graphs;

namespace PanTiltControls.Forms
{
	/// <summary>
	/// Graphs of the pan and tilt drive (encoder) health: the samples added while the form is
	/// open, drawn with their figures when Generate is pressed.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible( false )]
	public class FormDriveHealthGraph : Form
	{
		private readonly UserControlDriveHealthGraph panGraph;
		private readonly UserControlDriveHealthGraph tiltGraph;

		public FormDriveHealthGraph()
		{
			Text = "Drive Health";
			panGraph = new UserControlDriveHealthGraph { Axis = "Pan", Dock = DockStyle.Top };
			tiltGraph = new UserControlDriveHealthGraph { Axis = "Tilt", Dock = DockStyle.Fill };
			Button buttonGenerate = new Button { Text = "Generate", Dock = DockStyle.Bottom };
			buttonGenerate.Click += ( sender, e ) => GenerateCharts();
			// Added before the top graph and the button so that it fills only the space those two
			// leave, since the last-added controls dock first.
			Controls.Add( tiltGraph );
			Controls.Add( panGraph );
			Controls.Add( buttonGenerate );
		}

		public UserControlDriveHealthGraph PanGraph { get { return panGraph; } }

		public UserControlDriveHealthGraph TiltGraph { get { return tiltGraph; } }

		/// <summary>
		/// The five values form one sample, passed unchanged to the pan graph.
		/// </summary>
		public void AddPanData( double health, DateTime timeStamp, double sine, double cosine, double fault )
		{
			panGraph.AddData( health, timeStamp, sine, cosine, fault );
		}

		public void AddTiltData( double health, DateTime timeStamp, double sine, double cosine, double fault )
		{
			tiltGraph.AddData( health, timeStamp, sine, cosine, fault );
		}

		public void GenerateCharts()
		{
			panGraph.GenerateChart();
			tiltGraph.GenerateChart();
		}

		public void Clear()
		{
			panGraph.ClearData();
			tiltGraph.ClearData();
		}
	}
}
