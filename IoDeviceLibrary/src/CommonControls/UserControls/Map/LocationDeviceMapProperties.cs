/*
 * Holds the values a map needs to draw one location device: a connection-state icon, a selection
 * circle sized from that icon, a coordinate and a tooltip. Both constructors fill it through
 * InitializeProperties, which copies from a device or falls back to defaults. Setting the state
 * through SetConnectionState runs UpdateDeviceImage and then UpdateSelectionProperties, so the
 * icon and selection sizes follow the state. The Equals overloads compare state, location and
 * tooltip, either against another instance or against a device's own fields.
 */
using System;
using System.Drawing;

using System.Runtime.InteropServices;

using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;

using System.Diagnostics;

namespace CommonControls.UserControls.Map
{
	[ComVisible(false)]
	public class LocationDeviceMapProperties
	{
		#region Constants
		/// <summary>
		/// Prefix for every trace message, joined with each method's name.
		/// </summary>
		private const string className = "LocationDeviceMapProperties";
		#endregion

		#region Properties
		private ConnectionStateType connectionState;
		/// <summary>
		/// The setter assigns only the field, so Image and the selection sizes are refreshed only
		/// through SetConnectionState.
		/// </summary>
		public ConnectionStateType ConnectionState
		{
			get
			{
				return connectionState;
			}
			set
			{
				if (connectionState != value)
				{
					connectionState = value;
				}
			}
		}
		public Image Image { get; protected set; }
		public SpatialCoordinatesDataType Location { get; set; }
		/// <summary>
		/// Both selection values are derived from Image in UpdateSelectionProperties; only
		/// subclasses may set them directly.
		/// </summary>
		public int SelectionDiameter { get; protected set; }
		public int SelectionRadius { get; protected set; }
		public string ToolTip { get; set; }
		#endregion

		#region Constructors
		public LocationDeviceMapProperties()
		{
			string MethodName = "::LocationDeviceMapProperties()";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + MethodName);
			InitializeProperties();
		}
		public LocationDeviceMapProperties(ILocationDevice locationDevice)
		{
			string MethodName = "::LocationDeviceMapProperties(ILocationDevice)";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + MethodName);
			InitializeProperties(locationDevice);
		}
		#endregion

		#region Operator overloads
		/// <summary>
		/// Non-matching types and null give false; otherwise the protected two-argument overload
		/// compares state, location and tooltip.
		/// </summary>
		public override bool Equals(object obj)  // Override the virtual Equals(object) method
		{
			string MethodName = "::Equals";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + MethodName);
			if (obj == null)
			{ return false; }

			LocationDeviceMapProperties o = obj as LocationDeviceMapProperties;
			if (o == null)
			{ return false; }
			return Equals(this, o);
		}
		public virtual bool Equals(LocationDeviceMapProperties value)  // Implement the type-safe Equals() method
		{
			string MethodName = "::Equals";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + MethodName);
			if (value == null)
			{ return false; }
			return Equals(this, value);
		}
		/// <summary>
		/// Checks this instance against a device's current values, field by field, rather than
		/// against another instance.
		/// </summary>
		public virtual bool Equals(ILocationDevice value)  // Implement the type-safe Equals() method
		{
			string MethodName = "::Equals";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + MethodName);
			if (value == null)
			{ return false; }
			return Equals(this, value);
		}
		public override int GetHashCode()
		{
			string MethodName = "::GetHashCode";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + MethodName);
			return base.GetHashCode();
		}
		#endregion

		#region Member functions
		/// <summary>
		/// A null device resets to defaults; otherwise the state is applied first, which also picks
		/// the icon and selection sizes, then the coordinate and tooltip are copied.
		/// </summary>
		public virtual void InitializeProperties(ILocationDevice locationDevice)
		{
			string MethodName = "::InitializeProperties(ILocationDevice)";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + MethodName);
			if (locationDevice == null)
			{ InitializeProperties(); }
			else
			{
				// update THIS
				SetConnectionState(locationDevice.ConnectionState);
				Location = new SpatialCoordinatesDataType(locationDevice.Latitude, locationDevice.Longitude, locationDevice.Heading);
				ToolTip = locationDevice.ToString();
			}
		}
		#endregion

		#region Support functions
		/// <summary>
		/// Writes the backing field directly and then rebuilds the icon, which in turn rebuilds the
		/// selection sizes.
		/// </summary>
		protected void SetConnectionState(ConnectionStateType value)
		{
			string MethodName = "::SetConnectionState";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + MethodName);
			connectionState = value;
			UpdateDeviceImage();
		}

		protected virtual void UpdateDeviceImage()
		{
			string MethodName = "::UpdateDeviceImage";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + MethodName);
			// Blue is the fallback for Not_Connected and every state other than Cannot_Connect
			// (red) and Connected (green).
			Image img = CommonControls.Properties.Resources.bluecircle40x40x32;
			if (ConnectionState == ConnectionStateType.Cannot_Connect)
			{ img = CommonControls.Properties.Resources.redcircle40x40x32; }
			else if (ConnectionState == ConnectionStateType.Connected)
			{ img = CommonControls.Properties.Resources.greencircle40x40x32; }
			Image = img;
			UpdateSelectionProperties();
		}
		protected virtual void UpdateSelectionProperties()
		{
			string MethodName = "::UpdateSelectionProperties";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + MethodName);
			//////////////////////////////////////////////////////
			// calculate the selection radius and diameter
			// based upon the image width and height
			double x = Image.Width / 2;
			// Width and Height are halved with integer division before widening, so a 41-pixel
			// side gives 20, not 20.5.
			double y = Image.Height / 2;
			// The radius is half the image diagonal, so the circle encloses the whole rectangle:
			// for 40x40, sqrt(20*20 + 20*20) is about 28.28, giving radius 28 and diameter
			// round(56.57) = 57, not 2 * 28.
			double radius = Math.Sqrt((x * x) + (y * y));
			SelectionRadius = (int)Math.Round(radius);
			SelectionDiameter = (int)Math.Round(radius * 2);
		}

		protected virtual void InitializeProperties()
		{
			string MethodName = "::InitializeProperties";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + MethodName);
			// Called first so Image and the selection sizes are set before anything reads them.
			SetConnectionState(ConnectionStateType.Not_Connected);
			Location = new SpatialCoordinatesDataType();
			ToolTip = string.Empty;
		}
		#endregion

		#region Operator overload support functions
		/// <summary>
		/// Two nulls count as equal and one null as unequal; Image and selection sizes are not
		/// compared because they follow from the state.
		/// </summary>
		protected virtual bool Equals(LocationDeviceMapProperties a, LocationDeviceMapProperties b)
		{
			string MethodName = "::Equals";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + MethodName);
			if (a == null && b == null)
			{ return true; }
			else if (a == null || b == null)
			{ return false; }
			if (a.ConnectionState != b.ConnectionState)
			{ return false; }
			if (a.Location != b.Location)
			{ return false; }
			if (a.ToolTip != b.ToolTip)
			{ return false; }
			return true;
		}
		/// <summary>
		/// Mirrors InitializeProperties(ILocationDevice): Course is matched against Heading, and
		/// the tooltip against the device's ToString().
		/// </summary>
		protected virtual bool Equals(LocationDeviceMapProperties a, ILocationDevice b)
		{
			string MethodName = "::Equals";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + MethodName);
			if (a == null && b == null)
			{ return true; }
			else if (a == null || b == null)
			{ return false; }
			if (a.ConnectionState != b.ConnectionState)
			{ return false; }
			if (a.Location.Latitude != b.Latitude)
			{ return false; }
			if (a.Location.Longitude != b.Longitude)
			{ return false; }
			if (a.Location.Course != b.Heading)
			{ return false; }
			if (a.ToolTip != b.ToString())
			{ return false; }
			return true;
		}
		#endregion
	}
}
