/*=================================================================================================
*          CommonControls.UserControls.DeviceManagers.MulticastStreamManagerUserControl.cs
==================================================================================================*/
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Net;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Serialization;

using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;


namespace CommonControls.UserControls.DeviceManagers
{
	#region Public Interfaces

	/// <summary>
	/// Provides a base Windows Forms control for editing a device manager's multicast endpoints and
	/// its broadcast address and port. It holds one device manager reference. It subscribes to that
	/// manager's events and, when the manager is an IRoutingSchemeManager, to its multicaster's
	/// PropertyChanged. Events raised on other threads are re-posted to the UI thread with
	/// BeginInvoke, then routed by property name to virtual Handle hooks. Most of these hooks only
	/// trace here and are meant to be overridden. Protected endpoint helpers wrap the multicaster
	/// behind null checks that return sentinel values. AddMulticastEndPoint builds new endpoints
	/// from the Default designer properties, and the validators report bad input in a message box.
	/// </summary>
	[ComVisible( false )]
	public class MulticastStreamManagerUserControl : UserControlBase, IMulticastStreamManager, IDeviceManagerUserControl
	{
		#region Constants

		//==============================================================================================
		//  Class Constants
		//==============================================================================================
		private const string className = "MulticastStreamManagerUserControl";

		/// <summary>
		///   The default multicast enabled state.
		/// </summary>
		protected const bool DEFAULT_MULTICAST_ENABLED_STATE = false;

		/// <summary>
		///   The default multicast group name.
		/// </summary>
		protected const string DEFAULT_MULTICAST_GROUP_NAME = "Multicast Group";

		/// <summary>
		///   The default multicast ip address.
		/// </summary>
		protected const string DEFAULT_MULTICAST_IP_ADDRESS = "229.1.1.1";

		/// <summary>
		///   The default multicast port.
		/// </summary>
		protected const int DEFAULT_MULTICAST_PORT = 3030;

		//==============================================================================================
		//  Private Class Enumerations
		//==============================================================================================
		/// <summary>
		///   Enumeration of the id for the broadcast field types.
		/// </summary>
		protected enum BroadcastFieldType
		{
			/// <summary>
			/// The ids are 0 and 1 explicitly, and port follows ip_address, so it takes the value
			/// 2.
			/// </summary>
			group_name = 0,
			ip_address = 1,
			port,
		}

		/// <summary>
		///   Enumeration of the id for the multicast groups data grid field types.
		/// </summary>
		protected enum MulticastManagerFieldType
		{
			/// <summary>
			/// Every member has an explicit id, so the values stay 0 to 3 in this order even if
			/// members are rearranged.
			/// </summary>
			group_name = 0,
			enabled = 1,
			ip_address = 2,
			port = 3,
		}

		#endregion
		#region Private Class Data 


		//==============================================================================================
		//   Private Instance Data
		//==============================================================================================

		private IDeviceManager deviceManager = null;

		// instance of the event handlers such that they can be disconnected later
		private PropertyChangedEventHandler eventHandlerDeviceManagerPropertyChanged;
		/// <summary>
		/// Each handler is kept in a field so that the later -= removes the same delegate instance
		/// that += added. A freshly created delegate would not be the instance that was added.
		/// </summary>
		private EventHandler<DevicePropertyChangedEventArgs> eventHandlerDevicePropertyChanged;
		/// <summary>
		/// This field is protected rather than private so that subclasses can hook or unhook the
		/// multicaster handler themselves. BeginInvoke also re-posts this same instance when
		/// marshalling to the UI thread.
		/// </summary>
		protected PropertyChangedEventHandler EventHandlerMulticasterPropertyChanged;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#endregion
		#region Public Methods ...


		//==============================================================================================
		//   Public Methods
		//==============================================================================================
		public MulticastStreamManagerUserControl()
		{
			// The designer layout runs first, then initializeProperties creates the handler
			// delegates and the defaults. Any DeviceManager assignment therefore finds the
			// handlers already built.
			string methodName = "::MulticastStreamManagerUserControl";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, MessageType.METHOD_NAME, className + methodName );

			InitializeComponent();
			initializeProperties();
		}

		#region Default Value Helper Methods
		/// <summary>
		/// Resets the default value for DefaultMulticastEnabledState
		/// </summary>
		public void ResetDefaultMulticastEnabledState()
		{
			// False here is the same value as DEFAULT_MULTICAST_ENABLED_STATE, and it is also what
			// initializeProperties assigns.
			this.DefaultMulticastEnabledState = false;
		}

		/// <summary>
		/// Determines if the property matches the default value
		/// </summary>
		public bool ShouldSerializeDefaultMulticastEnabledState()
		{
			// Returns false whatever the current value of the property is.
			return false;
		}


		/// <summary>
		/// Resets the default value for DefaultMulticastGroupName
		/// </summary>
		public void ResetDefaultMulticastGroupName()
		{
			this.DefaultMulticastGroupName = DEFAULT_MULTICAST_GROUP_NAME;
		}

		/// <summary>
		/// Determines if the property matches the default value
		/// </summary>
		public string ShouldSerializeDefaultMulticastGroupName()
		{
			// Returns the default constant itself, whatever the current property value is.
			return DEFAULT_MULTICAST_GROUP_NAME;
		}


		/// <summary>
		/// Resets the default value for DefaultMulticastIpAddress
		/// </summary>
		public void ResetDefaultMulticastIpAddress()
		{
			this.DefaultMulticastIpAddress = DEFAULT_MULTICAST_IP_ADDRESS;
		}

		/// <summary>
		/// Determines if the property matches the default value
		/// </summary>
		public string ShouldSerializeDefaultMulticastIpAddress()
		{
			return DEFAULT_MULTICAST_IP_ADDRESS;
		}


		/// <summary>
		/// Resets the default value for DefaultMulticastPort
		/// </summary>
		public void ResetDefaultMulticastPort()
		{
			this.DefaultMulticastPort = DEFAULT_MULTICAST_PORT;
		}

		/// <summary>
		/// Determines if the property matches the default value
		/// </summary>
		public int ShouldSerializeDefaultMulticastPort()
		{
			return DEFAULT_MULTICAST_PORT;
		}

		#endregion


		#region Public Methods
		/// <summary>
		/// In this class this only traces. Subclasses override it to load their own settings.
		/// </summary>
		public virtual void LoadOptionSettings()
		{
			string methodName = "::LoadOptionSettings";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, MessageType.METHOD_NAME, className + methodName );
		}

		#endregion
		#endregion
		#region Protected Methods ...


		//==============================================================================================
		//   Protected Methods
		//==============================================================================================
		#region Base Class Methods ... 


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose( bool disposing )
		{
			// Designer components are disposed only on the explicit disposing path. The call to
			// dispose() below runs on both paths and detaches this control from the device
			// manager's events.
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );

			// If this step were left out, the device manager would keep delegates pointing at this
			// control. It would then keep calling into the control after disposal.
			dispose();
		}


		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();

			// PanelMain
			// 
			this.PanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.PanelMain.Size = new System.Drawing.Size( 381, 342 );

			// MulticastStreamManagerUserControl
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
			this.Name = className;
			this.Size = new System.Drawing.Size( 381, 342 );

			this.ResumeLayout( false );

		}
		#endregion


		#region Endpoint Management Methods
		/// <summary>
		/// Builds an endpoint from the Default properties, makes its address unique among the
		/// existing endpoints on the default port, and adds it. It returns -1 when there is no
		/// multicaster, otherwise whatever the overload returns.
		/// </summary>
		protected virtual int AddMulticastEndPoint()
		{
			string methodName = "::AddMulticastEndPoint";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, MessageType.METHOD_NAME, className + methodName );

			// Multicaster is null when DeviceManager is null or is not an IRoutingSchemeManager.
			if( Multicaster == null )
			{
				Debugging.TRACE_EVENT( TraceEventType.Warning, MessageType.ERROR, className + methodName + ": MulticastEndpointList == null" );
				return -1;
			}

			MulticastEndPoint endPoint = new MulticastEndPoint();
			endPoint.Enabled = DefaultMulticastEnabledState;
			// The list is empty here, so the new endpoint is enabled whatever
			// DefaultMulticastEnabledState says.
			if( this.MulticastEndPointCount <= 0 )
			{
				// The first endpoint is always enabled
				endPoint.Enabled = true;
			}                
			endPoint.Port = DefaultMulticastPort;
			// The number is the current count plus one. With two endpoints already present and the
			// default name, this gives "Multicast Group 3".
			endPoint.GroupName = DefaultMulticastGroupName + " " + ( this.MulticastEndPointCount + 1 ).ToString();
			endPoint.AddressString = DefaultMulticastIpAddress;

			// This counter sets the replacement last octet. It counts up from 2 on the first
			// collision, whatever the default address's last octet is.
			int addressOctet = 1;
			for( int i = 0; i < Multicaster.EndPointCount; i ++ )
			{
				// A collision needs both the same address string and the default port. An existing
				// endpoint at the same address on another port does not count.
				if( Multicaster.MulticastEndPoints[ i ].AddressString == endPoint.AddressString && Multicaster.MulticastEndPoints[ i ].Port == DefaultMulticastPort )
				{
					i = -1;
					++addressOctet;
					// This keeps everything up to and including the last dot and replaces only the
					// final octet.
					endPoint.AddressString = endPoint.AddressString.Substring( 0, endPoint.AddressString.LastIndexOf( '.' ) + 1 ) + addressOctet.ToString();
				}
			}

			// Hands the finished endpoint to the overload, which checks Multicaster again before
			// adding.
			return AddMulticastEndPoint( endPoint );
		}

		protected virtual int AddMulticastEndPoint( MulticastEndPoint endPoint )
		{
			string methodName = "::AddMulticastEndPoint";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, MessageType.METHOD_NAME, className + methodName );

			if( Multicaster == null )
			{
				Debugging.TRACE_EVENT( TraceEventType.Warning, MessageType.ERROR, className + methodName + ": MulticastEndpointList == null" );
				return -1;
			}

			// Multicaster is typed as IMulticastStreamDevice, so this cast throws
			// InvalidCastException if the device does not also implement IMulticaster. The return
			// value of AddEndPoint is passed through unchanged.
			return ( (IMulticaster)Multicaster ).AddEndPoint( endPoint );
		}

		/// <summary>
		/// Does nothing but trace when there is no multicaster. Otherwise it inserts at index
		/// through the IMulticaster cast, which has the same cast rule as the add overload.
		/// </summary>
		protected virtual void InsertMulticastEndPoint( int index, MulticastEndPoint endPoint )
		{
			string methodName = "::InsertMulticastEndPoint";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, MessageType.METHOD_NAME, className + methodName );

			if( Multicaster == null )
			{
				Debugging.TRACE_EVENT( TraceEventType.Warning, MessageType.ERROR, className + methodName + ": MulticastEndpointList == null" );
				return;
			}

			( (IMulticaster)Multicaster ).InsertEndPoint( index, endPoint );
		}

		/// <summary>
		/// No bounds check is made here, so the index goes to RemoveEndPoint as given.
		/// </summary>
		protected virtual void RemoveMulticastEndPoint( int index )
		{
			string methodName = "::RemoveMulticastEndPoint";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, MessageType.METHOD_NAME, className + methodName );

			if( Multicaster == null )
			{
				Debugging.TRACE_EVENT( TraceEventType.Warning, MessageType.ERROR, className + methodName + ": Multicaster == null" );
				return;
			}

			Multicaster.RemoveEndPoint( index );
		}

		/// <summary>
		/// This is the only endpoint getter that checks bounds itself. It returns null both when
		/// there is no multicaster and when index is outside 0 to count minus 1.
		/// </summary>
		protected MulticastEndPoint GetMulticastEndPoint( int index )
		{
			string methodName = "::GetMulticastEndPoint";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, MessageType.METHOD_NAME, className + methodName );

			if( Multicaster == null )
			{
				Debugging.TRACE_EVENT( TraceEventType.Warning, MessageType.ERROR, className + methodName + ": Multicaster == null" );
				return null;
			}

			if( index < 0 || index >= this.MulticastEndPointCount )
			{
				Debugging.TRACE_EVENT( TraceEventType.Warning, MessageType.ERROR, className + methodName + ": index < 0 || index >= this.MulticastEndPointCount" );
				return null;
			}

			return Multicaster.MulticastEndPoints[ index ];
		}

		/// <summary>
		/// Returns false when there is no multicaster. The index is not checked here and goes
		/// straight to the multicaster.
		/// </summary>
		protected virtual bool GetMulticastEndPointEnableState( int index )
		{
			string methodName = "::GetMulticastEndPointEnableState";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, MessageType.METHOD_NAME, className + methodName );

			if( Multicaster == null )
			{
				Debugging.TRACE_EVENT( TraceEventType.Warning, MessageType.ERROR, className + methodName + ": Multicaster == null" );
				return false;
			}

			return Multicaster.GetEndPointEnableState( index );
		}

		protected virtual void SetMulticastEndPointEnableState( int index, bool value )
		{
			string methodName = "::SetMulticastEndPointEnableState";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, MessageType.METHOD_NAME, className + methodName );

			if( Multicaster == null )
			{
				Debugging.TRACE_EVENT( TraceEventType.Warning, MessageType.ERROR, className + methodName + ": Multicaster == null" );
				return;
			}

			Multicaster.SetEndPointEnableState( index, value );
		}

		/// <summary>
		/// The sentinel is an empty string when there is no multicaster. The index goes to the
		/// multicaster unchecked.
		/// </summary>
		protected string GetMulticastEndPointGroupName( int index )
		{
			string methodName = "::GetMulticastEndPointGroupName";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, MessageType.METHOD_NAME, className + methodName );

			if( Multicaster == null )
			{
				Debugging.TRACE_EVENT( TraceEventType.Warning, MessageType.ERROR, className + methodName + ": Multicaster == null" );
				return string.Empty;
			}

			return Multicaster.GetEndPointGroupName( index );
		}

		/// <summary>
		/// Like the other setters, this one silently does nothing but trace when there is no
		/// multicaster.
		/// </summary>
		protected virtual void SetMulticastEndPointGroupName( int index, string value )
		{
			string methodName = "::SetMulticastEndPointGroupName";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, MessageType.METHOD_NAME, className + methodName );

			if( Multicaster == null )
			{
				Debugging.TRACE_EVENT( TraceEventType.Warning, MessageType.ERROR, className + methodName + ": Multicaster == null" );
				return;
			}

			Multicaster.SetEndPointGroupName( index, value );
		}

		protected string GetMulticastEndPointIpAddress( int index )
		{
			string methodName = "::GetMulticastEndPointIpAddress";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, MessageType.METHOD_NAME, className + methodName );

			if( Multicaster == null )
			{
				Debugging.TRACE_EVENT( TraceEventType.Warning, MessageType.ERROR, className + methodName + ": Multicaster == null" );
				return string.Empty;
			}

			return Multicaster.GetEndPointIpAddress( index );
		}

		protected virtual void SetMulticastEndPointIpAddress( int index, string value )
		{
			string methodName = "::SetMulticastEndPointIpAddress";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, MessageType.METHOD_NAME, className + methodName );

			if( Multicaster == null )
			{
				Debugging.TRACE_EVENT( TraceEventType.Warning, MessageType.ERROR, className + methodName + ": Multicaster == null" );
				return;
			}

			Multicaster.SetEndPointIpAddress( index, value );
		}

		/// <summary>
		/// The sentinel is -1 when there is no multicaster, so callers can tell it apart from the
		/// valid ports 0 to 65535.
		/// </summary>
		protected int GetMulticastEndPointPort( int index )
		{
			string methodName = "::GetMulticastEndPointPort";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, MessageType.METHOD_NAME, className + methodName );

			if( Multicaster == null )
			{
				Debugging.TRACE_EVENT( TraceEventType.Warning, MessageType.ERROR, className + methodName + ": Multicaster == null" );
				return -1;
			}

			return Multicaster.GetEndPointPort( index );
		}

		protected virtual void SetMulticastEndPointPort( int index, int value )
		{
			string methodName = "::SetMulticastEndPointPort";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, MessageType.METHOD_NAME, className + methodName );

			if( Multicaster == null )
			{
				Debugging.TRACE_EVENT( TraceEventType.Warning, MessageType.ERROR, className + methodName + ": Multicaster == null" );
				return;
			}

			Multicaster.SetEndPointPort( index, value );
		}


		/// <summary>
		/// The broadcast endpoint is the multicaster's RemoteIpAddress and RemotePort, not an entry
		/// in its endpoint list.
		/// </summary>
		protected string GetBroadcastEndPointIpAddress()
		{
			string methodName = "::GetBroadcastEndPointIpAddress";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, MessageType.METHOD_NAME, className + methodName );

			if( Multicaster == null )
			{
				Debugging.TRACE_EVENT( TraceEventType.Warning, MessageType.ERROR, className + methodName + ": Multicaster == null" );
				return string.Empty;
			}

			return Multicaster.RemoteIpAddress;
		}

		protected virtual void SetBroadcastEndPointIpAddress( string value )
		{
			string methodName = "::SetBroadcastEndPointIpAddress";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, MessageType.METHOD_NAME, className + methodName );

			if( Multicaster == null )
			{
				Debugging.TRACE_EVENT( TraceEventType.Warning, MessageType.ERROR, className + methodName + ": Multicaster == null" );
				return;
			}

			Multicaster.RemoteIpAddress = value;
		}

		/// <summary>
		/// Returns -1 when there is no multicaster.
		/// </summary>
		protected int GetBroadcastEndPointPort()
		{
			string methodName = "::GetBroadcastEndPointPort";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, MessageType.METHOD_NAME, className + methodName );

			if( Multicaster == null )
			{
				Debugging.TRACE_EVENT( TraceEventType.Warning, MessageType.ERROR, className + methodName + ": Multicaster == null" );
				return -1;
			}

			return Multicaster.RemotePort;
		}

		protected virtual void SetBroadcastEndPointPort( int value )
		{
			string methodName = "::SetBroadcastEndPointPort";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, MessageType.METHOD_NAME, className + methodName );

			if( Multicaster == null )
			{
				Debugging.TRACE_EVENT( TraceEventType.Warning, MessageType.ERROR, className + methodName + ": Multicaster == null" );
				return;
			}

			Multicaster.RemotePort = value;
		}
		#endregion
		#region Data Validation Methods ...


		protected bool IsMulticastIpAddressValid( string value )
		{
			string methodName = "::IsMulticastIpAddressValid";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, MessageType.METHOD_NAME, className + methodName );	

			if( string.IsNullOrEmpty( value ) )
			{
				string message = "Multicast IP address cannot be null or empty.";
				ShowDataError( message );
				return false;
			}
			// A value with no dot would also fail the count check below. This step gives it its
			// own message.
			if( false == value.Contains( "." ) )
			{
				string message = "Invalid multicast IP address format: " + value;
				ShowDataError( message );
				return false;
			}

			string[] octets = value.Split( '.' );
			// Split keeps empty parts, so "229.1..1" has four parts. Its empty part then fails to
			// parse in the loop below.
			if( octets.Length != 4 )
			{
				string message = "Invalid multicast IP address octet count: " + value;
				ShowDataError( message );
				return false;
			}

			foreach( string octet in octets )
			{
				int octetValue = 0;
				bool success = int.TryParse( octet, out octetValue );
				// Each part must parse as an int between 0 and 255 inclusive.
				if( ( !success || octetValue < 0 ) || octetValue > 255 )
				{
					string message = "Multicast IP address octet out of range: " + octet;
					ShowDataError( message );
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Accepts any integer from 0 to 65535 inclusive. A null, empty or non-numeric string fails
		/// TryParse and gets the same out-of-range message.
		/// </summary>
		protected bool IsMulticastPortValid( string value )
		{
			string methodName = "::IsMulticastPortValid";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, MessageType.METHOD_NAME, className + methodName );	

			int intValue = 0;
			bool success = int.TryParse( value, out intValue );
			if( ( !success || intValue < 0 ) || intValue > 65535 )
			{
				string message = "Multicast port out of range: " + value;
				ShowDataError( message );
				return false;
			}

			return true;
		}

		protected bool IsMulticastEndPointValid( string ipAddress, string port )
		{
			string methodName = "::IsMulticastEndPointValid";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, MessageType.METHOD_NAME, className + methodName );	

			return true;
		}
		#endregion
		#region Helper Methods
		protected string CalculateBroadcastIpAddress( string subnetMask )
		{
			string methodName = "::CalculateBroadcastIpAddress";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, MessageType.METHOD_NAME, className + methodName );	

			string calculatedIpAddress = string.Empty;
			try
			{
				List<IPAddress> ipAddresses = new List<IPAddress>();
				ipAddresses.Clear();

				// Looks up the machine's own addresses through DNS. The loop below takes the first
				// one that passes the IPv4 check.
				string myHost = Dns.GetHostName();
				ipAddresses.AddRange( Dns.GetHostAddresses( myHost ) );

				string ipAddress = IPAddress.Broadcast.ToString();
				foreach( IPAddress ip in ipAddresses )
				{
					if( CommonUtilities.IsValidIpVersion4Address( ip.ToString() ) )
					{
						ipAddress = ip.ToString();
						break;
					}
				}

				string[] subnetOctets = subnetMask.Split( '.' );
				string[] ipOctets = ipAddress.Split( '.' );
				string[] ipAddressValues = new string[ipOctets.Length];
				byte[] subnetBytes = new byte[subnetOctets.Length];
				byte[] ipBytes = new byte[ipAddressValues.Length];
				for( int i = 0; i < subnetOctets.Length; i++ )
				{
					subnetBytes[i] = byte.Parse( subnetOctets[i] );
					subnetBytes[i] = (byte)~subnetBytes[i];
				}
				for( int i = 0; i < ipBytes.Length; i++ )
				{
					ipBytes[i] = byte.Parse( ipOctets[i] );
					// ORing with the inverted mask sets every host bit. For example, 20 | 255
					// gives 255 in the last octet.
					ipBytes[i] = (byte)( ipBytes[i] | subnetBytes[i] );
					ipAddressValues[i] = ipBytes[i].ToString();
				}
				calculatedIpAddress = string.Join( ".", ipAddressValues );
			}
			catch( Exception exception )
			{
				Debugging.TRACE_EVENT( TraceEventType.Error, MessageType.EXCEPTION, className + methodName + ": " + exception.ToString() );
			}

			return calculatedIpAddress;
		}
		#endregion


		#region Subscribe & Unsubscribe Methods
		/// <summary>
		/// Adds this control's stored handlers to the manager. When the manager routes schemes, it
		/// also hooks that manager's multicaster. The multicaster is read from the deviceManager
		/// field rather than from value, so value must be the current field. setDeviceManager keeps
		/// to this by assigning before subscribing and unsubscribing before reassigning.
		/// </summary>
		protected virtual void SubscribeDeviceManagerEvents( IDeviceManager value )
		{
			string methodName = "::SubscribeDeviceManagerEvents";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, MessageType.METHOD_NAME, className + methodName );	

			if( value != null )
			{
				value.PropertyChanged += eventHandlerDeviceManagerPropertyChanged;
				value.DevicePropertyChanged += eventHandlerDevicePropertyChanged;
				if( value is IRoutingSchemeManager )
				{
					SubscribeMulticasterEvents( ( (IRoutingSchemeManager)deviceManager ).Multicaster );
				}
			}
		}

		/// <summary>
		/// This mirrors the subscribe method and has the same rule: value must be the current
		/// deviceManager field. That way the multicaster unhooked is the one belonging to that
		/// manager.
		/// </summary>
		protected virtual void UnsubscribeDeviceManagerEvents( IDeviceManager value )
		{
			string methodName = "::UnsubscribeDeviceManagerEvents";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, MessageType.METHOD_NAME, className + methodName );	

			if( value != null )
			{
				value.PropertyChanged -= eventHandlerDeviceManagerPropertyChanged;
				value.DevicePropertyChanged -= eventHandlerDevicePropertyChanged;
				if( value is IRoutingSchemeManager )
				{
					UnsubscribeMulticasterEvents( ( (IRoutingSchemeManager)deviceManager ).Multicaster );
				}
			}
		}

		/// If the  delivery multicaster type supports events, this is where they will be handled.
		protected virtual void SubscribeMulticasterEvents( IMulticastStreamDevice value )
		{
			string methodName = "::SubscribeMulticasterEvents";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, MessageType.METHOD_NAME, className + methodName );	

			if( value != null )
			{
				// A null device is skipped, so a routing manager with no multicaster is still
				// hooked for its own events.
				value.PropertyChanged += EventHandlerMulticasterPropertyChanged;
			}
		}

		/// If the  delivery multicaster type supports events, this is where they will be handled.
		protected virtual void UnsubscribeMulticasterEvents( IMulticastStreamDevice value )
		{
			string methodName = "::UnsubscribeMulticasterEvents";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, MessageType.METHOD_NAME, className + methodName );	

			if( value != null )
			{
				value.PropertyChanged -= EventHandlerMulticasterPropertyChanged;
			}
		}
		#endregion


		#region Event Handling Methods
		/// <summary>
		/// Traces the message at warning level, then shows it in a modal dialog with an OK button
		/// and an error icon through the base class's ShowMessageDialog.
		/// </summary>
		protected void ShowDataError( string message )
		{
			string methodName = "::ShowDataError";
			Debugging.TRACE_EVENT( TraceEventType.Warning, MessageType.METHOD_NAME, className + methodName + ": " + message );

			string caption = "Input Out of Range";

			MessageBoxIcon icon = MessageBoxIcon.Hand;
			MessageBoxButtons button = MessageBoxButtons.OK;

			DialogResult result = this.ShowMessageDialog( message, caption, button, icon );
		}


		/// <summary>
		/// Runs whenever a different manager is assigned, including null. It calls every refresh
		/// hook in a fixed order, so overrides may rely on the device list being refreshed before
		/// the selection, and the multicaster before the routing scheme.
		/// </summary>
		protected virtual void HandleDeviceManagerChanged()
		{
			string methodName = "::HandleDeviceManagerChanged";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, MessageType.METHOD_NAME, className + methodName );	

			HandleDeviceManagerDeviceListChanged();
			HandleDeviceManagerSelectedDeviceChanged();
			HandleMulticasterListChanged();
			// An empty name matches no case in HandleMulticasterPropertyChanged, so the list
			// handler is not called a second time in the base class.
			HandleMulticasterPropertyChanged( string.Empty );
			HandleRoutingSchemeChanged();
		}

		/// <summary>
		/// Routes the change by property name. "State" returns early, and any other name, including
		/// an empty one from a null event, results in no further call.
		/// </summary>
		protected virtual void HandleDeviceManagerPropertyChanged( string propertyName )
		{
			string methodName = "::HandleDeviceManagerPropertyChanged";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, MessageType.METHOD_NAME, className + methodName );

			if( propertyName == "DeviceList" )
			{
				HandleDeviceManagerDeviceListChanged();
			}
			else if( propertyName == "SelectedDevice" )
			{
				HandleDeviceManagerSelectedDeviceChanged();
			}
			else if( propertyName == "State" )
			{
				return;
			}
			else if( propertyName == "RoutingScheme" )
			{
				HandleRoutingSchemeChanged();
			}
		}

		/// <summary>
		/// These hooks only trace in this class. Subclasses override them to refresh their views.
		/// </summary>
		protected virtual void HandleDeviceManagerDeviceListChanged()
		{
			string methodName = "::HandleDeviceManagerDeviceListChanged";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, MessageType.METHOD_NAME, className + methodName );	
		}

		protected virtual void HandleDeviceManagerSelectedDeviceChanged()
		{
			string methodName = "::HandleDeviceManagerSelectedDeviceChanged";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, MessageType.METHOD_NAME, className + methodName );	
		}

		protected virtual void HandleDevicePropertyChanged( DevicePropertyChangedEventArgs e )
		{
			string methodName = "::HandleDevicePropertyChanged";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, MessageType.METHOD_NAME, className + methodName );	
		}

		protected virtual void HandleMulticasterListChanged()
		{
			string methodName = "::HandleMulticasterListChanged";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, MessageType.METHOD_NAME, className + methodName );	
		}

		/// <summary>
		/// Only "MulticastSocketList" leads to a list refresh. Any other name is only traced here.
		/// </summary>
		protected virtual void HandleMulticasterPropertyChanged( string propertyName )
		{
			string methodName = "::HandleMulticasterPropertyChanged";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, MessageType.METHOD_NAME, className + methodName );	

			if( propertyName == "MulticastSocketList" )
			{
				HandleMulticasterListChanged();
			}
		}

		protected virtual void HandleRoutingSchemeChanged()
		{
			string methodName = "::HandleRoutingSchemeChanged";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, MessageType.METHOD_NAME, className + methodName );	
		}

		#endregion
		#endregion
		#region Initialization and Disposal Methods


		//==============================================================================================
		//  Private Initialization & Disposal Methods
		//==============================================================================================
		private void initializeProperties()
		{
			// Creates each handler delegate once so subscribe and unsubscribe work with the same
			// instances. The defaults are set to the same constants that the DefaultValue
			// attributes name.
			string methodName = "::initializeProperties";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, MessageType.METHOD_NAME, className + methodName );	

			this.eventHandlerDeviceManagerPropertyChanged = new PropertyChangedEventHandler( deviceManager_PropertyChanged );
			this.eventHandlerDevicePropertyChanged = new EventHandler<DevicePropertyChangedEventArgs>( deviceManager_DevicePropertyChanged );
			this.EventHandlerMulticasterPropertyChanged = new PropertyChangedEventHandler( multicaster_PropertyChanged );

			this.DefaultMulticastEnabledState = DEFAULT_MULTICAST_ENABLED_STATE;
			this.DefaultMulticastGroupName = DEFAULT_MULTICAST_GROUP_NAME;
			this.DefaultMulticastIpAddress = DEFAULT_MULTICAST_IP_ADDRESS;
			this.DefaultMulticastPort = DEFAULT_MULTICAST_PORT;
		}

		private void dispose()
		{
			string methodName = "::dispose";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, MessageType.METHOD_NAME, className + methodName );

			// Detaches from the current manager and, through it, from its multicaster. If
			// DeviceManager is null, the unsubscribe method does nothing.
			UnsubscribeDeviceManagerEvents( this.DeviceManager );
		}
		#endregion
		#region Private Properties


		//==============================================================================================
		//  Private Properties
		//==============================================================================================

		#endregion
		#region Private Methods ... 


		#endregion
		#region Event Handling Methods


		//==============================================================================================
		//   Event Handling Methods
		//==============================================================================================
		/// <summary>
		/// Set the device manager to use.
		/// </summary>
		/// <param name="value">A device manager instance.</param>
		private void setDeviceManager( IDeviceManager value )
		{
			// The order matters: unhook the old manager, store the new one, hook it, then refresh
			// everything. Hooking before the field is assigned would read the multicaster from the
			// old manager.
			string methodName = "::setDeviceManager";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, MessageType.METHOD_NAME, className + methodName );	

			UnsubscribeDeviceManagerEvents( this.deviceManager );
			this.deviceManager = value;
			SubscribeDeviceManagerEvents( this.deviceManager );

			// This runs even when the new manager is null, so overrides clear their views on
			// detach.
			HandleDeviceManagerChanged();
		}

		/// <summary>
		/// Handles property changed events from the device manager.
		/// </summary>
		/// <param name="sender">The device manager.</param>
		/// <param name="e">A property changed event arguments instance containing information about the property that has changed.</param>
		private void deviceManager_PropertyChanged( object sender, PropertyChangedEventArgs e )
		{
			string methodName = "::deviceManager_PropertyChanged";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, MessageType.METHOD_NAME, className + methodName );	

			// Off the UI thread, the same stored delegate is re-posted with BeginInvoke. When it
			// runs on the UI thread, InvokeRequired is false and the else branch handles it. If
			// BeginInvoke throws, for example before the control's handle exists, the exception is
			// traced and the event is dropped.
			if( this.InvokeRequired )
			{
				try
				{
					this.BeginInvoke( this.eventHandlerDeviceManagerPropertyChanged, new object[] { sender, e } );
				}
				catch( Exception exception )
				{
					string message = ": BeginInvoke Exception: " + exception.ToString();
					Debugging.TRACE_EVENT( TraceEventType.Error, MessageType.EXCEPTION, className + methodName + message );
				}
			}
			else
			{
				string propertyName = string.Empty;
				// A null args object becomes an empty name, which
				// HandleDeviceManagerPropertyChanged ignores.
				if( null != e )
				{
					propertyName = e.PropertyName;
				}

				HandleDeviceManagerPropertyChanged( propertyName );
			}
		}

		/// <summary>
		/// Handles device property changed events from the device manager.
		/// </summary>
		/// <param name="sender">The device manager.</param>
		/// <param name="e">A device property changed event arguments instance containing information about the property that has changed.</param>
		private void deviceManager_DevicePropertyChanged( object sender, DevicePropertyChangedEventArgs e )
		{
			string methodName = "::deviceManager_DevicePropertyChanged";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, MessageType.METHOD_NAME, className + methodName );	

			// This uses the same marshalling pattern as deviceManager_PropertyChanged, re-posting
			// the stored device-property handler.
			if( this.InvokeRequired )
			{
				try
				{
					this.BeginInvoke( this.eventHandlerDevicePropertyChanged, new object[] { sender, e } );
				}
				catch( Exception exception )
				{
					string message = ": BeginInvoke Exception: " + exception.ToString();
					Debugging.TRACE_EVENT( TraceEventType.Error, MessageType.EXCEPTION, className + methodName + message );
				}
			}
			else
				HandleDevicePropertyChanged( e );
		}

		/// <summary>
		/// Handles property changed events from the delivery multicaster.
		/// </summary>
		/// <param name="sender">The delivery multicaster.</param>
		/// <param name="e">A property changed event arguments instance containing information about the property that has changed.</param>
		private void multicaster_PropertyChanged( object sender, PropertyChangedEventArgs e )
		{
			string methodName = "::multicaster_PropertyChanged";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, MessageType.METHOD_NAME, className + methodName );	

			// This uses the same marshalling pattern for multicaster events. On the UI thread, a
			// null args object becomes an empty name, which triggers no list refresh.
			if( this.InvokeRequired )
			{
				try
				{
					this.BeginInvoke( this.EventHandlerMulticasterPropertyChanged, new object[] { sender, e } );
				}
				catch( Exception exception )
				{
					string message = ": BeginInvoke Exception: " + exception.ToString();
					Debugging.TRACE_EVENT( TraceEventType.Error, MessageType.EXCEPTION, className + methodName + message );
				}
			}
			else
			{
				string propertyName = string.Empty;
				if( null != e )
				{
					propertyName = e.PropertyName;
				}

				HandleMulticasterPropertyChanged( propertyName );
			}
		}
		#endregion
		#region Helper Methods


		#endregion


		#region Public Properties
		[EditorBrowsable( EditorBrowsableState.Advanced )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[Browsable( false )]
		public IDeviceManager DeviceManager
		{
			get
			{
				return this.deviceManager;
			}
			// Assigning the same instance again does nothing. Re-subscribing it would add a second
			// copy of each handler.
			set
			{
				// No need to be redundant.
				if( this.deviceManager != value )
				{
					setDeviceManager( value );
				}
			}
		}

		[EditorBrowsable( EditorBrowsableState.Advanced )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[Browsable( false )]
		public int MulticastEndPointCount
		{
			get
			{
				// When there is no multicaster, the count is 0. AddMulticastEndPoint and
				// GetMulticastEndPoint read this property.
				if( Multicaster == null )
				{
					Debugging.TRACE_EVENT( TraceEventType.Warning, MessageType.ERROR, className + "::MulticastEndPointCount: Multicaster == null" );
					return 0;
				}

				return Multicaster.EndPointCount;
			}
		}


		#region Multicaster Properties
		/// <summary>
		/// The multicaster is looked up again from DeviceManager on every access rather than
		/// cached. It is null when there is no manager or the manager is not an
		/// IRoutingSchemeManager, and every endpoint helper checks for that.
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Advanced )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[Browsable( false )]
		protected IMulticastStreamDevice Multicaster
		{
			get
			{
				IRoutingSchemeManager manager = DeviceManager as IRoutingSchemeManager;
				if( null == manager )
					return null;

				return manager.Multicaster;
			}
		}
		#endregion
		#endregion
		#region Component Designer Properties


		/// <summary>
		/// Each DefaultValue names the same constant that initializeProperties assigns in the
		/// constructor. These values seed AddMulticastEndPoint.
		/// </summary>
		[Description( "The default multicast enabled state." )]
		[Category( "Values" )]
		[DefaultValue( MulticastStreamManagerUserControl.DEFAULT_MULTICAST_ENABLED_STATE )]
		public bool DefaultMulticastEnabledState { get; set; }

		[Description( "The default multicast group name." )]
		[Category( "Values" )]
		[DefaultValue( MulticastStreamManagerUserControl.DEFAULT_MULTICAST_GROUP_NAME )]
		public string DefaultMulticastGroupName { get; set; }

		[Description( "The default multicast IP address." )]
		[Category( "Values" )]
		[DefaultValue( MulticastStreamManagerUserControl.DEFAULT_MULTICAST_IP_ADDRESS )]
		public string DefaultMulticastIpAddress { get; set; }

		[Description( "The default multicast port." )]
		[Category( "Values" )]
		[DefaultValue( MulticastStreamManagerUserControl.DEFAULT_MULTICAST_PORT )]
		public int DefaultMulticastPort { get; set; }
		#endregion
	}

	#endregion
}
