using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.Runtime.InteropServices;
using System.Timers;
using System.Xml;
using System.Xml.Serialization;
using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using CommonLibrary.Protocol;
using SpotlightLibrary.Protocol;
using SpotlightLibrary.Protocol.MaxaBeam;

namespace SpotlightLibrary.Devices
{
  /// <summary>
  /// The TelvotecLaserNetworkDevice class extends the spotlight device.
  /// </summary>
  [XmlRoot("TelvotecLaserNetworkDevice")]
  [ComVisible(false)]
  public class TelvotecLaserNetworkDevice : TelvotecLaserDevice, ILaserNetworkDevice
  {
    /// <summary>
    /// This public constant hides the private className of TelvotecLaserDevice. Trace names in this
    /// class use "TelvotecLaserNetworkDevice".
    /// </summary>
    public const string className = "TelvotecLaserNetworkDevice";

    #region Constants

    /// <summary>
    /// The default network protocol type (TCP or UDP).
    /// </summary>
    public const NetworkProtocolType DEFAULT_NETWORK_PROTOCOL = NetworkProtocolType.TCP;

    /// <summary>
    /// The default network device port.
    /// </summary>
    public const int DEFAULT_TELVOTEC_LASER_CONTROL_PORT = 10002;

    /// <summary>
    /// The default Lantronix device web page port.
    /// </summary>
    public const int LANTRONIX_WEB_SERVER_PORT = 8063;

    /// <summary>
    /// The default network connection timeout value.
    /// </summary>
    public const int DEFAULT_SOCKET_TIMEOUT = 3000; // 3 seconds

    /// <summary>
    /// The default network send buffer size.
    /// </summary>
    public const int DEFAULT_SOCKET_SEND_BUFFER_SIZE = 1024;

    private const string XML_MacAddress = "MacAddress";
    private const string XML_WebPagePort = "WebPagePort";

    #endregion

    #region Properties

    /// <summary>
    /// Provides network specific methods and properties.
    /// </summary>
    [XmlIgnore]
    protected IInterfaceSocketControl SocketPort
    {
      // Null when no port is assigned or the port does not implement IInterfaceSocketControl.
      // Every network property checks for this case.
      get { return InterfacePort as IInterfaceSocketControl; }
    }

    /// <summary>
    /// Get/set the device's mac address.
    /// </summary>
    [XmlElement(XML_MacAddress, IsNullable = false)]
    public string MacAddress { get; set; }

    /// <summary>
    /// Gets/sets the device's webpage port.
    /// Used to program device network connection properties.
    /// </summary>
    [XmlElement(XML_WebPagePort, IsNullable = false)]
    public int WebPagePort { get; set; }

    #region INetworkDevice Properties

    /// <summary>
    /// Get/set's the remote network end point (ip address and port).
    /// </summary>
    [XmlIgnore]
    public virtual NetworkDeviceEndPoint RemoteEndPoint
    {
      get
      {
        // When there is no socket port, each getter returns a fixed fallback: default, empty, 0,
        // unknown or -1. Each setter is silently ignored.
        if (SocketPort == null)
          return default(NetworkDeviceEndPoint);
        else
          return this.SocketPort.RemoteEndPoint;
      }
      set
      {
        if (SocketPort == null)
          return;
        else
          this.SocketPort.RemoteEndPoint = value;
      }
    }

    /// <summary>
    /// Get/set's the remote ip address
    /// </summary>
    [XmlIgnore]
    public string RemoteIpAddress
    {
      get
      {
        if (SocketPort == null)
          return string.Empty;
        else
          return this.SocketPort.RemoteIpAddress;
      }
      set
      {
        if (SocketPort == null)
          return;
        else
          this.SocketPort.RemoteIpAddress = value;
      }
    }

    /// <summary>
    /// Get/set's the remote network port.
    /// </summary>
    [XmlIgnore]
    public int RemotePort
    {
      get
      {
        if (SocketPort == null)
          return 0;
        else
          return this.SocketPort.RemotePort;
      }
      set
      {
        if (SocketPort == null)
          return;
        else
          this.SocketPort.RemotePort = value;
      }
    }

    /// <summary>
    /// Gets a value indicating if whether we are using a localhost or loopback address
    /// to communicate with the device.
    /// </summary>
    [XmlIgnore]
    protected bool Loopback
    {
      get
      {
        if (this.SocketPort == null)
          return false;
        else
          return this.SocketPort.Loopback;
      }
    }

    /// <summary>
    /// Gets/sets the socket network protocol.
    /// </summary>
    [XmlIgnore]
    public virtual NetworkProtocolType NetworkProtocol
    {
      get
      {
        if (SocketPort == null)
          return NetworkProtocolType.unknown;
        else
          return this.SocketPort.NetworkProtocol;
      }
      set
      {
        if (SocketPort == null)
          return;
        else
          this.SocketPort.NetworkProtocol = value;
      }
    }

    /// <summary>
    /// Gets/sets the socket timeout property.
    /// </summary>
    [XmlIgnore]
    public int SocketTimeOut
    {
      get
      {
        // -1 means that no socket port is available. It is not a timeout value.
        if (SocketPort == null)
          return -1;
        else
          return this.SocketPort.SocketTimeOut;
      }
      set
      {
        if (SocketPort == null)
          return;
        else
          this.SocketPort.SocketTimeOut = value;
      }
    }

    /// <summary>
    /// Gets/sets the send buffer size.
    /// </summary>
    [XmlIgnore]
    public int SendBufferSize
    {
      get
      {
        if (SocketPort == null)
          return -1;
        else
          return this.SocketPort.SendBufferSize;
      }
      set
      {
        if (SocketPort == null)
          return;
        else
          this.SocketPort.SendBufferSize = value;
      }
    }

    /// <summary>
    /// Gets the current local network point.
    /// </summary>
    [XmlIgnore]
    public EndPoint LocalEndPoint
    {
      get
      {
        if (SocketPort == null)
          return default(EndPoint);
        else
          return this.SocketPort.LocalEndPoint;
      }
    }

    #endregion

    #endregion

    #region Constructor, destructor

    /// <summary>
    /// The class constructor.
    /// </summary>
    public TelvotecLaserNetworkDevice()
    {
      const string THIS = className + "::" + nameof(TelvotecLaserNetworkDevice);
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEXT_LOG_SEPERATOR, THIS);
    }

    #endregion

    #region Methods

    /// <summary>
    /// Builds the device connection to the specified ip address
    /// and port.  The device must be connected in order
    /// to read and write messages.
    /// </summary>
    /// <param name="ipAddress">The ip address to connec to.</param>
    /// <param name="port">The network port to connect to.</param>
    public virtual void Connect(string ipAddress, int port)
    {
      const string THIS = className + "::Connect(String, int)";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEXT_LOG_SEPERATOR, THIS);

      // Throws at once without a socket port. A socket that is already connected must be closed
      // before calling this again.
      if (this.SocketPort == null)
        throw new NullReferenceException(THIS + ": SocketPort == null");
      if (this.SocketPort.Connected)
        throw new InvalidOperationException(THIS + ": SocketPort.Connected == true");

      this.ConnectionState = ConnectionStateType.Connecting;
      // Passing null raises a change notification for all properties, so bound views refresh with
      // the Connecting state.
      this.OnPropertyChanged(null);
      try
      {
        ((IInterfaceSocket)this.SocketPort).Connect(ipAddress, port);
        // If Connect returns without being connected, the state stays Connecting.
        if (this.SocketPort.Connected)
          this.ConnectionState = ConnectionStateType.Connected;
      }
      catch (Exception ex)
      {
        this.ConnectionState = ConnectionStateType.Cannot_Connect;
        // "throw ex" resets the stack trace to this line. The state is set to Cannot_Connect
        // before the exception is rethrown.
        throw ex;
      }
    }

    /// <summary>
    /// Loads values from the program option file.
    /// </summary>
    public override void LoadOptionSettings()
    {
      string THIS = className + "::LoadOptionSettings";
      Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TEXT_LOG_NORMAL, THIS);

      try
      {
        base.LoadOptionSettings();

        this.RemotePort = DataManager.Instance.SettingDefaultLaserPort;
        this.SendBufferSize = DataManager.Instance.SettingDefaultLaserSendBufferSize;
        this.SocketTimeOut = DataManager.Instance.SettingDefaultLaserSocketTimeout;
        this.WebPagePort = DataManager.Instance.SettingDefaultLaserWebPagePort;

        string networkProtocol = DataManager.Instance.SettingDefaultLaserNetworkProtocol;
        NetworkProtocolType networkProtocolType = NetworkProtocolType.unknown;
        // On a parse failure, networkProtocolType is left as the default enum value, and the check
        // below falls back to TCP.
        if (!Enum.TryParse<NetworkProtocolType>(networkProtocol, true, out networkProtocolType))
        {
          Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TEXT_LOG_WARNING,
            THIS + ": unknown network protocol.");
        }
        // unknown and RTP are both replaced by TCP, so only the other parsed protocols reach the
        // socket.
        if ((networkProtocolType == NetworkProtocolType.unknown) || (networkProtocolType == NetworkProtocolType.RTP))
          networkProtocolType = NetworkProtocolType.TCP;
        this.NetworkProtocol = networkProtocolType;
      }
      catch (Exception ex)
      {
        Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TEXT_LOG_ERROR,
          $"{THIS}: Error loading option settings: {ex}");
      }
    }

    /// <summary>
    /// Returns a string that represents the current object.
    /// </summary>
    public override string ToString()
    {
      const string THIS = className + "::ToString";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEXT_LOG_SEPERATOR, THIS);

      string text = base.ToString() + "," + RemoteIpAddress + "," + RemotePort.ToString() + "," + MacAddress;

      return text;
    }

    /// <summary>
    /// Returns True if the specified discovery response matches this device.
    /// </summary>
    /// <param name="value">The discovery response to compare to.</param>
    /// <returns>True if the specifed network device parameters match this device.</returns>
    public bool Equals(IDiscoveryResponse value)
    {
      const string THIS = className + "::" + nameof(Equals) + "(IDiscoveryResponse)";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEXT_LOG_SEPERATOR, THIS);

      // Both Equals overloads always throw, so callers must not use them to match devices.
      throw new NotImplementedException(THIS);
    }

    /// <summary>
    /// Returns True if the specified network device's properties match this device.
    /// </summary>
    /// <param name="value">The network device to compare to.</param>
    /// <returns>True if the specifed network device parameters match this device.</returns>
    public bool Equals(INetworkDevice value)
    {
      const string THIS = className + "::Equals(INetworkDevice)";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEXT_LOG_SEPERATOR, THIS);

      throw new NotImplementedException(THIS);
    }

    /// <summary>
    /// Gets the xml equelavant of this object.
    /// </summary>
    /// <param name="writer">The xml stream to write to.</param>
    public override void WriteXml(XmlWriter writer)
    {
      string THIS = className + "::WriteXml";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEXT_LOG_SEPERATOR, THIS);

      base.WriteXml(writer);
      WriteString(writer, XML_MacAddress, this.MacAddress);
      WriteString(writer, XML_WebPagePort, this.WebPagePort.ToString());
    }

    /// <summary>
    /// Initializes the class local variables.
    /// </summary>
    protected override void InitializeProperties()
    {
      string THIS = className + "::InitializeProperties";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEXT_LOG_SEPERATOR, THIS);

      base.InitializeProperties();

      // Use the derived types to hook the appropriate interface device object.
      if (InterfacePort == null || InterfacePort.Disposed)
        InterfacePort = new InterfaceSocketControl();
      InterfacePortType = InterfacePortTypes.socket_interface;

      // Update the properties inherited from the parent class.
      DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;

      // Build local default properties.
      this.NetworkProtocol = DEFAULT_NETWORK_PROTOCOL; // put before remote port/remote ip address.
      this.RemotePort = DEFAULT_TELVOTEC_LASER_CONTROL_PORT;
      this.WebPagePort = LANTRONIX_WEB_SERVER_PORT;
      this.MacAddress = string.Empty;

      // Set xml elements names and defaults.
      this.ReadXmlEndElementName = className;

      // Option settings run last and overwrite the defaults set above. Because they are read
      // inside InitializeProperties, every initialization reapplies them.
      this.LoadOptionSettings();
    }

    /// <summary>
    /// Raised when a message has been received from the interface port.
    /// Passes the device message to the current device observers.
    /// </summary>
    /// <param name="message">The device message received.</param>
    protected override void OnDeviceMessageReceived(IDeviceMessage message)
    {
      string THIS = className + "::OnDeviceMessageReceived";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEXT_LOG_SEPERATOR, THIS);

      base.OnDeviceMessageReceived(message);
    }

    /// <summary>
    /// Raised when a message is about to be sent to the interface port.
    /// Passes the device message to the current device observers.
    /// </summary>
    /// <param name="message">The device message to be sent.</param>
    protected override void OnDeviceMessageSent(IDeviceMessage message)
    {
      string THIS = className + "::OnDeviceMessageSent";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEXT_LOG_SEPERATOR, THIS);

      base.OnDeviceMessageSent(message);
    }

    /// <summary>
    /// Handles the interface device status property changed.
    /// Re-raises the property changed other objects can response
    /// to device property values as they are updated by the device communications package.
    /// </summary>
    /// <param name="sender">The InterfaceDevice object.</param>
    /// <param name="e">The property that was changed.</param>
    protected override void HandleInterfacePortPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      string THIS = className + "::HandleInterfacePortPropertyChanged";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEXT_LOG_SEPERATOR, THIS);

      // Null events and empty property names are dropped and are not passed to the base handler.
      if (e == null)
        return;
      if (string.IsNullOrEmpty(e.PropertyName))
        return;

      // Forward on the network device changes.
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
          base.HandleInterfacePortPropertyChanged(sender, e);
          break;
      }
    }

    /// <summary>
    /// Compares two devices to see if their network end point or device identifiler properties are the same.
    /// It is assumed that none of the device properties have been set.
    /// An added device will have its base properties set to their defaults.
    /// </summary>
    /// <param name="a">The device to compare to.</param>
    /// <param name="b">The device to compare against.</param>
    /// <returns>True if the device network end addresses match, false otherwise.</returns>
    protected override bool Equals(InterfaceDevice a, ICommunicationsDevice b)
    {
      const string THIS = className + "::Equals";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEXT_LOG_SEPERATOR, THIS);

      if (!base.Equals(a, b))
        return false;

      // Now test the network device properties
      TelvotecLaserNetworkDevice device = a as TelvotecLaserNetworkDevice;
      TelvotecLaserNetworkDevice deviceRemote = b as TelvotecLaserNetworkDevice;
      // Only two TelvotecLaserNetworkDevice instances can match. Any other type returns false even
      // when the base properties are equal.
      if ((device == null) || (deviceRemote == null))
        return false;

      // Both the IP address and the port must match exactly. The MAC address is not compared.
      if (device.RemoteIpAddress != deviceRemote.RemoteIpAddress)
        return false;
      if (device.RemotePort != deviceRemote.RemotePort)
        return false;

      return true;
    }

    /// <summary>
    /// Parses data retrieved from an xml element.
    /// </summary>
    /// <param name="reader">The xml stream to read from.</param>
    protected override void ParseXml(XmlReader reader)
    {
      string THIS = className + "::ParseXml";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEXT_LOG_SEPERATOR, THIS);

      string text = string.Empty;
      switch (reader.Name)
      {
        case XML_MacAddress:
          this.MacAddress = GetXmlText(reader);
          Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TEXT_LOG_DETAILED, THIS + ": " + reader.Name + ": " + this.MacAddress);
          break;
        case XML_WebPagePort:
          text = GetXmlText(reader);
          // Int32.Parse throws on text that is not a number, and this method does not catch it.
          this.WebPagePort = Int32.Parse(text);
          Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TEXT_LOG_DETAILED, THIS + ": " + reader.Name + ": " + text);
          break;
        default:
          base.ParseXml(reader);
          break;
      }
    }

    /// <summary>
    /// Populates the hashtable with the serialized values of this object.
    /// </summary>
    /// <param name="hashtable">The hashtable to populate with this object data.</param>
    protected override void ToHashtable(Hashtable hashtable)
    {
      string THIS = className + "::ToHashtable";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEXT_LOG_SEPERATOR, THIS);

      base.ToHashtable(hashtable);
      hashtable.Add(XML_MacAddress, this.MacAddress);
      hashtable.Add(XML_WebPagePort, this.WebPagePort);
    }

    /// <summary>
    /// Sets class properties from hashtable key/value pairs.
    /// </summary>
    /// <param name="entry">The hashtable entry to read from.</param>
    protected override void FromHashtable(DictionaryEntry entry)
    {
      string THIS = className + "::FromHashtable";
      Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEXT_LOG_SEPERATOR, THIS);

      string elementName = (string)entry.Key;
      switch (elementName)
      {
        case XML_MacAddress:
          this.MacAddress = (string)entry.Value;
          break;
        case XML_WebPagePort:
          // Converts the stored value, so a boxed int, such as the one written by ToHashtable,
          // or a boxed double is accepted.
          WebPagePort = Convert.ToInt32(entry.Value);
          break;
        default:
          base.FromHashtable(entry);
          break;
      }
    }

    #endregion
  }
}
