using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;

using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using CommonLibrary.Protocol;

using SpotlightLibrary.Devices;

namespace SpotlightLibrary.Simulators
{
	/// <summary>
	/// Network simulator of the laser; socket settings are forwarded to the socket listener in
	/// InterfacePort, and the MAC address and web page port are kept here.
	/// </summary>
	[ComVisible( false )]
	[XmlRoot( "PriletraSystemsSimulatorNetwork" )]
	public class PriletraSystemsSimulatorNetwork : PriletraSystemsSimulator, ILaserNetworkDevice, INetworkDevice, INetworkSocketDevice
	{
		public const string className = "PriletraSystemsSimulatorNetwork";

		public const NetworkProtocolType DEFAULT_NETWORK_PROTOCOL = NetworkProtocolType.TCP;
		public const int DEFAULT_LASER_CONTROL_PORT = 10000;

		public const int BARIX_WEB_SERVER_PORT = 8062;

		public const int DEFAULT_SOCKET_TIMEOUT = 3000;
		public const int DEFAULT_SOCKET_SEND_BUFFER_SIZE = 1024;

		#region XML Tag Names...

		private const string XML_MacAddress = "MacAddress";
		private const string XML_WebPagePort = "WebPagePort";

		#endregion XML Tag Names...

		#region Properties...

		/// <summary>
		/// Gets the socket interface port.
		/// </summary>
		[XmlIgnore]
		protected IInterfaceSocketListener SocketPort
		{
			get
			{
				// Null when InterfacePort is absent or is not a socket listener; accessors then
				// return fallback values.
				return InterfacePort as IInterfaceSocketListener;
			}
		}
		/// <summary>
		/// Accessor to the MAC address of the device.
		/// </summary>
		[XmlElement( XML_MacAddress, IsNullable = false )]
		public string MacAddress { get; set; }

		/// <summary>
		/// Accessor to the web page port of the device.
		/// </summary>
		[XmlElement( XML_MacAddress, IsNullable = false )]
		public int WebPagePort { get; set; }

		#region INetworkDevice [socket port] Properties ...

		/// <summary>
		/// Accessor to the remote endpoint of the socket port interface.
		/// </summary>
		[XmlIgnore]
		public virtual NetworkDeviceEndPoint RemoteEndPoint
		{
			get
			{
				if ( SocketPort == null )
					return null;
				return SocketPort.RemoteEndPoint;
			}
			set
			{
				// Values set before a socket listener exists are silently dropped.
				if ( SocketPort == null || SocketPort == null )
					return;
				SocketPort.RemoteEndPoint = value;
			}
		}

		/// <summary>
		/// Accessor to the remote ip address of the socket port interface.
		/// </summary>
		[XmlIgnore]
		public string RemoteIpAddress
		{
			get
			{
				if ( SocketPort == null )
					return string.Empty;
				return SocketPort.RemoteIpAddress;
			}
			set
			{
				if ( SocketPort == null || SocketPort == null )
					return;
				SocketPort.RemoteIpAddress = value;
			}
		}

		/// <summary>
		/// Accessor to the remote port of the socket port interface.
		/// </summary>
		[XmlIgnore]
		public int RemotePort
		{
			get
			{
				if ( SocketPort == null )
					return 0;
				return SocketPort.RemotePort;
			}
			set
			{
				if ( SocketPort == null || SocketPort == null )
					return;
				SocketPort.RemotePort = value;
			}
		}

		/// <summary>
		/// Accessor to the loop back property of the socket port interface.
		/// </summary>
		[XmlIgnore]
		protected bool Loopback
		{
			get
			{
				if ( SocketPort == null )
					return false;
				return SocketPort.Loopback;
			}
			set
			{
				if ( SocketPort == null || SocketPort == null )
					return;
				SocketPort.Loopback = value;
			}
		}

		/// <summary>
		/// Accessor to the network protocol property of the socket port interface.
		/// </summary>
		[XmlIgnore]
		public virtual NetworkProtocolType NetworkProtocol
		{
			get
			{
				if ( SocketPort == null )
					return NetworkProtocolType.unknown;
				return SocketPort.NetworkProtocol;
			}
			set
			{
				if ( SocketPort == null || SocketPort == null )
					return;
				SocketPort.NetworkProtocol = value;
			}
		}

		/// <summary>
		/// Accessor to the socket timeout property of the socket port interface.
		/// </summary>
		[XmlIgnore]
		public int SocketTimeOut
		{
			get
			{
				if ( SocketPort == null )
					return -1;
				return SocketPort.SocketTimeOut;
			}
			set
			{
				if ( SocketPort == null || SocketPort == null )
					return;
				SocketPort.SocketTimeOut = value;
			}
		}

		/// <summary>
		/// Accessor to the socket send buffer property of the socket port interface.
		/// </summary>
		[XmlIgnore]
		public int SendBufferSize
		{
			get
			{
				if ( SocketPort == null )
					return -1;
				return SocketPort.SendBufferSize;
			}
			set
			{
				if ( SocketPort == null || SocketPort == null )
					return;
				SocketPort.SendBufferSize = value;
			}
		}

		/// <summary>
		/// Gets the local endpoint of the socket port.
		/// </summary>
		[XmlIgnore]
		public EndPoint LocalEndPoint
		{
			get
			{
				if ( SocketPort == null )
					return null;
				return SocketPort.LocalEndPoint;
			}
		}

		#endregion INetworkDevice [socket port] Properties ...

		#endregion Properties...

		/// <summary>
		/// Initializes a new instance of the PriletraSystemsSimulatorNetwork class.
		/// </summary>
		public PriletraSystemsSimulatorNetwork()
			: base()
		{
			string methodName = "::PriletraSystemsSimulatorNetwork";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TRACE_VERBOSE_PROTOCOL_MESSAGE, className + methodName );
		}

		/// <summary>
		/// Connects to a device using the Socket port.
		/// </summary>
		/// <param name="ipAddress">A string containing the IP Address to connect to</param>
		/// <param name="port">An integer containing the port number for the socket connection</param>
		public virtual void Connect( string ipAddress, int port )
		{
			string methodName = "::Connect(String, int)";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TRACE_VERBOSE_PROTOCOL_MESSAGE, className + methodName );

			// Connect requires a socket listener and refuses an already open connection.
			if ( SocketPort == null )
				throw new NullReferenceException( className + methodName + ": SocketPort == null" );
			if ( SocketPort.Connected )
				throw new InvalidOperationException( className + methodName + ": SocketPort.Connected == true" );

			ConnectionState = ConnectionStateType.Connecting;
			OnPropertyChanged( null );

			try
			{
				SocketPort.Connect( ipAddress, port );
				// A call that returns without connecting leaves the state at Connecting.
				if ( SocketPort.Connected )
					ConnectionState = ConnectionStateType.Connected;
			}
			catch ( Exception ex )
			{
				// The state is updated before rethrowing so bound views show the failure.
				ConnectionState = ConnectionStateType.Cannot_Connect;
				throw ex;
			}
		}

		/// <summary>
		/// Load control device specific option settings.
		/// </summary>
		public override void LoadOptionSettings()
		{
			string methodName = "::LoadOptionSettings";
			Debugging.TRACE_EVENT( TraceEventType.Information, Debugging.TRACE_INFORMATION, className + methodName );

			try
			{
				// Load all settings available ...
				base.LoadOptionSettings();

				// Laser Connection settings ...
				RemotePort = DataManager.Instance.SettingDefaultLaserPort;
				SendBufferSize = DataManager.Instance.SettingDefaultLaserSendBufferSize;
				SocketTimeOut = DataManager.Instance.SettingDefaultLaserSocketTimeout;
				WebPagePort = DataManager.Instance.SettingDefaultLaserWebPagePort;
				string sNetworkProtocol = DataManager.Instance.SettingDefaultLaserNetworkProtocol;
				NetworkProtocolType networkProtocol = NetworkProtocolType.unknown;
				// A failed parse leaves networkProtocol as unknown, which the next step turns into
				// TCP.
				if ( !Enum.TryParse( sNetworkProtocol, true, out networkProtocol ) )
					Debugging.TRACE_EVENT( TraceEventType.Warning, Debugging.TRACE_ERROR, className + methodName + ": unknown network protocol." );
				// Unknown and RTP both fall back to TCP, so only other parsed protocols are
				// applied.
				if ( ( networkProtocol == NetworkProtocolType.unknown )
					|| ( networkProtocol == NetworkProtocolType.RTP ) )
					networkProtocol = NetworkProtocolType.TCP;
				NetworkProtocol = networkProtocol;
			}
			catch ( Exception ex )
			{
				// Errors are logged and swallowed; settings applied before the failure remain.
				Debugging.TRACE_EVENT( TraceEventType.Error, Debugging.TRACE_WARNING, className + methodName + ": Error loading option settings: " + ex.ToString() );
			}
		}

		/// <summary>
		/// Retrieves string of laser configuration.
		/// </summary>
		/// <returns>A string containing the laser configuration.</returns>
		public override string ToString()
		{
			string methodName = "::ToString";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TRACE_VERBOSE_PROTOCOL_MESSAGE, className + methodName );

			// Comma separated after the base text: remote address, remote port, then MAC address.
			return ( base.ToString() + "," + RemoteIpAddress + "," + RemotePort.ToString() + "," + MacAddress );
		}

		#region IBarixNetworkDevice Methods...

		public bool Equals( IDiscoveryResponse value )
		{
			string methodName = "::Equals(IDiscoveryResponse)";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TRACE_VERBOSE_PROTOCOL_MESSAGE, className + methodName );

			throw new NotImplementedException( className + methodName );
		}

		public bool Equals( INetworkDevice value )
		{
			string methodName = "::Equals(INetworkDevice)";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TRACE_VERBOSE_PROTOCOL_MESSAGE, className + methodName );

			throw new NotImplementedException( className + methodName );
		}

		#endregion IBarixNetworkDevice Methods...

		#region IXmlSerializable Methods...

		/// <summary>
		/// Writes the device class to xml data
		/// </summary>
		/// <param name="writer">The XmlWriter to write to</param>
		public override void WriteXml( XmlWriter writer )
		{
			string methodName = "::WriteXml";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TRACE_VERBOSE_PROTOCOL_MESSAGE, className + methodName );

			base.WriteXml( writer );
			// The web page port is stored as text and parsed back with int.Parse in ParseXml.
			WriteString( writer, XML_MacAddress, MacAddress );
			WriteString( writer, XML_WebPagePort, WebPagePort.ToString() );
		}

		#endregion IXmlSerializable Methods ...

		/// <summary>
		/// Initializes laser class properties
		/// </summary>
		protected override void InitializeProperties()
		{
			string methodName = "::InitializeProperties";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TRACE_VERBOSE_PROTOCOL_MESSAGE, className + methodName );

			base.InitializeProperties();

			// A disposed listener is replaced before defaults are applied, since the setters
			// ignore values without one.
			if ( InterfacePort == null || InterfacePort.Disposed )
				InterfacePort = new InterfaceSocketListener();

			InterfacePortType = InterfacePortTypes.socket_interface;
			DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
			NetworkProtocol = DEFAULT_NETWORK_PROTOCOL;
			RemotePort = DEFAULT_LASER_CONTROL_PORT;
			WebPagePort = BARIX_WEB_SERVER_PORT;
			MacAddress = string.Empty;
			ReadXmlEndElementName = className;

			// Stored options override the defaults above; Loopback is set after so option loading
			// cannot leave it off.
			LoadOptionSettings();
			Loopback = true;
		}

		/// <summary>
		/// Handles control device sent or receive message events ...
		/// </summary>
		/// <param name="message">IDeviceMessage object created to hold message</param>
		protected override void OnDeviceMessageReceived( IDeviceMessage message )
		{
			string methodName = "::OnDeviceMessageReceived";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TRACE_VERBOSE_PROTOCOL_MESSAGE, className + methodName );

			base.OnDeviceMessageReceived( message );
		}

		protected override void OnDeviceMessageSent( IDeviceMessage message )
		{
			string methodName = "::OnDeviceMessageSent";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TRACE_VERBOSE_PROTOCOL_MESSAGE, className + methodName );

			base.OnDeviceMessageSent( message );
		}

		protected override void HandleInterfacePortPropertyChanged( object sender, PropertyChangedEventArgs e )
		{
			string methodName = "::HandleInterfacePortPropertyChanged";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TRACE_VERBOSE_PROTOCOL_MESSAGE, className + methodName );

			if ( e == null )
				return;

			if ( string.IsNullOrEmpty( e.PropertyName ) )
				return;

			string propertyName = e.PropertyName;
			// Socket property changes are re-raised under the same name; other names go to the
			// base handler.
			switch ( propertyName )
			{
				case "RemoteEndPoint":
					OnPropertyChanged( "RemoteEndPoint" );
					break;
				case "RemoteIpAddress":
					OnPropertyChanged( "RemoteIpAddress" );
					break;
				case "RemotePort":
					OnPropertyChanged( "RemotePort" );
					break;
				case "NetworkProtocol":
					OnPropertyChanged( "NetworkProtocol" );
					break;
				case "SocketTimeOut":
					OnPropertyChanged( "SocketTimeOut" );
					break;
				case "SendBufferSize":
					OnPropertyChanged( "SendBufferSize" );
					break;
				default:
					base.HandleInterfacePortPropertyChanged( sender, e );
					break;
			}
		}

		/// <summary>
		/// Handle xml start and end element tags for the derived class ...
		///		<Xml Start>
		///			<hashtable data ... >
		///		</Xml End>
		/// </summary>
		/// <param name="reader">The XmlReader object ... </param>
		protected override void ParseXml( XmlReader reader )
		{
			string methodName = "::ParseXml";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TRACE_VERBOSE_PROTOCOL_MESSAGE, className + methodName );

			string response = string.Empty;
			// Elements not handled here are passed to the base parser.
			switch ( reader.Name )
			{
				// string data ... <element>text</element>
				case XML_MacAddress:
					MacAddress = GetXmlText( reader );
					Debugging.TRACE_EVENT( TraceEventType.Information, Debugging.TRACE_VERBOSE_PROTOCOL_MESSAGE, className + methodName + ": " + reader.Name + ": " + MacAddress );
					break;
				// string data ... <element>text</element>
				case XML_WebPagePort:
					response = GetXmlText( reader );
					// A non-numeric web page port element throws a FormatException here.
					WebPagePort = int.Parse( response );
					Debugging.TRACE_EVENT( TraceEventType.Information, Debugging.TRACE_VERBOSE_PROTOCOL_MESSAGE, className + methodName + ": " + reader.Name + ": " + response );
					break;
				default:
					base.ParseXml( reader );
					break;
			}
		}

		#region Hashtable Serialization...

		/// <summary>
		/// Converts device class to a hashtable
		/// </summary>
		/// <param name="hashtable">The hashtable to receive the device class properties.</param>
		protected override void ToHashtable( Hashtable hashtable )
		{
			string methodName = "::ToHashtable";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TRACE_VERBOSE_PROTOCOL_MESSAGE, className + methodName );

			base.ToHashtable( hashtable );
			// Hashtable.Add throws if the base already added either key, so key names must stay
			// distinct.
			hashtable.Add( XML_MacAddress, MacAddress );
			hashtable.Add( XML_WebPagePort, WebPagePort );
		}

		/// <summary>
		/// Converts hashtable to device class properties.
		/// </summary>
		/// <param name="entry">The hash table entry containing a device class property.</param>
		protected override void FromHashtable( DictionaryEntry entry )
		{
			string methodName = "::FromHashtable";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, Debugging.TRACE_VERBOSE_PROTOCOL_MESSAGE, className + methodName );

			// Keys are expected to be strings; any other key type throws an InvalidCastException.
			string keyName = ( string )entry.Key;
			switch ( keyName )
			{
				case XML_MacAddress:
					MacAddress = ( string )entry.Value;
					break;
				case XML_WebPagePort:
					// The value must be a boxed double; it is unboxed as double and then truncated
					// to int, so 8062.9 becomes 8062.
					WebPagePort = ( int )( System.Double )entry.Value;
					break;
				default:
					base.FromHashtable( entry );
					break;
			}
		}

		#endregion Hashtable Serialization...
	}
}
