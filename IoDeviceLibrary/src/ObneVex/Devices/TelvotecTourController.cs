/*
 * Runs a camera tour: an ordered table of rows with pan, tilt, speed, zoom and dwell values that a
 * pan-tilt head and a camera visit in turn. Both devices are reached through the ITelvotecRxDevice
 * given to the constructor. Rows are edited in the live TourTable, while a second table holds a
 * snapshot that SaveTourData and RestoreTourData copy to and from. Every serializer here writes
 * that snapshot, and every parser loads the live table and then snapshots it. StartTour validates
 * the rows, sends the first move and starts a 500 ms timer; each tick waits for the move to
 * finish, sleeps the row's dwell, advances to the next enabled row and sends the next move.
 * StopTour and the timer handler share one lock, and StopTour puts back the speed limits that were
 * in force before the tour.
 */
using CameraControllerLibrary.Devices;
using CommonLibrary;
using ObneVex.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Timers;
using System.Xml;
using System.Xml.Serialization;

namespace ObneVex.Devices
{
		/// <summary>
		/// class TelvotecTourController:  Tour stuff used with Telvotec classes.
		/// </summary>
		[XmlRoot("TelvotecTourController")]
		[ComVisibleAttribute(false)]
		public class TelvotecTourController: CommonLibrary.Protocol.JSON.JsonSerializableBase, IDisposable
		{
				#region Private data members
				/// <summary>
				/// Prefix for every trace message here; initializeProperties also assigns it to
				/// ReadXmlEndElementName, matching the XmlRoot name.
				/// </summary>
				private const string className = "TelvotecTourController";
				/// <summary>
				/// Element name and hashtable key for the saved cycle count, shared by WriteXml,
				/// ParseXml, ToHashtable and FromHashtable.
				/// </summary>
				private const string XML_TourTotalCycleCount = "tourTotalCycleCountSaved";
				private const string XML_TourTable = "TourTable";
				
				/// <summary>
				/// True after MoveToTourPoint has changed the speed limits for a manual move, until
				/// StartTour puts them back; while it is set, tourInitialSpeedLimits is not
				/// overwritten with a row's speed.
				/// </summary>
				private bool movingToTourPoint;
				private DateTime tourStartDateTime;
				/// <summary>
				/// Speed limits captured before any row speed is applied; StartTour and StopTour
				/// set the pan-tilt back to them.
				/// </summary>
				private PanTiltLibrary.Protocol.Telvotec.SpeedLimitsType tourInitialSpeedLimits;
				/// <summary>
				/// Snapshot of TourTable that SaveTourData fills and RestoreTourData copies back;
				/// the serializers write this copy, so rows edited but not yet saved are left out.
				/// </summary>
				private TourDataTable tourTableSaved;
				private string tourErrorText;
				private bool tourIsRunning;
				/// <summary>
				/// Cycle count taken with the snapshot and kept apart from TourTotalCycleCount, so
				/// RestoreTourData can undo an edit of it.
				/// </summary>
				private int tourTotalCycleCountSaved;
				/// <summary>
				/// Polls the running tour every 500 ms; its handler switches it off while it works,
				/// so ticks do not overlap.
				/// </summary>
				private System.Timers.Timer tourTimerMonitor;
				private ITelvotecRxDevice theTelvotec;
				/// <summary>
				/// Kept in a field so Dispose can detach the same delegate that
				/// initializeProperties attached.
				/// </summary>
				private System.Timers.ElapsedEventHandler tourTimerMonitorElapsed;
				private System.Diagnostics.TraceEventType traceEventType;
				private bool logCoordinateDifferences;
				#endregion

				#region Public data members
				/// <summary>
				/// Raised only for edits to existing rows; adds and removes are filtered out in
				/// tourTable_TourRowChanged.
				/// </summary>
				public EventHandler<TourDataRowChangeEventArgs> TourTableRowChanged;
				[XmlElement("TourTable", IsNullable = true)]
				public TourDataTable TourTable;
				#endregion

				#region Private Properties
				/// <summary>
				/// Each device accessor below returns null or false when no device is attached, so
				/// callers test these instead of TheTelvotec.
				/// </summary>
				[XmlIgnore]
				private ViscaCameraDevice CameraController
				{
						get
						{
								if (TheTelvotec == null)
								{
										return null;
								}
								return TheTelvotec.CameraController;
						}
				}

				[XmlIgnore]
				private bool CameraControllerConnected
				{
						get
						{
								if (TheTelvotec == null)
								{
										return false;
								}
								return TheTelvotec.CameraControllerConnected;
						}
				}

				[XmlIgnore]
				private PanTiltLibrary.Devices.IPanTiltDevice PanTilt
				{
						get
						{
								if (TheTelvotec == null)
								{
										return null;
								}
								return TheTelvotec.PanTiltController;
						}
				}

				[XmlIgnore]
				private bool PanTiltConnected
				{
						get
						{
								if (TheTelvotec == null)
								{
										return false;
								}
								return TheTelvotec.PanTiltControllerConnected;
						}
				}
				#endregion

				#region Public Properties
				/// <summary>
				/// Reports None rather than failing when no pan-tilt controller is attached.
				/// </summary>
				[XmlIgnore]
				public PanTiltLibrary.Devices.MoxaDevice.PanTiltErrorStatusType ErrorStatus
				{
						get
						{
								if (PanTilt == null)
								{
										return PanTiltLibrary.Devices.MoxaDevice.PanTiltErrorStatusType.None;
								}
								return PanTilt.ErrorStatus;
						}
				}

				/// <summary>
				/// Number of full passes to run: 0 runs endlessly, a positive value is the number
				/// of passes, and a negative value makes tourMustBeStopped refuse the first move.
				/// </summary>
				[XmlElement("tourTotalCycleCountSaved", IsNullable = true)]
                        public int TourTotalCycleCount { get; set; }

				/// <summary>
				/// Counts up from 1 for an endless tour and down from TourTotalCycleCount for a
				/// fixed one; StopTour logs it as the cycle total.
				/// </summary>
				[XmlIgnore]
				public int TourCurrentCycleNumber { get; private set; }

				/// <summary>
				/// Row the head is moving to or dwelling at; goToNextTourRow sets it to TourCount +
				/// 1 when no row is enabled, which tourMustBeStopped treats as the end.
				/// </summary>
				[XmlIgnore]
				public int TourTableRowIndex { get; set; }

				/// <summary>
				/// Setting it also passes the running state to the pan-tilt controller when one is
				/// attached.
				/// </summary>
				[XmlIgnore]
				public bool TourIsRunning
				{
						get
						{
								return tourIsRunning;
						}
						set
						{
								tourIsRunning = value;
								if (PanTilt != null)
								{
										PanTilt.TourIsRunning = value;
								}
						}
				}

				/// <summary>
				/// Zero when there is no table.
				/// </summary>
				[XmlIgnore]
				public int TourCount
				{
						get
						{
								if (TourTable == null)
								{
										return 0;
								}
								return TourTable.TourCount;
						}
				}

				/// <summary>
				/// True raises traceEventType to Critical and false lowers it to Information; the
				/// setter does nothing when the value is unchanged.
				/// </summary>
				[XmlIgnore]
				public bool LogCoordinateDifferences
				{
						get { return logCoordinateDifferences; }
						set
						{
								if (logCoordinateDifferences != value)
								{
										logCoordinateDifferences = value;

										if (logCoordinateDifferences)
										{
												traceEventType = System.Diagnostics.TraceEventType.Critical;
										}
										else
										{
												traceEventType = System.Diagnostics.TraceEventType.Information;
										}
								}
						}
				}

                /// <summary>
                /// Prefix for the device-specific trace lines, rebuilt whenever TheTelvotec is set.
                /// </summary>
                protected string EndpointDescription { get; set; }

                /// <summary>
                /// Setting this rebuilds EndpointDescription from the device's address, type and
                /// name, or uses a fixed text when the device is null.
                /// </summary>
                protected ITelvotecRxDevice TheTelvotec
				{
						get
						{
								return theTelvotec;
						}
						set
						{
								theTelvotec = value;
								if (theTelvotec == null)
								{
										EndpointDescription = "unkown TELVOTEC: ";
								}
								else
								{
										EndpointDescription = TheTelvotec.RemoteIpAddress + "," + TheTelvotec.TelvotecType.ToString() + "," + TheTelvotec.DeviceName + ": ";
								}
						}
				}
				#endregion

				#region Constructor
				/// <summary>
				/// The device may be null, in which case every accessor reports no pan-tilt or
				/// camera. initializeProperties builds both tables and the timer, and the other
				/// members rely on them existing.
				/// </summary>
				public TelvotecTourController(ITelvotecRxDevice telvotec)
				{
						const string METHOD_NAME = "::TelvotecTourController";

						Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLogClass.UNCATEGORIZED, className + METHOD_NAME);
						TheTelvotec = telvotec;
						initializeProperties();
				}
				#endregion

				#region Public methods
				/// <summary>
				/// Stops and releases the tour timer and detaches its handler; a second call finds
				/// the timer null and does nothing.
				/// </summary>
				public void Dispose()
				{
						const string METHOD_NAME = "::Dispose";
						Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLogClass.UNCATEGORIZED, className + METHOD_NAME);
						if (tourTimerMonitor != null)
						{
								tourTimerMonitor.Stop();
								if (tourTimerMonitorElapsed != null)
								{
										tourTimerMonitor.Elapsed -= tourTimerMonitorElapsed;
								}
								tourTimerMonitor.Dispose();
								tourTimerMonitor = null;
						}
				}

				/// <summary>
				/// Replaces the snapshot with a row-by-row copy of TourTable's seven fields, plus
				/// the current cycle count; TourTable must not be null here.
				/// </summary>
				public void SaveTourData()
				{
						const string METHOD_NAME = "::SaveTourData";
						Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLogClass.UNCATEGORIZED, className + METHOD_NAME);
						if (tourTableSaved == null)
						{
								return;
						}

						// Clearing first makes the snapshot an exact copy rather than an append.
						tourTableSaved.Rows.Clear();
						for (int i = 0; i < TourTable.TourCount; i++)
						{
								TourDataRow row = tourTableSaved.GetNewRow();
								row.Dwell = TourTable[i].Dwell;
								row.Enabled = TourTable[i].Enabled;
								row.Name = TourTable[i].Name;
								row.PanAngle = TourTable[i].PanAngle;
								row.Speed = TourTable[i].Speed;
								row.TiltAngle = TourTable[i].TiltAngle;
								row.Zoom = TourTable[i].Zoom;
								tourTableSaved.Add(row);
						}

						tourTotalCycleCountSaved = TourTotalCycleCount;
				}

				/// <summary>
				/// Undoes unsaved edits by rebuilding TourTable from new rows copied out of the
				/// snapshot, then puts back the saved cycle count.
				/// </summary>
				public void RestoreTourData()
				{
						const string METHOD_NAME = "::RestoreTourData";
						Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLogClass.UNCATEGORIZED, className + METHOD_NAME);

						if (TourTable == null)
						{
								return;
						}

						TourTable.Rows.Clear();
						for (int i = 0; i < tourTableSaved.Rows.Count; i++)
						{
								TourDataRow row = TourTable.GetNewRow();
								row.Dwell = tourTableSaved[i].Dwell;
								row.Enabled = tourTableSaved[i].Enabled;
								row.Name = tourTableSaved[i].Name;
								row.PanAngle = tourTableSaved[i].PanAngle;
								row.Speed = tourTableSaved[i].Speed;
								row.TiltAngle = tourTableSaved[i].TiltAngle;
								row.Zoom = tourTableSaved[i].Zoom;
								TourTable.Add(row);
						}

						TourTotalCycleCount = tourTotalCycleCountSaved;
				}
		
				/// <summary>
				/// Adds a row at the head's present position and the camera's present zoom, so a
				/// tour can be taught by steering to each point. Without devices the row gets pan
				/// 0, tilt 0, speed 1 and zoom 1; Dwell, Enabled and Name keep whatever a new row
				/// starts with.
				/// </summary>
				public void AddNewTourTableRow()
				{
						const string METHOD_NAME = "::AddNewRow";
						Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLogClass.UNCATEGORIZED, className + METHOD_NAME);

						float panAngle = 0;
						float tiltAngle = 0;
						int speed = 1;
						int zoom = 1;

						if (PanTiltConnected)
						{
								panAngle = PanTilt.OffsetCoordinates.Pan;
								tiltAngle = PanTilt.OffsetCoordinates.Tilt;
								// Takes the smaller of the two axis limits. For example, pan 40 and
								// tilt 30 give speed 30.
								speed = System.Math.Min((int)PanTilt.SpeedLimits.PanSpeed, (int)PanTilt.SpeedLimits.TiltSpeed);
						}
						if (CameraControllerConnected)
						{
								zoom = CameraController.OpticalZoomFactor;
						}

						addNewTourTableRow(panAngle, tiltAngle, speed, zoom);
				}

				/// <summary>
				/// Adds a fully specified row and does nothing when there is no table. Values are
				/// not range checked here; AssertTour checks them when a tour starts.
				/// </summary>
				public void AddTourTableRow(int dwell, bool enabled, string name, float panAngle, int speed, float tiltAngle, int zoom)
				{
						const string METHOD_NAME = "::AddTourTableRow";
						Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLogClass.UNCATEGORIZED, className + METHOD_NAME);

						if (TourTable == null)
								return;

						TourDataRow newRow = TourTable.GetNewRow();
						newRow.Dwell = dwell;
						newRow.Enabled = enabled;
						newRow.Name = name;
						newRow.PanAngle = panAngle;
						newRow.Speed = speed;
						newRow.TiltAngle = tiltAngle;
						newRow.Zoom = zoom;
						TourTable.Add(newRow);
				}

				/// <summary>
				/// A missing or empty table is left alone.
				/// </summary>
				public void Clear()
				{
						const string METHOD_NAME = "::Clear";
						Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLogClass.UNCATEGORIZED, className + METHOD_NAME);

						if (TourTable == null || TourTable.TourCount <= 0)
								return;

						TourTable.Clear();
				}

				/// <summary>
				/// Out-of-range indexes are ignored rather than thrown.
				/// </summary>
				public void RemoveTourTableRow(int index)
				{
						const string METHOD_NAME = "::RemoveTourTableRow";
						Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLogClass.UNCATEGORIZED, className + METHOD_NAME);

						if (index < 0 || TourTable == null || index >= TourTable.TourCount)
								return;

						TourTable.Remove(TourTable[index]);
				}

				/// <summary>
				/// Validates every row before the tour runs. AssertTour throws on an empty or
				/// out-of-range table, so the tour never starts with bad rows.
				/// </summary>
				public void StartTour()
				{
						const string METHOD_NAME = "::StartTour";
						Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLogClass.UNCATEGORIZED, className + METHOD_NAME);
						// A second start while running does nothing.
						if (TourIsRunning)
								return;

						if (PanTilt == null)
						{
								Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, Debugging.TraceLogClass.MAJOR_ERROR, className + METHOD_NAME + ": " + "PanTilt == null");
								return;
						}

						// Halts any move in progress, then pauses 50 ms before the speed limits
						// are touched.
						if (PanTilt.MoveStatus)
						{
								PanTilt.ImmediateStop();
								System.Threading.Thread.Sleep(50);
						}

						// Without a pending manual move, the present limits are the ones to keep.
						// After MoveToTourPoint they hold a row's speed, so the limits captured
						// then are put back instead. This must happen before AssertTour, which
						// checks row speeds against the present limits: with limits set to 10 by a
						// manual move, a row at speed 20 would fail.
						if (!movingToTourPoint)
						{
								tourInitialSpeedLimits = PanTilt.SpeedLimits;
						}
						if (movingToTourPoint)
						{
								PanTilt.SetSpeedLimits(tourInitialSpeedLimits.PanSpeed, tourInitialSpeedLimits.TiltSpeed);
								System.Threading.Thread.Sleep(50);
								movingToTourPoint = false;
						}

						AssertTour();

						// The start time is kept for the duration that StopTour logs.
						tourStartDateTime = DateTime.Now;
			Debugging.TRACE_EVENT(TraceEventType.Start, Debugging.TraceLogClass.TOUR_START, EndpointDescription + "serial number: " + TheTelvotec.PanTiltController.SerialNumber + ", tour start time: " + tourStartDateTime.ToLongDateString() + " " + tourStartDateTime.ToLongTimeString());

						if (!PanTiltConnected)
						{
								StopTour();
								return;
						}

						// Endless tours count up from 1; fixed tours count down from the total,
						// for example from 3 when TourTotalCycleCount is 3.
						if (TourTotalCycleCount <= 0)
						{
								TourCurrentCycleNumber = 1;
						}
						else
						{
								TourCurrentCycleNumber = TourTotalCycleCount;
						}

						// AssertTour has ensured at least one row, so row 0 exists. If no row is
						// enabled, the method returns before TourIsRunning is set or the timer
						// starts.
						TourTableRowIndex = 0;
						while (TourTable[TourTableRowIndex].Enabled == false)
						{
								++TourTableRowIndex;
								if (TourTableRowIndex >= TourTable.TourCount)
								{
										Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, Debugging.TraceLogClass.MINOR_ERROR, className + METHOD_NAME + ": No tour rows are enabled.");
										return;
								}
						}

						// A missing camera only warns; the tour runs with pan and tilt alone.
						if (!CameraControllerConnected)
						{
								Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Warning, Debugging.TraceLogClass.MINOR_ERROR, className + METHOD_NAME + ": " + "CameraControllerConnected == false");
						}

						// Seeds panTiltStopped with false rather than null, so the first stop it
						// reports must follow a move that it saw start.
						lastPanTiltMoveStatus = false;
						// doTour sends the first row's move and sets TourIsRunning; the timer then
						// drives the rest.
						doTour();
						tourTimerMonitor.Start();
				}

				public void StopTour()
				{
						const string METHOD_NAME = "::StopTour";
						Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLogClass.UNCATEGORIZED, className + METHOD_NAME);
						// Runs under the lock that the timer handler holds while it dwells and
						// advances, so a call from another thread waits for the handler's dwell to
						// end. C# locks are reentrant, which lets doTour call this from inside the
						// handler.
						lock (stopTourLockObject)
						{
								if (!TourIsRunning)
								{
										Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, Debugging.TraceLogClass.MAJOR_ERROR, className + METHOD_NAME + ": " + "Attempting to stop an already stopped Tour.");
										return;
								}

								DateTime stopDateTime = DateTime.Now;
								TimeSpan duration = stopDateTime - tourStartDateTime;

								Debugging.TRACE_EVENT(TraceEventType.Stop, Debugging.TraceLogClass.TOUR_STOP, EndpointDescription + "serial number: " + TheTelvotec.PanTiltController.SerialNumber + ": tour stop time: " +
								   stopDateTime.ToLongDateString() + " " + stopDateTime.ToLongTimeString() + ", duration: " + duration.ToString() + ", total cycles: " + TourCurrentCycleNumber.ToString());

								// The timer stops before TourIsRunning is cleared, and the
								// handler's finally block also leaves it off once TourIsRunning is
								// false.
								tourTimerMonitor.Stop();
								TourIsRunning = false;
								TourTableRowIndex = 0;

								// The head is halted and the limits captured at start are restored
								// only while it is still connected.
								if (PanTiltConnected)
								{
										PanTilt.ImmediateStop();

										Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, Debugging.TraceLogClass.DEBUG_ERROR, className + METHOD_NAME + ": Tour stopping. Desired speed limits: " + tourInitialSpeedLimits.ToString() + ", pan-tilt move status: " + PanTilt.MoveStatus.ToString());
										PanTilt.SetSpeedLimits(tourInitialSpeedLimits.PanSpeed, tourInitialSpeedLimits.TiltSpeed);
								}
						}
				}

				/// <summary>
				/// Sends the head and camera to one row by hand, stopping any running tour first.
				/// The present speed limits are captured only on the first such move, so a series
				/// of manual moves still keeps the limits in force before them, and StartTour later
				/// puts those back.
				/// </summary>
				public void MoveToTourPoint(int tourTableRowIndex)
				{
						const string METHOD_NAME = "::MoveToTourPoint";
						Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLogClass.UNCATEGORIZED, className + METHOD_NAME);
						if (PanTiltConnected == false)
						{
								Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, Debugging.TraceLogClass.MAJOR_ERROR, className + METHOD_NAME + ": " + "PanTiltConnected == false");
								return;
						}

						// An index at or past the row count is logged and ignored.
						if (tourTableRowIndex >= TourTable.Rows.Count)
						{
								Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, Debugging.TraceLogClass.MAJOR_ERROR, className + METHOD_NAME + ": " + "tourTableRowIndex > tourTable.Rows.Count");
								return;
						}

						if (tourIsRunning)
						{
								StopTour();
								System.Threading.Thread.Sleep(50);
						}

						if (PanTilt.MoveStatus)
						{
							PanTilt.ImmediateStop();
							System.Threading.Thread.Sleep(50);
						}

						// The row index is left pointing at this row.
						TourTableRowIndex = tourTableRowIndex;

						if (!movingToTourPoint)
						{
								tourInitialSpeedLimits = PanTilt.SpeedLimits;
						}
						movingToTourPoint = true;
                
                Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, Debugging.TraceLogClass.DEBUG_ERROR, EndpointDescription + ": TourTableRowIndex: " + TourTableRowIndex.ToString() + ", TourCurrentCycleNumber: " + TourCurrentCycleNumber.ToString());
						Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, Debugging.TraceLogClass.DEBUG_ERROR, EndpointDescription + ": Setting pan-tilt speed limits: " + TourTable[TourTableRowIndex].Speed.ToString() + " °/sec");
						// Both axes get the row's single speed value.
						PanTilt.SetSpeedLimits(TourTable[TourTableRowIndex].Speed, TourTable[TourTableRowIndex].Speed);

						Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, Debugging.TraceLogClass.DEBUG_ERROR, EndpointDescription + ": Moving pan-tilt to coordinates: (" + TourTable[TourTableRowIndex].PanAngle.ToString() + ", " + TourTable[TourTableRowIndex].TiltAngle.ToString() + ")");
						PanTilt.MoveToCoordinates(TourTable[TourTableRowIndex].PanAngle, TourTable[TourTableRowIndex].TiltAngle);

						if (CameraControllerConnected)
						{
								Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, Debugging.TraceLogClass.DEBUG_ERROR, EndpointDescription + ": Setting CameraController OpticalZoomFactor: " + TourTable[TourTableRowIndex].Zoom.ToString());
								CameraController.OpticalZoomFactor = TourTable[TourTableRowIndex].Zoom;
						}
				}

				/// <summary>
				/// Flattens the snapshot as the entry count (rows plus one), the cycle count, then
				/// seven values per row in the order Dwell, Enabled, Name, PanAngle, Speed,
				/// TiltAngle, Zoom. For 2 rows the array holds "3", the cycle count and 14 row
				/// values, 16 entries in all; InitializeProperties reads this layout back.
				/// </summary>
				[Obsolete("ToStringArray is deprecated, please use Stringify instead.")]
                public string[] ToStringArray()
				{
						const string METHOD_NAME = "::ToStringArray";
						Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLogClass.UNCATEGORIZED, className + METHOD_NAME);

						List<string> values = new List<string>();

						values.Add((tourTableSaved.Rows.Count + 1).ToString());  // add one for the tourTotalCycleCountSaved value
						values.Add(tourTotalCycleCountSaved.ToString());

						for (int i = 0; i < tourTableSaved.Rows.Count; i++)
						{
								values.Add(tourTableSaved[i].Dwell.ToString());
								values.Add(tourTableSaved[i].Enabled.ToString());
								values.Add(tourTableSaved[i].Name);
								values.Add(tourTableSaved[i].PanAngle.ToString());
								values.Add(tourTableSaved[i].Speed.ToString());
								values.Add(tourTableSaved[i].TiltAngle.ToString());
								values.Add(tourTableSaved[i].Zoom.ToString());
						}

						return values.ToArray();
				}

				/// <summary>
				/// Reads the ToStringArray layout from startIndex and returns how many entries it
				/// consumed. Rows are appended to TourTable and then snapshotted. A value that
				/// fails to parse is logged and replaced by a default: 0 rows, the cycle count
				/// unchanged, dwell 1, enabled false, angles 0, speed 1 and zoom 1.
				/// </summary>
				[Obsolete("InitializeProperties is deprecated, please use ParseJson instead.")]
                public int InitializeProperties(StringCollection propertiesList, int startIndex)
				{
						const string METHOD_NAME = "::InitializeProperties";
						Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLogClass.UNCATEGORIZED, className + METHOD_NAME);

						int i = startIndex;

						int numberOfRows = 0;
						bool result = int.TryParse(propertiesList[i++], out numberOfRows);
						if (!result)
						{
								numberOfRows = 0;
								Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, Debugging.TraceLogClass.MAJOR_ERROR, className + METHOD_NAME + ": " + "failed to parse int");
						}

						int tourTotalCycleCount;
						result = int.TryParse(propertiesList[i++], out tourTotalCycleCount);
						if (result)
						{
								TourTotalCycleCount = tourTotalCycleCount;
						}
						else
						{
								Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, Debugging.TraceLogClass.MAJOR_ERROR, className + METHOD_NAME + ": " + "failed to parse int");
						}

						// The count includes the cycle-count entry, so the loop starts at 1. A
						// count of 3 reads 2 rows and consumes 2 + 2 × 7 = 16 entries, so the
						// method returns 16.
						for (int row = 1; row < numberOfRows; ++row)
						{
								int dwell;
								result = int.TryParse(propertiesList[i++], out dwell);
								if (!result)
								{
										dwell = 1;
										Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, Debugging.TraceLogClass.MAJOR_ERROR, className + METHOD_NAME + ": " + "failed to parse dwell");
								}

								bool enabled;
								result = bool.TryParse(propertiesList[i++], out enabled);
								if (!result)
								{
										enabled = false;
										Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, Debugging.TraceLogClass.MAJOR_ERROR, className + METHOD_NAME + ": " + "failed to parse enabled");
								}

								string name = propertiesList[i++];

								float panAngle;
								result = float.TryParse(propertiesList[i++], out panAngle);
								if (!result)
								{
										panAngle = 0;
										Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, Debugging.TraceLogClass.MAJOR_ERROR, className + METHOD_NAME + ": " + "failed to parse panAngle");
								}

								int speed;
								result = int.TryParse(propertiesList[i++], out speed);
								if (!result)
								{
										speed = 1;
										Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, Debugging.TraceLogClass.MAJOR_ERROR, className + METHOD_NAME + ": " + "failed to parse speed");
								}

								float tiltAngle;
								result = float.TryParse(propertiesList[i++], out tiltAngle);
								if (!result)
								{
										tiltAngle = 0;
										Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, Debugging.TraceLogClass.MAJOR_ERROR, className + METHOD_NAME + ": " + "failed to parse tiltAngle");
								}

								int zoom;
								result = int.TryParse(propertiesList[i++], out zoom);
								if (!result)
								{
										zoom = 1;
										Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, Debugging.TraceLogClass.MAJOR_ERROR, className + METHOD_NAME + ": " + "failed to parse zoom");
								}

								AddTourTableRow(dwell, enabled, name, panAngle, speed, tiltAngle, zoom);
						}

						SaveTourData();

						return i - startIndex;
				}
				#endregion

				#region Public Overrides
				/// <summary>
				/// Writes the saved cycle count and the snapshot table, so rows edited but not yet
				/// saved are not written.
				/// </summary>
				public override void WriteXml(XmlWriter writer)
				{
						const string METHOD_NAME = "::WriteXml";
						Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLogClass.UNCATEGORIZED, className + METHOD_NAME);

						WriteString(writer, XML_TourTotalCycleCount, tourTotalCycleCountSaved.ToString());
						writer.WriteStartElement("TourDataTable");
						tourTableSaved.WriteXml(writer);
						writer.WriteFullEndElement();
				}

				/// <summary>
				/// Throws for an empty table. For the first bad row, it wraps assertTourRow's
				/// message with a 1-based row number, for example "Error in tour row 3:" for index
				/// 2. Nothing is changed on failure.
				/// </summary>
				public void AssertTour()
				{
						const string METHOD_NAME = "::AssertTour";
						Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLogClass.UNCATEGORIZED, className + METHOD_NAME);

						if (TourCount <= 0)
						{
								throw new Exception("Invalid tour row count");
						}

						for (int i = 0; i < TourCount; i++)
						{
								TourDataRow row = TourTable.Rows[i] as TourDataRow;
								try
								{
										assertTourRow(row);
								}
								catch (Exception ex)
								{
										throw new Exception("Error in tour row " + (i + 1).ToString() + ": " + Environment.NewLine + ex.Message);
								}
						}
				}
		#endregion

				#region Protected Overrides
				/// <summary>
				/// Handles one element, chosen by its name. The cycle count sets both the saved and
				/// the live values, and int.Parse throws on text that is not an integer. A table
				/// element replaces the live rows and snapshots them, which also copies the present
				/// TourTotalCycleCount into the saved count.
				/// </summary>
				protected override void ParseXml(XmlReader reader)
				{
						const string METHOD_NAME = "::ParseXml";
						Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLogClass.UNCATEGORIZED, className + METHOD_NAME);

						string value = string.Empty;
						switch (reader.Name)
						{
							case XML_TourTotalCycleCount:
								value = GetXmlText(reader);
								tourTotalCycleCountSaved = int.Parse(value);
								TourTotalCycleCount = tourTotalCycleCountSaved;
								Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TraceLogClass.UNCATEGORIZED, className + METHOD_NAME + ": " + reader.Name + ": " + value);
								break;

							case "TourDataTable":
								if (TourTable == null)
								{
										break;
								}
								TourTable.Clear();
								TourTable.ReadXml(reader);
								SaveTourData();
								Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TraceLogClass.UNCATEGORIZED, className + METHOD_NAME + ": " + reader.Name);
								break;

							default:
								// Unknown elements are read and logged but not stored.
								Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TraceLogClass.UNCATEGORIZED, className + METHOD_NAME + ": " + reader.Name + ": " + GetXmlText(reader));
								break;
						}
				}

                /// <summary>
                /// Exports the same snapshot values as WriteXml, under the same key names.
                /// </summary>
                protected override void ToHashtable( Hashtable hashtable )
				{
						const string METHOD_NAME = "::ToHashtable";
						Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLogClass.UNCATEGORIZED, className + METHOD_NAME);

						// Get the parameter values stored locally
						hashtable.Add(XML_TourTotalCycleCount, tourTotalCycleCountSaved);
						hashtable.Add("TourDataTable", tourTableSaved.ToHashtable());
				}

                /// <summary>
                /// Handles one key of a parsed hashtable. The cycle count is unboxed as a double
                /// before the int cast, so the value must be a boxed double: 3.0 becomes 3, and 2.9
                /// truncates to 2.
                /// </summary>
                protected override void FromHashtable( DictionaryEntry entry )
				{
						const string METHOD_NAME = "::FromHashtable";
						Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLogClass.UNCATEGORIZED, className + METHOD_NAME);

						string key = (string) entry.Key;
						switch (key)
						{
							case XML_TourTotalCycleCount:
								tourTotalCycleCountSaved = (int) (double) entry.Value;
								TourTotalCycleCount = tourTotalCycleCountSaved;
								break;

							case "TourDataTable":
								if (TourTable == null)
								{
										Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, Debugging.TraceLogClass.MAJOR_ERROR, className + METHOD_NAME);
										break;
								}
								// The live table is replaced and then snapshotted, as in ParseXml.
								TourTable.Clear();
								TourTable.FromHashtable((Hashtable) entry.Value);
								SaveTourData();
								break;

							default:
								Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, Debugging.TraceLogClass.MAJOR_ERROR, className + METHOD_NAME);
								break;
						}
				}
				#endregion

				#region Private methods
				private void initializeProperties()
				{
						const string METHOD_NAME = "::initializeProperties";
						Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLogClass.UNCATEGORIZED, className + METHOD_NAME);

						// The setter does nothing when the value is already false, so the next
						// line sets traceEventType directly.
						LogCoordinateDifferences = false;
						traceEventType = TraceEventType.Information;
						ReadXmlEndElementName = className;
						movingToTourPoint = false;

						// The handler is kept in a field so Dispose can detach it; AutoReset keeps
						// its default, and the handler switches the timer off and on itself.
						tourTimerMonitorElapsed = new ElapsedEventHandler(tourTimerMonitor_Elapsed);
						tourTimerMonitor = new System.Timers.Timer();
						tourTimerMonitor.Interval = 500;
						tourTimerMonitor.Elapsed += tourTimerMonitorElapsed;

						TourTotalCycleCount = 0;
						tourTotalCycleCountSaved = 0;
						TourCurrentCycleNumber = 0;
						TourTableRowIndex = 0;
						tourErrorText = string.Empty;
						tourIsRunning = false;
						tourTableSaved = new TourDataTable();
						TourTable = new TourDataTable();
						// Changing events run assertTourRow, whose exception is thrown inside the
						// table's event; Changed events are forwarded to TourTableRowChanged.
						TourTable.TourDataRowChanging += new EventHandler<TourDataRowChangeEventArgs>(tourTable_TourRowChanging);
						TourTable.TourDataRowChanged += new EventHandler<TourDataRowChangeEventArgs>(tourTable_TourRowChanged);
				}

				/// <summary>
				/// True only while a connected camera's zoom differs from the current row's zoom;
				/// with no camera or an index past the end, there is nothing to wait for.
				/// </summary>
				private bool waitingForCamera()
				{
						const string METHOD_NAME = "::waitingForCamera";
						Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLogClass.UNCATEGORIZED, className + METHOD_NAME);

						if (TourTable == null || TourTableRowIndex >= TourTable.TourCount || CameraControllerConnected == false)
						{
								return false;
						}

						if (CameraController.OpticalZoomFactor != TourTable[TourTableRowIndex].Zoom)
						{
								return true;
						}

						return false;
				}

				/// <summary>
				/// True while panTiltStopped has not yet seen the head's move end; false with no
				/// head or an index past the end.
				/// </summary>
				private bool waitingForPanTilt()
				{
						const string METHOD_NAME = "::waitingForPanTilt";
						Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLogClass.UNCATEGORIZED, className + METHOD_NAME);
						if (TourTable == null || TourTableRowIndex >= TourTable.TourCount || PanTiltConnected == false)
						{
								return false;
						}

						Console.WriteLine("MoveStatus: " + PanTilt.MoveStatus.ToString().ToUpper());
						return panTiltStopped() == false;
				}

				/// <summary>
				/// Sends the move for the current row: speed limits first, then coordinates, then
				/// zoom. It first asks tourMustBeStopped, which is how cycle exhaustion and a
				/// past-the-end index end the tour. Exceptions are logged and swallowed, so a
				/// failing device call does not reach StartTour or the timer thread.
				/// </summary>
				private void doTour()
				{
						const string METHOD_NAME = "::doTour";
						Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLogClass.UNCATEGORIZED, className + METHOD_NAME);

						try
						{
								if (tourMustBeStopped())
								{
										StopTour();
										return;
								}

								Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, Debugging.TraceLogClass.DEBUG_ERROR, className + METHOD_NAME + ": TourTableRowIndex: " + TourTableRowIndex.ToString() + ", TourCurrentCycleNumber: " + TourCurrentCycleNumber.ToString());
								Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, Debugging.TraceLogClass.DEBUG_ERROR, className + METHOD_NAME + ": Setting pan-tilt speed limits: " + TourTable[TourTableRowIndex].Speed.ToString() + " °/sec");
								PanTilt.SetSpeedLimits(TourTable[TourTableRowIndex].Speed, TourTable[TourTableRowIndex].Speed);

								Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, Debugging.TraceLogClass.DEBUG_ERROR, className + METHOD_NAME + ": Moving pan-tilt to coordinates: (" + TourTable[TourTableRowIndex].PanAngle.ToString() + ", " + TourTable[TourTableRowIndex].TiltAngle.ToString() + ")");
								PanTilt.MoveToCoordinates(TourTable[TourTableRowIndex].PanAngle, TourTable[TourTableRowIndex].TiltAngle);

								if (CameraControllerConnected)
								{
										Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, Debugging.TraceLogClass.DEBUG_ERROR, className + METHOD_NAME + ": Setting CameraController OpticalZoomFactor: " + TourTable[TourTableRowIndex].Zoom.ToString());
										CameraController.OpticalZoomFactor = TourTable[TourTableRowIndex].Zoom;
								}

								// Set only after the first move has been sent, so StartTour's tour
								// counts as running from here on.
								if (!TourIsRunning)
												TourIsRunning = true;
						}
						catch (Exception ex)
						{
								Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Critical, Debugging.TraceLogClass.UNCATEGORIZED, className + METHOD_NAME + ": " + ex.Message);
						}
				}

				/// <summary>
				/// Shared by StopTour and the timer handler.
				/// </summary>
				object stopTourLockObject = new object();
			        /// <summary>
			        /// Last move status seen by panTiltStopped; null means no reading yet.
			        /// </summary>
			        bool? lastPanTiltMoveStatus;

				/// <summary>
				/// Reports a stop only once per move. It returns true when the status goes from
				/// moving to not moving, or on a first reading taken while not moving. After
				/// returning true it records false, so a head that stays idle then reads false
				/// until a new move is seen. With no head connected it always returns true.
				/// </summary>
				private bool panTiltStopped()
				{
					if (!PanTiltConnected)
						return true;
					else if (lastPanTiltMoveStatus == true && PanTilt.MoveStatus == false || 
						lastPanTiltMoveStatus == null && !PanTilt.MoveStatus)
					{
						lastPanTiltMoveStatus = false;
						return true;
					}

					lastPanTiltMoveStatus = PanTilt.MoveStatus;
					return false;
				}

				/// <summary>
				/// Checks one row against the connected pan-tilt's coordinate ranges and speed
				/// limits and against the camera's zoom range. It throws
				/// ArgumentOutOfRangeException at the first failure and keeps that message in
				/// tourErrorText.
				/// </summary>
				private void assertTourRow(TourDataRow row)
				{
						const string METHOD_NAME = "::assertTourRow";
						Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLogClass.UNCATEGORIZED, className + METHOD_NAME);

						if (PanTilt == null)
						{
								tourErrorText = "Invalid Pan-Tilt controller.";
								throw new ArgumentOutOfRangeException(tourErrorText);
						}

						if (PanTilt.ConnectionState != CommonLibrary.Devices.ConnectionStateType.Connected)
						{
								tourErrorText = "Pan-Tilt controller not connected.";
								throw new ArgumentOutOfRangeException(tourErrorText);
						}

						if (row.Dwell < 0)
						{
								tourErrorText = "Dwell can't be less than zero.";
								throw new ArgumentOutOfRangeException(tourErrorText);
						}

						if (row.PanAngle < (float)PanTilt.OffsetCoordinates.Pan.Minimum)
						{
								tourErrorText = "Pan angle must be greater than or equal to " + PanTilt.OffsetCoordinates.Pan.Minimum.ToString();
								throw new ArgumentOutOfRangeException(tourErrorText);
						}

						if (row.PanAngle > (float)PanTilt.OffsetCoordinates.Pan.Maximum)
						{
								tourErrorText = "Pan angle must be less than or equal to " + PanTilt.OffsetCoordinates.Pan.Maximum.ToString();
								throw new ArgumentOutOfRangeException(tourErrorText);
						}

						if (row.TiltAngle < (float)PanTilt.OffsetCoordinates.Tilt.Minimum)
						{
								tourErrorText = "Tilt angle must be greater than or equal to " + PanTilt.OffsetCoordinates.Tilt.Minimum.ToString();
								throw new ArgumentOutOfRangeException(tourErrorText);
						}

						if (row.TiltAngle > (float)PanTilt.OffsetCoordinates.Tilt.Maximum)
						{
								tourErrorText = "Tilt angle must be less than or equal to " + PanTilt.OffsetCoordinates.Tilt.Maximum.ToString();
								throw new ArgumentOutOfRangeException(tourErrorText);
						}

						if (row.Speed < 1)
						{
								tourErrorText = "Speed must be greater than 0";
								throw new ArgumentOutOfRangeException(tourErrorText);
						}

						// Both axes run at the row's single speed, so the slower axis limit caps
						// it: limits of 40 and 30 allow at most 30, and a row at 35 fails.
						int maximumSpeed = System.Math.Min((int)PanTilt.SpeedLimits.PanSpeed, (int)PanTilt.SpeedLimits.TiltSpeed);
						if (row.Speed > maximumSpeed)
						{
								tourErrorText = "Speed must be less than or equal to " + maximumSpeed.ToString();
								throw new ArgumentOutOfRangeException(tourErrorText);
						}

						if (row.Zoom < 1)
						{
								tourErrorText = "Zoom must be greater than or equal to " + 1.ToString();
								throw new ArgumentOutOfRangeException(tourErrorText);
						}

						// 30 is the zoom cap used when no camera controller is attached.
						int maximumZoom = 30;
						if (CameraController != null)
						{
								maximumZoom = CameraController.OpticalZoomFactorMax;
						}
						if (row.Zoom > maximumZoom)
						{
								tourErrorText = "Zoom must be less than or equal to " + maximumZoom.ToString();
								throw new ArgumentOutOfRangeException(tourErrorText);
						}
				}

				private void tourTimerMonitor_Elapsed(object sender, ElapsedEventArgs e)
				{
						const string METHOD_NAME = "::tourTimerMonitor_Elapsed";
						Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLogClass.UNCATEGORIZED, className + METHOD_NAME);
						// Switched off first, so a long dwell cannot let another tick run this
						// handler at the same time.
						tourTimerMonitor.Enabled = false;

						try
						{
								if (!TourIsRunning)
										return;

								lock (stopTourLockObject)
								{
										// Waits until the move toward the current row has
										// finished.
										if (canMoveToNextTourRow())
										{
												// Wait for dwell time at previous position.
												int dwell = TourTable[TourTableRowIndex].Dwell * 1000; // in milliseconds
												// Dwell is in seconds: 5 sleeps 5000 ms, and 0 still
												// sleeps 1000 ms. The sleep holds the lock, so
												// StopTour from another thread blocks until it ends.
												Thread.Sleep(dwell != 0 ? dwell : 1000);

												goToNextTourRow();
												doTour();
										}
								}
						}
						finally
						{
								// Restarts polling only while the tour is still running.
								tourTimerMonitor.Enabled = TourIsRunning;
						}
				}

				/// <summary>
				/// Advances to the next enabled row and wraps to row 0 at the end. Each wrap moves
				/// the cycle counter up for endless tours and down for fixed ones. For example,
				/// with a total of 2 the counter goes 2, 1, 0, and doTour then stops the tour. If
				/// no row is enabled, the index is set past the end so doTour stops the tour.
				/// </summary>
				private void goToNextTourRow()
				{
						const string METHOD_NAME = "::goToNextTourRow";
						Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLogClass.UNCATEGORIZED, className + METHOD_NAME);

						int rowsChecked = 0;
						do
						{
								// With 3 rows all disabled, the fourth pass sets the index to 4,
								// which is above TourCount and so counts as an end.
								if (++rowsChecked > TourTable.TourCount)
								{
										TourTableRowIndex = TourTable.TourCount + 1;
										return;
								}
								++TourTableRowIndex;
								if (TourTableRowIndex >= TourTable.TourCount)
								{
										if (TourTotalCycleCount <= 0)
										{
												++TourCurrentCycleNumber;
										}
										else
										{
												--TourCurrentCycleNumber;
										}
										TourTableRowIndex = 0;
								}
						} while (TourTable[TourTableRowIndex].Enabled == false);
				}

				/// <summary>
				/// Checked before each move. It ends the tour when the head is gone, when the index
				/// is above the row count, when the total is negative, or when a fixed tour's
				/// counter has reached 0. An endless tour (total 0) ends only through the other
				/// cases or StopTour.
				/// </summary>
				private bool tourMustBeStopped()
				{
						const string METHOD_NAME = "::tourMustBeStopped";
						Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLogClass.UNCATEGORIZED, className + METHOD_NAME);

						if (PanTiltConnected == false)
						{
								Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, Debugging.TraceLogClass.MAJOR_ERROR, className + METHOD_NAME + ": " + "PanTiltConnected == false");
								return true;
						}

						if (TourTableRowIndex > TourTable.TourCount || TourTotalCycleCount < 0)
						{
								Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, Debugging.TraceLogClass.MAJOR_ERROR, className + METHOD_NAME + ": " + "tourIndex > TourTable.TourCount || numberOfCycles < 0");
								return true;
						}

						if (TourTotalCycleCount > 0 && TourCurrentCycleNumber <= 0)
								return true;

						return false;
				}

				/// <summary>
				/// Allows advancing unless something is still waiting and the head is not yet at
				/// the row's angles. A head already exactly at the target pan and tilt advances
				/// even when panTiltStopped never saw it move, and a zoom still changing does not
				/// hold the tour once the angles match.
				/// </summary>
				private bool canMoveToNextTourRow()
				{
						const string METHOD_NAME = "::canMoveToNextTourRow";
						Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLogClass.UNCATEGORIZED, className + METHOD_NAME);

						if (!TourIsRunning)
								return false;

						if (PanTiltConnected == false)
						{
								Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Error, Debugging.TraceLogClass.MAJOR_ERROR, className + METHOD_NAME + ": " + "PanTiltConnected == false");
								return false;
						}

						if (!((waitingForCamera() || waitingForPanTilt()) && (TourTable[TourTableRowIndex].PanAngle != PanTilt.OffsetCoordinates.Pan || TourTable[TourTableRowIndex].TiltAngle != PanTilt.OffsetCoordinates.Tilt)))
								return true;

						return false;
				}

				/// <summary>
				/// Assumes TourTable exists, as initializeProperties builds it.
				/// </summary>
				private void addNewTourTableRow(float panAngle, float tiltAngle, int speed, int zoom)
				{
						const string METHOD_NAME = "::addNewTourTableRow";
						Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLogClass.UNCATEGORIZED, className + METHOD_NAME);

						var newRow = TourTable.GetNewRow();
						newRow.PanAngle = panAngle;
						newRow.Speed = speed;
						newRow.TiltAngle = tiltAngle;
						newRow.Zoom = zoom;
						TourTable.Add(newRow);
				}

				/// <summary>
				/// Forwards only edits of existing rows to TourTableRowChanged.
				/// </summary>
				private void tourTable_TourRowChanged(object sender, TourDataRowChangeEventArgs args)
				{
						const string METHOD_NAME = "::tourTable_TourRowChanged";
						Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLogClass.UNCATEGORIZED, className + METHOD_NAME);

						if (args.Action != DataRowAction.Change)
						{
								return;
						}

						if (TourTableRowChanged != null)
						{
								TourTableRowChanged(sender, args);
						}
				}

				/// <summary>
				/// Validates an edited row through assertTourRow; other actions pass unchecked, and
				/// the exception leaves this handler inside the table's event.
				/// </summary>
				private void tourTable_TourRowChanging(object sender, TourDataRowChangeEventArgs args)
				{
						const string METHOD_NAME = "::tourTable_TourRowChanging";
						Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, Debugging.TraceLogClass.UNCATEGORIZED, className + METHOD_NAME);

						if (args.Action != DataRowAction.Change)
						{
								return;
						}

						assertTourRow(args.Row);
				}
				#endregion
		}
}
