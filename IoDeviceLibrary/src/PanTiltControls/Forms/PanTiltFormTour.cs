using System;
using System.Diagnostics;
using System.Windows.Forms;

using CommonLibrary;

using PanTiltLibrary.Devices;
using PanTiltLibrary.Tour;

namespace PanTiltControls.Forms
{
	/// <summary>
	/// Edits a position tour and runs it on the pan-tilt device: each enabled point in turn is
	/// approached at its speed (percent of the speed limits), held for its dwell, and the tour
	/// starts over after the last point until it is stopped. While it runs, the device's
	/// TourIsRunning is set.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible( false )]
	public class PanTiltFormTour : CommonControls.Forms.DeviceDialog
	{
		private const string className = "PanTiltFormTour";

		/// <summary>Interval at which a running tour checks the device, in milliseconds.</summary>
		private const double TOUR_TIMER_INTERVAL = 100;

		/// <summary>A point is reached when both angles are within this many degrees.</summary>
		private const float ARRIVAL_TOLERANCE = 0.1f;

		private readonly System.Timers.Timer tourTimer;
		private readonly DataGridView dataGridViewTour;
		private readonly Button buttonStart;
		private readonly Button buttonStop;
		private readonly object tourLock = new object();

		private int tourPointIndex = -1;
		private PositionTourPoint currentPoint;
		private DateTime dwellEnd = DateTime.MaxValue;

		public PanTiltFormTour()
		{
			Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.LOG_FUNCTION_ENTRY, className + "::PanTiltFormTour" );

			TourTable = new PositionTourTable();

			Text = "Pan-Tilt Tour";
			dataGridViewTour = new DataGridView { Dock = DockStyle.Fill, DataSource = TourTable };
			buttonStart = new Button { Text = "Start", Dock = DockStyle.Bottom };
			buttonStop = new Button { Text = "Stop", Dock = DockStyle.Bottom };
			buttonStart.Click += ( sender, e ) => StartTour();
			buttonStop.Click += ( sender, e ) => StopTour();
			Controls.Add( dataGridViewTour );
			Controls.Add( buttonStart );
			Controls.Add( buttonStop );

			tourTimer = new System.Timers.Timer( TOUR_TIMER_INTERVAL );
			tourTimer.AutoReset = true;
			tourTimer.Elapsed += ( sender, e ) => doTourStep();
		}

		/// <summary>The device the tour moves.</summary>
		public IPanTiltDevice PanTilt { get; set; }

		/// <summary>The points of the tour.</summary>
		public PositionTourTable TourTable { get; private set; }

		/// <summary>Starts the tour at its first enabled point.</summary>
		public void StartTour()
		{
			const string fullMethodName = className + "::StartTour";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.LOG_FUNCTION_ENTRY, fullMethodName );

			if ( PanTilt == null )
			{
				throw new InvalidOperationException( fullMethodName + ": PanTilt == null" );
			}

			lock ( tourLock )
			{
				tourPointIndex = -1;
				PanTilt.TourIsRunning = true;
				moveToNextPoint();
			}
			tourTimer.Start();
		}

		/// <summary>Stops the tour and the device.</summary>
		public void StopTour()
		{
			const string fullMethodName = className + "::StopTour";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.LOG_FUNCTION_ENTRY, fullMethodName );

			tourTimer.Stop();
			lock ( tourLock )
			{
				currentPoint = null;
				if ( PanTilt != null && PanTilt.TourIsRunning )
				{
					PanTilt.TourIsRunning = false;
					PanTilt.ImmediateStop();
				}
			}
		}

		protected override void OnFormClosing( FormClosingEventArgs e )
		{
			StopTour();
			base.OnFormClosing( e );
		}

		protected override void Dispose( bool disposing )
		{
			if ( disposing )
			{
				tourTimer.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// One check of a running tour: once the device stands at the current point, the dwell
		/// starts; once the dwell is over, the next point is approached.
		/// </summary>
		private void doTourStep()
		{
			lock ( tourLock )
			{
				if ( currentPoint == null || PanTilt == null || !PanTilt.TourIsRunning )
				{
					return;
				}

				if ( dwellEnd == DateTime.MaxValue )
				{
					if ( !PanTilt.MoveStatus &&
						 Math.Abs( PanTilt.OffsetCoordinates.Pan.Value - currentPoint.PanAngle ) <= ARRIVAL_TOLERANCE &&
						 Math.Abs( PanTilt.OffsetCoordinates.Tilt.Value - currentPoint.TiltAngle ) <= ARRIVAL_TOLERANCE )
					{
						dwellEnd = DateTime.Now.AddSeconds( currentPoint.Dwell );
					}
				}
				else if ( DateTime.Now >= dwellEnd )
				{
					moveToNextPoint();
				}
			}
		}

		private void moveToNextPoint()
		{
			currentPoint = null;
			dwellEnd = DateTime.MaxValue;
			for ( int count = 0; count < TourTable.Rows.Count; count++ )
			{
				tourPointIndex = ( tourPointIndex + 1 ) % TourTable.Rows.Count;
				PositionTourPoint point = (PositionTourPoint)TourTable.Rows[tourPointIndex];
				if ( point.Enabled )
				{
					currentPoint = point;
					break;
				}
			}

			if ( currentPoint == null )
			{
				Debugging.TRACE_EVENT( TraceEventType.Warning, Debugging.LOG_ERROR, className + "::moveToNextPoint: no enabled tour point" );
				return;
			}

			Debugging.TRACE_EVENT( TraceEventType.Information, Debugging.LOG_FUNCTION_ENTRY, className + "::moveToNextPoint: " + currentPoint.ToString() );
			PanTilt.SetSpeedLimits( PanTilt.SpeedMaximum.Pan * currentPoint.Speed / 100.0f, PanTilt.SpeedMaximum.Tilt * currentPoint.Speed / 100.0f );
			PanTilt.MoveToCoordinates( currentPoint.PanAngle, currentPoint.TiltAngle );
		}
	}
}
