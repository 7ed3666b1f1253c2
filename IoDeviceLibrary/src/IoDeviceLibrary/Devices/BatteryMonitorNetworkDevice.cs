/*
 * Represents a battery monitor reached over a network socket, extending the serial-agnostic
 * battery monitor with socket settings and persistence. InitializeProperties makes sure the
 * interface port is a socket control, sets network defaults, then calls LoadOptionSettings, so the
 * settings from DataManager override several of those defaults. Every network property forwards to
 * that socket and falls back to a fixed value, or ignores the write, when the port is not a
 * socket. MacAddress and WebPagePort are the only extra persisted values; WriteXml, ParseXml,
 * ToHashtable and FromHashtable handle them and pass everything else to the base class.
 */
using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using CommonLibrary.Protocol;
using System;
using System.Collections;
using System.Diagnostics;
using System.Net;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;

namespace IoDeviceLibrary.Devices
{
	[ComVisible(false)]
	[XmlRoot("BatteryMonitorNetworkDevice")]
	public sealed class BatteryMonitorNetworkDevice : BatteryMonitorDevice, INetworkDevice
	{
		#region Private Members

        /// <summary>
        /// The `as` cast yields null when InterfacePort is unset or is not an IInterfaceSocket,
        /// which is why each accessor below checks for null first.
        /// </summary>
        [XmlIgnore]
        private IInterfaceSocket Socket
        {
            get { return InterfacePort as IInterfaceSocket; }
        }
		private const String className = "BatteryMonitorNetworkDevice";
		#endregion

		#region Public Members

		public const NetworkProtocolType DEFAULT_NETWORK_PROTOCOL = NetworkProtocolType.TCP;

		public const int DEFAULT_CONTROL_PORT = 10002;

		public const int LANTRONIX_WEB_SERVER_PORT = 8063;

		public const int DEFAULT_SOCKET_TIMEOUT = 3000;

		public const int DEFAULT_SOCKET_SEND_BUFFER_SIZE = 1024;

		private const String XML_MacAddress = "MacAddress";
		private const String XML_WebPagePort = "WebPagePort";

		/// <summary>
		/// Gets or sets the device's Mac Address in XML.
		/// </summary>
		[XmlElement(XML_MacAddress, IsNullable = false)]
		public String MacAddress { get; set; }

		[XmlElement(XML_WebPagePort, IsNullable = false)]
		public int WebPagePort { get; set; }

		/// <summary>
		/// Get or set the remote endpoint
		/// </summary>
		[XmlIgnore]
		public NetworkDeviceEndPoint RemoteEndPoint
		{
			get
			{
				if (Socket == null)
				{
					return null;
				}
				return Socket.RemoteEndPoint;
			}
			// Without a socket the value is dropped silently, so setting endpoint properties
			// before InitializeProperties has created the socket has no effect.
			set
			{
				if (Socket == null)
				{
					return;
				}
				Socket.RemoteEndPoint = value;
			}
		}

		/// <summary>
		/// Gets or sets the remote IP address.
		/// </summary>
		[XmlIgnore]
		public String RemoteIpAddress
		{
			get
			{
				if (Socket == null)
				{
					return String.Empty;
				}
				return Socket.RemoteIpAddress;
			}
			set
			{
				if (Socket == null)
				{
					return;
				}
				Socket.RemoteIpAddress = value;
			}
		}

		/// <summary>
		/// Gets or sets the remote port.
		/// </summary>
		[XmlIgnore]
		public int RemotePort
		{
			get
			{
				if (Socket == null)
				{
					return 0;
				}
				return Socket.RemotePort;
			}
			set
			{
				if (Socket == null)
				{
					return;
				}
				Socket.RemotePort = value;
			}
		}

		/// <summary>
		/// Gets or sets a flag for socket connection to Loopback address on startup
		/// </summary>
		[XmlIgnore]
		public bool Loopback
		{
			get
			{
				if (Socket == null)
				{
					return false;
				}
				return Socket.Loopback;
			}
			set
			{
				if (Socket == null)
				{
					return;
				}
				Socket.Loopback = value;
			}
		}

		/// <summary>
		/// Gets or sets the network protocol
		/// </summary>
		[XmlIgnore]
		public NetworkProtocolType NetworkProtocol
		{
			// Returns unknown rather than the TCP default when there is no socket, so callers can
			// tell the two cases apart.
			get
			{
				if (Socket == null)
				{
					return NetworkProtocolType.unknown;
				}
				return Socket.NetworkProtocol;
			}
			set
			{
				if (Socket == null)
				{
					return;
				}
				Socket.NetworkProtocol = value;
			}
		}

		/// <summary>
		/// Gets or sets the time in milli after which the attempt to connect is ended.
		/// </summary>
		[XmlIgnore]
		public int SocketTimeOut
		{
			// A value of -1 means there is no socket, not an infinite timeout.
			get
			{
				if (Socket == null)
				{
					return -1;
				}
				return Socket.SocketTimeOut;
			}
			set
			{
				if (Socket == null)
				{
					return;
				}
				Socket.SocketTimeOut = value;
			}
		}

		/// <summary>
		/// Gets the local network end point. This normal set after connection completes.
		/// </summary>
		[XmlIgnore]
		public EndPoint LocalEndPoint
		{
			get
			{
				if (Socket == null)
				{
					return null;
				}
				return Socket.LocalEndPoint;
			}
		}

		#endregion Public Members

		#region Constructors

		public BatteryMonitorNetworkDevice() : base()
		{
			String RoutineName = "::BatteryMonitorNetworkDevice";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EVENT_METHOD_START, className + RoutineName);
		}

		#endregion Constructors

		#region Methods

        public void Connect(String ipAddress, int port)
		{
			string RoutineName = "::Connect(String, int)";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EVENT_METHOD_START, className + RoutineName);

			// Preconditions: a socket must exist and must not already be connected; both cases
			// throw before any state change.
			if (Socket == null)
			{
				throw new NullReferenceException(className + RoutineName + ": " + "ControlSocket == null");
			}

			if (Socket.Connected == true)
			{
				throw new InvalidOperationException(className + RoutineName + ": " + "ControlSocket.Connected == true");
			}

			// Passing a null property name to OnPropertyChanged follows the INotifyPropertyChanged
			// convention that all properties may have changed.
			ConnectionState = ConnectionStateType.Connecting;
			OnPropertyChanged((String)null);

			try
			{
				Socket.Connect(ipAddress, port);
				// If Connect returns without throwing but the socket still reports not connected,
				// ConnectionState stays at Connecting.
				if (Socket.Connected == true)
					ConnectionState = ConnectionStateType.Connected;
			}
			catch (Exception e)
			{
				// Going through the overridden setter also moves State to com_fault before the
				// exception is rethrown to the caller.
				ConnectionState = ConnectionStateType.Cannot_Connect;
				throw e;
			}
		}

		public override void LoadOptionSettings()
		{
			String RoutineName = "::LoadOptionSettings";
			Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_EVENT_INFORMATION, className + RoutineName);

			try
			{
				base.LoadOptionSettings();

				// One try block covers every step, so an exception from any setting skips the
				// settings after it.
				SocketTimeOut = DataManager.Instance.SettingDefaultSocketTimeOut;
				WebPagePort = DataManager.Instance.SettingDefaultWebPagePort;

				string s = DataManager.Instance.SettingDefaultNetworkProtocol;
				NetworkProtocolType defaultProtocol = NetworkProtocolType.unknown;
				// TryParse ignores case; on failure the out value is the enum's default, and the
				// warning is only traced. The check below then maps unknown or RTP to TCP, so a
				// setting of "rtp" ends as TCP.
				if (Enum.TryParse(s, true, out defaultProtocol) != true)
				{
					Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TRACE_EVENT_WARNING, className + RoutineName + ": unknown network protocol.");
				}
				if (defaultProtocol == NetworkProtocolType.unknown || defaultProtocol == NetworkProtocolType.RTP)
				{
					defaultProtocol = NetworkProtocolType.TCP;
				}
				NetworkProtocol = defaultProtocol;
			}
			catch (Exception e)
			{
				Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TRACE_EVENT_ERROR, className + RoutineName + ": Error loading option settings: " + e.ToString());
			}
		}

		public override String ToString()
		{
			String RoutineName = "::ToString";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EVENT_METHOD_START, className + RoutineName);

			// Fields are comma separated; with no socket the tail reads ",,0," followed by the MAC
			// address.
			return base.ToString() + "," + RemoteIpAddress + "," + RemotePort.ToString() + "," + MacAddress;
		}

		public Boolean Equals(IDiscoveryResponse value)
		{
			String RoutineName = "::Equals(IDiscoveryResponse)";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EVENT_METHOD_START, className + RoutineName);

			throw new System.NotImplementedException(className + RoutineName);
		}

		public Boolean Equals(INetworkDevice value)
		{
			String RoutineName = "::Equals(INetworkDevice)";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EVENT_METHOD_START, className + RoutineName);

			throw new System.NotImplementedException(className + RoutineName);
		}

		public override void WriteXml(XmlWriter writer)
		{
			String RoutineName = "::WriteXml";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EVENT_METHOD_START, className + RoutineName);

			// Base elements are written first, then the two values as strings; ParseXml reads the
			// same element names back.
			base.WriteXml(writer);
			WriteString(writer, XML_MacAddress, MacAddress);
			WriteString(writer, XML_WebPagePort, this.WebPagePort.ToString());
		}

		protected override void InitializeProperties()
		{
			String RoutineName = "::InitializeProperties";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EVENT_METHOD_START, className + RoutineName);

			base.InitializeProperties();

            // A new socket control is created only when none exists or the current one is
            // disposed, so reinitializing keeps a live port.
            if (this.InterfacePort == null || this.InterfacePort.Disposed)
            {
                this.InterfacePort = new InterfaceSocketControl();
            }

			// This overwrites any existing description; the base LoadOptionSettings called below
			// then swaps this default value for the configured default description.
			DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
			// Must follow socket creation, otherwise the RemotePort setter would discard the
			// value.
			RemotePort = DEFAULT_CONTROL_PORT;
			NetworkProtocol = NetworkProtocolType.TCP;
			// LoadOptionSettings below replaces this value and the TCP protocol with the
			// configured defaults.
			WebPagePort = LANTRONIX_WEB_SERVER_PORT;
			MacAddress = String.Empty;

			// Set to the same name as the class's XmlRoot element.
			ReadXmlEndElementName = className;

			//
			// setup defaults
			//
			LoadOptionSettings();
		}

		protected override void ParseXml(XmlReader reader)
		{
			String RoutineName = "::ParseXml";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EVENT_METHOD_START, className + RoutineName);

			String s = String.Empty;

			switch (reader.Name)
			{
				case XML_MacAddress:
					MacAddress = GetXmlText(reader);
					Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_EVENT_METHOD_START, className + RoutineName + ": " + reader.Name + ": " + MacAddress);
					break;
				case XML_WebPagePort:
					s = GetXmlText(reader);
					// Int32.Parse throws on empty or non-numeric text, and nothing here catches
					// it.
					WebPagePort = Int32.Parse(s);
					Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TRACE_EVENT_METHOD_START, className + RoutineName + ": " + reader.Name + ": " + s);
					break;
				default:
					base.ParseXml(reader);
					break;
			}
		}

		protected override void ToHashtable(Hashtable hashtable)
		{
			String RoutineName = "::ToHashtable";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EVENT_METHOD_START, className + RoutineName);

			base.ToHashtable(hashtable);
			// Hashtable.Add throws ArgumentException if the base class already added a key with
			// this name.
			hashtable.Add(XML_MacAddress, MacAddress);
			hashtable.Add(XML_WebPagePort, WebPagePort);
		}

		protected override void FromHashtable(DictionaryEntry entry)
		{
			String RoutineName = "::FromHashtable";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TRACE_EVENT_METHOD_START, className + RoutineName);

			String key = (String)entry.Key;
			switch(key)
			{ 
				case XML_MacAddress:
					MacAddress = (string)entry.Value;
					break;
				case XML_WebPagePort:
					// The value is unboxed as a double and then truncated, so 8063.0 gives 8063
					// and 8063.9 also gives 8063; a boxed int here would throw
					// InvalidCastException.
					WebPagePort = (int)(double)(entry.Value);
					break;
				default:
					base.FromHashtable(entry);
					break;
			}
		}

		#endregion Methods
	}
}
