/*
 * Two sealed VISCA camera device classes are defined here: one reaches the camera through a
 * socket-control interface port, the other through a serial-control interface port. Each transport
 * setting is a property that forwards to the interface port, cast to the matching control
 * interface. When the port is absent or of another type, reads return fallback values and writes
 * do nothing. InitializeProperties creates the port if it is missing or disposed, applies the
 * class defaults, then calls LoadOptionSettings, which overwrites some of them from DataManager
 * settings. Connect moves ConnectionState through Connecting to Connected or Cannot_Connect.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;

using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using CommonLibrary.Protocol;
using CommonLibrary.Protocol.JSON;

namespace CameraControllerLibrary.Devices
{
	/// <summary>
	/// Network camera device. Address, port, protocol, timeout and buffer size live on the socket
	/// control, not on this object. MacAddress and WebPagePort are the only values held here, and
	/// they are added to the base class's XML and hashtable forms.
	/// </summary>
	[XmlRootAttribute("ViscaCameraNetworkDevice")]
	[ComVisible(false)]
	public sealed class ViscaCameraNetworkDevice
		: ViscaCameraDevice, ICameraControllerNetworkDevice
	{
		#region -Constants-

		/// <summary>
		/// Prefix for every trace message in this class. InitializeProperties also assigns it to
		/// ReadXmlEndElementName, where it matches the XmlRoot name above.
		/// </summary>
		public const string className = "ViscaCameraNetworkDevice";

		public const NetworkProtocolType DEFAULT_NETWORK_PROTOCOL = NetworkProtocolType.TCP;
		/// <summary>
		/// Applied by InitializeProperties, then replaced by DataManager's default port when
		/// LoadOptionSettings succeeds.
		/// </summary>
		public const int DEFAULT_CAMERA_CONTROL_PORT = 4000;
		public const int DEFAULT_CAMERA_WEB_APP_PORT = 8061;
		public const int DEFAULT_SOCKET_TIMEOUT = 3000;
		public const int DEFAULT_SOCKET_SEND_BUFFER_SIZE = 1024;

		/// <summary>
		/// These element names are shared by WriteXml, ParseXml, ToHashtable and FromHashtable.
		/// Renaming one means stored XML or JSON data written under the old name is no longer
		/// recognised and falls through to the base parser.
		/// </summary>
		private const string XML_MacAddress = "MacAddress";
		private const string XML_WebPagePort = "WebPagePort";

		#endregion

		#region -Constructors-

		public ViscaCameraNetworkDevice()
		{
            const String cMethodName = "::ViscaCameraNetworkDevice";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, TraceEventID.METHOD_START, className + cMethodName );

		} // constructor()

		#endregion

		#region -Methods-

		/// <summary>
		/// Requires a socket control that is not yet connected; otherwise it throws before the
		/// state is touched. The state is set to Connecting and a change notification is raised
		/// with a null property name. If the socket call returns without reporting Connected, the
		/// state stays at Connecting.
		/// </summary>
		public void Connect(String ipAddress, int port)
		{
			const string cMethodName = "::Connect(String, int)";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventID.METHOD_START, className + cMethodName);

			// ControlSocket is null both when no port exists and when InterfacePort is not an
			// IInterfaceSocketControl, because of the "as" cast.
			if (ControlSocket == null)
				throw new NullReferenceException(className + cMethodName + ": ControlSocket == null");

			if (ControlSocket.Connected == true)
				throw new InvalidOperationException(className + cMethodName + ": ControlSocket.Connected == true");

			ConnectionState = ConnectionStateType.Connecting;
			OnPropertyChanged((string)null);

			try
			{
				ControlSocket.Connect(ipAddress, port);

				if (ControlSocket.Connected == true)
					ConnectionState = ConnectionStateType.Connected;
			}
			catch (Exception e)
			{
				// The failure state is recorded before the exception is rethrown, so bindings see
				// Cannot_Connect even though the caller gets the exception.
				ConnectionState = ConnectionStateType.Cannot_Connect;
				throw e;
			}
		} // Connect(ipAddress, port)

        /// <summary>
        /// Calls the base first, then overwrites port, send buffer size, socket timeout and web
        /// page port with DataManager defaults. All but WebPagePort go to the socket control and
        /// are dropped if it is absent.
        /// </summary>
        public override void LoadOptionSettings()
        {
            const string cMethodName = "::LoadOptionSettings";
            Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Information, TraceEventID.NORMAL, className + cMethodName );

            try
            {
                base.LoadOptionSettings();

                RemotePort = DataManager.Instance.SettingDefaultPort;
                SendBufferSize = DataManager.Instance.SettingDefaultSendBufferSize;
                SocketTimeOut = DataManager.Instance.SettingDefaultSocketTimeout;
                WebPagePort = DataManager.Instance.SettingDefaultWebPagePort;

                string networkProtocolType = DataManager.Instance.SettingDefaultNetworkProtocol;

                NetworkProtocolType protocolType = NetworkProtocolType.unknown;
                // The parse ignores case, so "udp" and "UDP" both give UDP. A failed parse only
                // logs a warning; the fallback below still runs.
                if ( Enum.TryParse( networkProtocolType, true, out protocolType ) == false )
                    Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Warning, TraceEventID.WARNING, className + cMethodName + ": unknown network protocol." );

                // can only support TCP or UDP
                if(( protocolType == NetworkProtocolType.unknown )
				|| ( protocolType == NetworkProtocolType.RTP ))
                    protocolType = NetworkProtocolType.TCP;

                // Only TCP or a parsed non-RTP, non-unknown value reaches the socket. For example,
                // a setting of "rtp" ends up as TCP.
                NetworkProtocol = protocolType;
            }
            catch (Exception e)
            {
                // The exception is logged and swallowed. Settings assigned before the failure keep
                // their new values, and later ones keep their defaults from InitializeProperties.
                Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Error, TraceEventID.ERROR, className + cMethodName + ": Error loading option settings: " + e.ToString() );

            }

        } // LoadOptionSettings()

        /// <summary>
        /// Joins description, address and port with commas. With no socket control this yields the
        /// description followed by ",,0", because the address falls back to empty and the port to
        /// 0.
        /// </summary>
        public override String ToString()
		{
			const string cMethodName = "::ToString";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventID.METHOD_START, className + cMethodName);

			return (DeviceDescription + ","
				+ RemoteIpAddress + ","
				+ RemotePort.ToString());
		} // ToString()

		#region -IDiscoveryResponse Methods-

		public bool Equals(IDiscoveryResponse value)
		{
			const string cMethodName = "::Equals(IDiscoveryResponse)";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventID.METHOD_START, className + cMethodName);
			throw new NotImplementedException(className + cMethodName);
		} // Equals(IDiscoveryResponse)

		#endregion
		#region -INetworkDevice Methods-

		public bool Equals(INetworkDevice value)
		{
			const string cMethodName = "::Equals(INetworkDevice)";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventID.METHOD_START, className + cMethodName);
			throw new NotImplementedException(className + cMethodName);
		} // Equals(INetworkDevice)

		#endregion 

		#endregion

        #region -Data Bindable Properties-

        #region -MacAddress-

        /// <summary>
        /// Held on this object rather than on the socket. InitializeProperties sets it to empty,
        /// and it is filled from XML or hashtable data.
        /// </summary>
        [XmlElement(XML_MacAddress, IsNullable = false)]
        public string MacAddress { get; set; }

        #endregion

        #region -WebPagePort-

        /// <summary>
        /// Set to 8061 by InitializeProperties, then overwritten by LoadOptionSettings from
        /// DataManager.
        /// </summary>
        [XmlElement(XML_WebPagePort, IsNullable = false)]
        public int WebPagePort { get; set; }

        #endregion

        #region -RemoteEndPoint-

        /// <summary>
        /// Like the properties below, this forwards to the socket control. It returns a fallback
        /// when there is no socket control and ignores the write in that case.
        /// </summary>
        [XmlIgnore]
        public NetworkDeviceEndPoint RemoteEndPoint
        {
            get
            {
                if ( ControlSocket == null )
                    return ( null );

                return ( ControlSocket.RemoteEndPoint );
            }
            set
            {
                if ( ControlSocket == null )
                    return;

                ControlSocket.RemoteEndPoint = value;
            }
        }

        #endregion

        #region -RemoteIpAddress-

        /// <summary>
        /// Falls back to an empty string; ToString and Equals see that value when there is no
        /// socket control.
        /// </summary>
        [XmlIgnore]
        public string RemoteIpAddress
        {
            get
            {
                if ( ControlSocket == null )
                    return ( string.Empty );

                return ( ControlSocket.RemoteIpAddress );
            }
            set
            {
                if ( ControlSocket == null )
                    return;

                ControlSocket.RemoteIpAddress = value;
            }
        }

        #endregion

        #region -RemotePort-

        /// <summary>
        /// Falls back to 0. Two devices without a socket control therefore match on both address
        /// and port in Equals.
        /// </summary>
        [XmlIgnore]
        public int RemotePort
        {
            get
            {
                if ( ControlSocket == null )
                    return ( 0 );

                return ( ControlSocket.RemotePort );
            }
            set
            {
                if ( ControlSocket == null )
                    return;

                ControlSocket.RemotePort = value;
            }
        }

        #endregion

        #region -Loopback-

        /// <summary>
        /// Read-only; reports false when there is no socket control.
        /// </summary>
        [XmlIgnore]
        public bool Loopback
        {
            get
            {
                if ( ControlSocket == null )
                    return ( false );

                return ( ControlSocket.Loopback );
            }
        }

        #endregion

        #region -NetworkProtocol-

        [XmlIgnore]
        public NetworkProtocolType NetworkProtocol
        {
            get
            {
                if ( ControlSocket == null )
                    return ( NetworkProtocolType.unknown );

                return ( ControlSocket.NetworkProtocol );
            }
            set
            {
                if ( ControlSocket == null )
                    return;

                ControlSocket.NetworkProtocol = value;
            }
        }

        #endregion

        #region -SocketTimeOut-

        /// <summary>
        /// The value -1 signals that there is no socket control, not a real timeout.
        /// </summary>
        [XmlIgnore]
        public int SocketTimeOut
        {
            get
            {
                if ( ControlSocket == null )
                    return ( -1 );

                return ( ControlSocket.SocketTimeOut );
            }
            set
            {
                if ( ControlSocket == null )
                    return;

                ControlSocket.SocketTimeOut = value;
            }
        }

        #endregion

        #region -SendBufferSize-

        /// <summary>
        /// The value -1 signals that there is no socket control, not a real buffer size.
        /// </summary>
        [XmlIgnore]
        public int SendBufferSize
        {
            get
            {
                if ( ControlSocket == null )
                    return ( -1 );

                return ( ControlSocket.SendBufferSize );
            }
            set
            {
                if ( ControlSocket == null )
                    return;

                ControlSocket.SendBufferSize = value;
            }
        }

        #endregion

        #region -LocalEndPoint-

        /// <summary>
        /// Read-only, and typed as System.Net.EndPoint, unlike RemoteEndPoint.
        /// </summary>
        [XmlIgnore]
        public EndPoint LocalEndPoint
        {
            get
            {
                if ( ControlSocket == null )
                    return ( null );

                return ( ControlSocket.LocalEndPoint );
            }
        }

        #endregion

        #endregion

		#region -Protected Methods-

        /// <summary>
        /// The order matters. The socket control must exist before the setters run, or they
        /// silently do nothing. Defaults are applied before LoadOptionSettings so that settings can
        /// override them.
        /// </summary>
        protected override void InitializeProperties()
        {
            const String cMethodName = "::InitializeProperties";
            Debugging.TRACE_EVENT( TraceEventType.Verbose, TraceEventID.METHOD_START, className + cMethodName );

            base.InitializeProperties();

            // A disposed port is replaced. A live port of a non-socket type is kept, in which case
            // ControlSocket stays null and every socket setting below is ignored.
            if ( InterfacePort == null || InterfacePort.Disposed )
                InterfacePort = new InterfaceSocketControl();

            DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
            RemotePort = DEFAULT_CAMERA_CONTROL_PORT;
            WebPagePort = DEFAULT_CAMERA_WEB_APP_PORT;

            RemotePort = DEFAULT_CAMERA_CONTROL_PORT;
            // TCP unless LoadOptionSettings parses another supported protocol.
            NetworkProtocol = DEFAULT_NETWORK_PROTOCOL;
            WebPagePort = DEFAULT_CAMERA_WEB_APP_PORT;

            MacAddress = String.Empty;

            // The class name, which matches the XmlRoot name, is handed to the base as the end
            // element name used when reading XML.
            ReadXmlEndElementName = className;

            LoadOptionSettings();

        } // InitializeProperties()

        /// <summary>
        /// Produces seven entries in the fixed order that the legacy
        /// InitializeProperties(StringCollection, int) reads back. Index 3 is an empty placeholder
        /// that keeps the positions aligned.
        /// </summary>
        [Obsolete( "ToStringArray is deprecated, please use Stringify instead.", false )]
        public override string[] ToStringArray()
        {
            const string cMethodName = "::ToStringArray";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventID.METHOD_START, className + cMethodName);

            string[] values =
            {
                DeviceName,
                RemoteIpAddress,
                RemotePort.ToString(),
                String.Empty, // threading no longer used

                // MAC address and web port have been added
                MacAddress,
                DeviceDescription,
                WebPagePort.ToString()
            };
            return ( values );
        } // ToStringArray()

        /// <summary>
        /// Reads seven consecutive entries starting at startIndex. For example, startIndex 5 reads
        /// entries 5 through 11 and returns 7. Fewer than seven remaining entries makes the
        /// StringCollection indexer throw ArgumentOutOfRangeException.
        /// </summary>
        [Obsolete("InitializeProperties is deprecated, please use ParseJson instead.", false)]
		public override int InitializeProperties(StringCollection propertiesList, int startIndex)
		{
			const String cMethodName = "::InitializeProperties";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventID.METHOD_START, className + cMethodName);

			int arrayIndex = startIndex;

			DeviceName			= propertiesList[arrayIndex++];
			RemoteIpAddress		= propertiesList[arrayIndex++];

			int integerValue;
			// A non-numeric port string leaves RemotePort unchanged rather than failing.
			bool success = int.TryParse( propertiesList[arrayIndex++], out integerValue );
			if (success == true)
                RemotePort = integerValue;

            // threading no longer used
            success = int.TryParse(propertiesList[arrayIndex++], out integerValue);

			// MAC address and web port have been added
			MacAddress = propertiesList[arrayIndex++];

			// The fourth entry was consumed above only to advance the index, so the description is
			// at offset 5.
			DeviceDescription = propertiesList[arrayIndex++];

			success = int.TryParse( propertiesList[arrayIndex++], out integerValue );
			if (success == true)
				WebPagePort = integerValue;

			// Always 7, so callers can step past this device's entries in a longer list.
			return (arrayIndex - startIndex);
		} // InitializeProperties(propertiesList, startIndex)

		/// <summary>
		/// Base elements are written first, then the two network-only elements, which ParseXml
		/// recognises by the same names.
		/// </summary>
		public override void WriteXml(XmlWriter writer)
		{
			const String cMethodName = "::WriteXml";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventID.METHOD_START, className + cMethodName);

			base.WriteXml(writer);

			WriteString(writer, XML_MacAddress, MacAddress);
			WriteString(writer, XML_WebPagePort, WebPagePort.ToString());
		} // WriteXml(XmlWriter)

		#endregion

		#region -Protected Event Handling Methods-

		/// <summary>
		/// Only adds a trace entry; handling is left entirely to the base.
		/// </summary>
		protected override void OnDeviceMessageReceived(IDeviceMessage message)
		{
			const string cMethodName = "::OnDeviceMessageReceived";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventID.METHOD_START, className + cMethodName);
			base.OnDeviceMessageReceived(message);
		} // OnDeviceMessageReceived(IDeviceMessage)

		/// <summary>
		/// Only adds a trace entry; handling is left entirely to the base.
		/// </summary>
		protected override void OnDeviceMessageSent(IDeviceMessage message)
		{
			const string cMethodName = "::OnDeviceMessageSent";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventID.METHOD_START, className + cMethodName);
			base.OnDeviceMessageSent(message);
		} // OnDeviceMessageSent(IDeviceMessage)

		/// <summary>
		/// Re-raises socket property changes under the same names, so bindings to this device's
		/// forwarding properties refresh. Null or empty names are dropped without reaching the
		/// base. Loopback and LocalEndPoint are not in the list and go to the base.
		/// </summary>
		protected override void HandleInterfacePortPropertyChanged(Object sender, PropertyChangedEventArgs e)
		{
			const string cMethodName = "::HandleInterfacePortPropertyChanged";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventID.METHOD_START, className + cMethodName);

			if (e == null) return;
			if (string.IsNullOrEmpty(e.PropertyName)) return;

			switch (e.PropertyName)
			{
				case "RemoteEndPoint":
					OnPropertyChanged("RemoteEndPoint");
					break;

				case "RemoteIpAddress":
					OnPropertyChanged("RemoteIpAddress");
					break;

				case "RemotePort":
					OnPropertyChanged("RemotePort");
					break;

				case "NetworkProtocol":
					OnPropertyChanged("NetworkProtocol");
					break;

				case "SocketTimeOut":
					OnPropertyChanged("SocketTimeOut");
					break;

				case "SendBufferSize":
					OnPropertyChanged("SendBufferSize");
					break;

				default:
					// let the base do the rest
					base.HandleInterfacePortPropertyChanged(sender, e);
					break;
			}
		} // HandleInterfacePortPropertyChanged(Object, PropertyChangedEventArgs)

		#endregion

		#region -Protected Support Methods-

		/// <summary>
		/// Both sides must pass the base comparison and both must be network devices. Beyond that,
		/// only address and port are compared, so MacAddress, WebPagePort and protocol differences
		/// still count as equal.
		/// </summary>
		protected override bool Equals(InterfaceDevice a, ICommunicationsDevice b)
		{
			const string cMethodName = "::Equals";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventID.METHOD_START, className + cMethodName);

			if (base.Equals(a, b) == false) return (false);

			ViscaCameraNetworkDevice networkA	= a as ViscaCameraNetworkDevice;
			ViscaCameraNetworkDevice networkB	= b as ViscaCameraNetworkDevice;

			if (networkA == null || networkB == null) return (false);

			if (networkA.RemoteIpAddress != networkB.RemoteIpAddress) return (false);
			if (networkA.RemotePort != networkB.RemotePort) return (false);

			return (true);
		} // Equals(InterfaceDevice, ICommunicationsDevice)

		/// <summary>
		/// Only the two network elements are handled here; every other element name goes to the
		/// base parser.
		/// </summary>
		protected override void ParseXml( XmlReader reader)
		{
			const String cMethodName = "::ParseXml";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, TraceEventID.METHOD_START, className + cMethodName );

			string valueString = string.Empty;

			switch (reader.Name)
			{
				// MAC address and web port have been added
				case XML_MacAddress:
					MacAddress = GetXmlText( reader );
					Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Information, TraceEventID.METHOD_START, className + cMethodName + ": " + reader.Name + ": " + MacAddress );
					break;

				case XML_WebPagePort:
					valueString = GetXmlText( reader );
					// int.Parse throws FormatException on non-numeric text, unlike the legacy
					// string-list path, which uses TryParse.
					WebPagePort = int.Parse( valueString );
					Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Information, TraceEventID.METHOD_START, className + cMethodName + ": " + reader.Name + ": " + valueString );
					break;

				default:
					base.ParseXml( reader );
					break;
			}
		} // ParseXml(XmlReader)

		protected override void ToHashtable(Hashtable hashtable)
		{
			const String cMethodName = "::ToHashtable";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, TraceEventID.METHOD_START, className + cMethodName );

			base.ToHashtable( hashtable );

			// Hashtable.Add throws ArgumentException if the base has already added the same key.
			hashtable.Add( XML_MacAddress, MacAddress );
			hashtable.Add( XML_WebPagePort, WebPagePort );
		}

		/// <summary>
		/// Keys are expected to be strings. Unrecognised keys go to the base.
		/// </summary>
		protected override void FromHashtable(DictionaryEntry entry)
		{
			const String cMethodName = "::FromHashtable";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, TraceEventID.METHOD_START, className + cMethodName );

			String key = (String)entry.Key;
			switch (key)
			{
				case XML_MacAddress:
					MacAddress = (String)entry.Value;
					break;

				case XML_WebPagePort:
					// The value must be a boxed double; a boxed int would throw
					// InvalidCastException. A value of 8061.0 gives 8061, and any fraction is
					// truncated.
					WebPagePort = (int)(double)entry.Value;
					break;

				default:
					base.FromHashtable(entry);
					break;
			}
		}

		#endregion

		#region -Data Members-
		/// <summary>
		/// The "as" cast yields null for a missing or non-socket port. Every network property above
		/// guards against that null.
		/// </summary>
		[XmlIgnore]
		IInterfaceSocketControl ControlSocket
		{
			get { return (InterfacePort as IInterfaceSocketControl); }
		}
		#endregion
	} // ViscaCameraNetworkDevice

	/// <summary>
	/// Serial camera device. All of its settings are forwarded to the serial control, so it
	/// persists nothing of its own beyond what the base handles.
	/// </summary>
	[ComVisible(false)]
	public sealed class ViscaCameraSerialDevice : ViscaCameraDevice, ISerialDevice
	{
		#region -Constants-

		public const string className = "ViscaCameraSerialDevice";

		/// <summary>
		/// These defaults are applied in InitializeProperties. Of them, only ConnectTimeout is
		/// later overwritten by LoadOptionSettings.
		/// </summary>
		public const int DEFAULT_BAUD_RATE = 19200;
		public const int DEFAULT_DATA_BITS = 8;
		public const System.IO.Ports.Handshake DEFAULT_HANDSHAKE = System.IO.Ports.Handshake.None;
		public const System.IO.Ports.Parity DEFAULT_PARITY = System.IO.Ports.Parity.None;
		public const System.IO.Ports.StopBits DEFAULT_STOP_BITS = System.IO.Ports.StopBits.One;
		public const int DEFAULT_CONNECT_TIMEOUT = 9000;
		public const int DEFAULT_SEND_BUFFER_SIZE = 1024;

		#endregion

		#region -Constructors-

		public ViscaCameraSerialDevice()
		{
			const String cMethodName = "::ViscaCameraSerialDevice";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventID.METHOD_START, className + cMethodName);

		} // ViscaCameraSerialDevice()

		#endregion

		#region -Methods-

		/// <summary>
		/// Follows the same sequence as the network Connect: it refuses a missing or already
		/// connected port, sets Connecting, then moves to Connected or to Cannot_Connect before
		/// rethrowing.
		/// </summary>
		public void Connect(String portName, int baudRate)
		{
			const string cMethodName = "::Connect(String, int)";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventID.METHOD_START, className + cMethodName);

			if (SerialPort == null)
				throw new NullReferenceException(className + cMethodName + ": SerialPort == null");

			if (SerialPort.Connected == true)
				throw new InvalidOperationException(className + cMethodName + ": SerialPort.Connected == true");

			ConnectionState = ConnectionStateType.Connecting;
			OnPropertyChanged((string)null);

			try
			{
				SerialPort.Connect(portName, baudRate);

				if (SerialPort.Connected == true)
					ConnectionState = ConnectionStateType.Connected;
			}
			catch (Exception e)
			{
				ConnectionState = ConnectionStateType.Cannot_Connect;
				throw e;
			}
		} // Connect(portName, baudRate)

        /// <summary>
        /// ConnectTimeout is taken from the socket timeout setting, replacing the 9000 default.
        /// Exceptions are logged and swallowed.
        /// </summary>
        public override void LoadOptionSettings()
        {
            const string cMethodName = "::LoadOptionSettings";
            Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Information, TraceEventID.NORMAL, className + cMethodName );

            try
            {
                base.LoadOptionSettings();

                // Ignored if there is no serial control.
                ConnectTimeout = DataManager.Instance.SettingDefaultSocketTimeout;
            }
            catch (Exception e)
            {
                Debugging.TRACE_EVENT( System.Diagnostics.TraceEventType.Error, TraceEventID.ERROR, className + cMethodName + ": Error loading option settings: " + e.ToString() );

            }

        } // LoadOptionSettings()

        /// <summary>
        /// Appends six serial fields to the base text. With no serial control, the appended part is
        /// ",,-1,-1,None,None,None", using each getter's fallback.
        /// </summary>
        public override String ToString()
		{
			const string cMethodName = "::ToString";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventID.METHOD_START, className + cMethodName);

			return (base.ToString() + ","
				+ this.PortName + ","
				+ this.BaudRate.ToString() + ","
				+ this.DataBits.ToString() + ","
				+ this.Handshake.ToString() + ","
				+ this.StopBits.ToString() + ","
				+ this.Parity.ToString());
		} // ToString()

		#endregion

		#region -Data Bindable Properties-

		#region -BaudRate-

		/// <summary>
		/// The value -1 signals that there is no serial control.
		/// </summary>
		[XmlIgnore]
		public int BaudRate
		{
			get
			{
				if (SerialPort == null)
					return (-1);

				return (SerialPort.BaudRate);
			}
			set
			{
				if (SerialPort == null)
					return;

				SerialPort.BaudRate = value;
			}
		}

		#endregion

		#region -ConnectTimeout-

		/// <summary>
		/// The value -1 signals that there is no serial control.
		/// </summary>
		[XmlIgnore]
		public int ConnectTimeout
		{
			get
			{
				if (SerialPort == null)
					return (-1);

				return (SerialPort.ConnectTimeout);
			}
			set
			{
				if (SerialPort == null)
					return;

				SerialPort.ConnectTimeout = value;
			}
		}

		#endregion

		#region -DataBits-

		/// <summary>
		/// The value -1 signals that there is no serial control.
		/// </summary>
		[XmlIgnore]
		public int DataBits
		{
			get
			{
				if (SerialPort == null)
					return (-1);

				return (SerialPort.DataBits);
			}
			set
			{
				if (SerialPort == null)
					return;

				SerialPort.DataBits = value;
			}
		}

		#endregion

		#region -Handshake-

		/// <summary>
		/// Falls back to None, which is also the default handshake, so an absent port is
		/// indistinguishable here.
		/// </summary>
		[XmlIgnore]
		public System.IO.Ports.Handshake Handshake
		{
			get
			{
				if (SerialPort == null)
					return (System.IO.Ports.Handshake.None);

				return (SerialPort.Handshake);
			}
			set
			{
				if (SerialPort == null)
					return;

				SerialPort.Handshake = value;
			}
		}

		#endregion

		#region -Parity-

		/// <summary>
		/// Falls back to None, which is also the default parity, so an absent port is
		/// indistinguishable here.
		/// </summary>
		[XmlIgnore]
		public System.IO.Ports.Parity Parity
		{
			get
			{
				if (SerialPort == null)
					return (System.IO.Ports.Parity.None);

				return (SerialPort.Parity);
			}
			set
			{
				if (SerialPort == null)
					return;

				SerialPort.Parity = value;
			}
		}

		#endregion

		#region -PortName-

		/// <summary>
		/// Falls back to an empty string; no default port name is assigned in InitializeProperties.
		/// </summary>
		[XmlIgnore]
		public String PortName
		{
			get
			{
				if (SerialPort == null)
					return (String.Empty);

				return (SerialPort.PortName);
			}
			set
			{
				if (SerialPort == null)
					return;

				SerialPort.PortName = value;
			}
		}

		#endregion

		#region -StopBits-

		/// <summary>
		/// Falls back to StopBits.None, unlike the default of One, so an absent port reads
		/// differently from a defaulted one.
		/// </summary>
		[XmlIgnore]
		public System.IO.Ports.StopBits StopBits
		{
			get
			{
				if (SerialPort == null)
					return (System.IO.Ports.StopBits.None);

				return (SerialPort.StopBits);
			}
			set
			{
				if (SerialPort == null)
					return;

				SerialPort.StopBits = value;
			}
		}

		#endregion

		#endregion

		#region -Protected Methods-

		/// <summary>
		/// Creates the serial control if it is missing or disposed, marks the port type as serial,
		/// applies the defaults, and lets LoadOptionSettings override the connect timeout. A live
		/// port of a non-serial type is kept, and every setter then does nothing.
		/// </summary>
		protected override void InitializeProperties()
		{
			const String cMethodName = "::InitializeProperties";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventID.METHOD_START, className + cMethodName);

			base.InitializeProperties();

			if (InterfacePort == null || InterfacePort.Disposed)
				InterfacePort = new InterfaceSerialControl();

			InterfacePortType = InterfacePortTypes.serial_interface;
			DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;

			BaudRate = DEFAULT_BAUD_RATE;
			ConnectTimeout = DEFAULT_CONNECT_TIMEOUT;
			DataBits = DEFAULT_DATA_BITS;
			Handshake = DEFAULT_HANDSHAKE;
			Parity = DEFAULT_PARITY;
			StopBits = DEFAULT_STOP_BITS;

			ReadXmlEndElementName = className;

			LoadOptionSettings();

		} // InitializeProperties()

		#endregion

		#region -Protected Event Handling Methods-

		/// <summary>
		/// Re-raises serial property changes under the same names. Null or empty names are dropped,
		/// and all other names go to the base.
		/// </summary>
		protected override void HandleInterfacePortPropertyChanged(Object sender, PropertyChangedEventArgs e)
		{
			const string cMethodName = "::HandleInterfacePortPropertyChanged";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventID.METHOD_START, className + cMethodName);

			if (e == null) return;
			if (string.IsNullOrEmpty(e.PropertyName)) return;

			switch (e.PropertyName)
			{
				case "PortName":
					OnPropertyChanged("PortName");
					break;

				case "BaudRate":
					OnPropertyChanged("BaudRate");
					break;

				case "DataBits":
					OnPropertyChanged("DataBits");
					break;

				case "Handshake":
					OnPropertyChanged("Handshake");
					break;

				case "Parity":
					OnPropertyChanged("Parity");
					break;

				case "StopBits":
					OnPropertyChanged("StopBits");
					break;

				case "ConnectTimeout":
					OnPropertyChanged("ConnectTimeout");
					break;

				default:
					// let the base do the rest
					base.HandleInterfacePortPropertyChanged(sender, e);
					break;
			}

		} // HandleInterfacePortPropertyChanged(Object, PropertyChangedEventArgs)

		#endregion

		#region -Protected Support Methods-

		/// <summary>
		/// Both sides must pass the base comparison and both must be serial devices, and all seven
		/// serial settings must match.
		/// </summary>
		protected override bool Equals(InterfaceDevice a, ICommunicationsDevice b)
		{
			const string cMethodName = "::Equals";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, TraceEventID.METHOD_START, className + cMethodName);

			if (base.Equals(a, b) == false) return (false);

			ViscaCameraSerialDevice serialA = a as ViscaCameraSerialDevice;
			ViscaCameraSerialDevice serialB = b as ViscaCameraSerialDevice;

			if (serialA == null || serialB == null) return (false);

			if (serialA.BaudRate != serialB.BaudRate) return (false);
			if (serialA.ConnectTimeout != serialB.ConnectTimeout) return (false);
			if (serialA.DataBits != serialB.DataBits) return (false);
			if (serialA.Handshake != serialB.Handshake) return (false);
			if (serialA.Parity != serialB.Parity) return (false);
			if (serialA.PortName != serialB.PortName) return (false);
			if (serialA.StopBits != serialB.StopBits) return (false);

			return (true);

		} // Equals(InterfaceDevice, ICommunicationsDevice)

		#endregion

		#region -Data Members-
		/// <summary>
		/// The "as" cast yields null for a missing or non-serial port. Every serial property above
		/// guards against that null.
		/// </summary>
		[XmlIgnore]
		IInterfaceSerialControl SerialPort
		{
			get { return (InterfacePort as IInterfaceSerialControl); }
		}
		#endregion
	} // ViscaCameraSerialDevice
} // CameraControllerLibrary.Devices
