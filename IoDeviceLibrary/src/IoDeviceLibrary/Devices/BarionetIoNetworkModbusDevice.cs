/*
 * Drives a networked I/O module over a Modbus socket. Relay and digital-output changes become
 * write-coil requests, and each status tick queues reads of coils, discrete inputs and holding
 * registers. Each decoded reply is folded back into the shared I/O table through UpdateIo, using
 * one-based indices. The socket settings are proxies onto the InterfacePort socket control, which
 * InitializeProperties creates before assigning defaults; LoadOptionSettings then overrides those
 * defaults. Commands leave through the base transmit queue, and replies come back through
 * ProcessReceivedMessage, which dispatches them by Modbus function code. Persistence adds
 * MacAddress and WebPagePort to the base XML and hashtable forms under the same two keys.
 */
using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using CommonLibrary.Protocol;
using CommonLibrary.Protocol.JSON;
using IoDeviceLibrary.Protocol.Modbus;
using IoDeviceLibrary.Protocol.Modbus.Commands;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Xml;
using ReadCoilsResponse = IoDeviceLibrary.Protocol.Modbus.Responses.ReadCoils;
using ReadDiscreteInputsResponse = IoDeviceLibrary.Protocol.Modbus.Responses.ReadDiscreteInputs;
using ReadMultipleHoldingRegistersResponse = IoDeviceLibrary.Protocol.Modbus.Responses.ReadMultipleHoldingRegisters;
using ReadInputRegistersResponse = IoDeviceLibrary.Protocol.Modbus.Responses.ReadInputRegisters;
using WriteSingleCoilResponse = IoDeviceLibrary.Protocol.Modbus.Responses.WriteSingleCoil;


namespace IoDeviceLibrary.Devices
{
	/// <summary>
	/// A device that interfaces the Barix Barionet Network Modbus Module through a socket connection.
	/// </summary>
    [System.Xml.Serialization.XmlRoot("BarionetIoNetworkModbusDevice")]
	[System.Runtime.InteropServices.ComVisible(false)]
	public sealed class BarionetIoNetworkModbusDevice : BarionetIoDevice, 
                                                                IBarionetIoNetworkDevice, 
                                                                IJsonSerializable, // from: CommonLibrary.Protocol.JSON
                                                                IDiscreteIoDevice,
                                                                INetworkControlDevice, 
                                                                INetworkSocketDevice,
                                                                INetworkDevice
	{
        #region Constants

        /// <summary>
        /// Prefixes every trace message in this class and is also assigned to
        /// ReadXmlEndElementName; its text matches the XmlRoot name on the class.
        /// </summary>
        private const string className = "BarionetIoNetworkModbusDevice";
        public const NetworkProtocolType DEFAULT_NETWORK_PROTOCOL = NetworkProtocolType.TCP;
        /// <summary>
        /// 502 is the registered Modbus TCP port. It is assigned in InitializeProperties and again
        /// in LoadOptionSettings, so the option settings never change the remote port.
        /// </summary>
        public const int DEFAULT_MODBUS_PORT = 502;
        public const int DEFAULT_SOCKET_TIMEOUT = 3000;
        public const int DEFAULT_SOCKET_SEND_BUFFER_SIZE = 1024;
        /// <summary>
        /// These two names serve as both the XML element names and the hashtable keys, shared by
        /// WriteXml, ParseXml, ToHashtable and FromHashtable; renaming one changes all four formats
        /// at once.
        /// </summary>
        private const string XML_MacAddress = "MacAddress";
        private const string XML_WebPagePort = "WebPagePort";
        #endregion // Constants

        #region Properties

        #region Private Properties
        /// <summary>
        /// Views InterfacePort as a socket control through an "as" cast, so it is null when no port
        /// exists or when the port is not a socket control. Every socket-backed property below
        /// depends on it.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        private IInterfaceSocketControl ControlSocket 
        { 
            get 
            {
                return this.InterfacePort as IInterfaceSocketControl; 
            } 
        }
        #endregion // Private Properties

        #region Public Properties
        /// <summary>
        /// Plain stored value, empty after InitializeProperties; it is written to XML and the
        /// hashtable, appended by ToString, and ignored by Equals.
        /// </summary>
        [System.Xml.Serialization.XmlElement(XML_MacAddress, IsNullable = false)]
        public string MacAddress
        {
            get;
            set;
        }
        
        //-------------------------------------------------
        [System.Xml.Serialization.XmlElement(XML_WebPagePort, IsNullable = false)]
        public int WebPagePort { get; set; }

        //-------------------------------------------------
        [System.Xml.Serialization.XmlIgnore]
        public NetworkDeviceEndPoint RemoteEndPoint
        {
            get 
            {
                // Each property in this region that reads ControlSocket follows the same rule:
                // with no socket, a read returns a fallback value and a write is silently dropped,
                // so nothing here throws for a missing socket.
                if (this.ControlSocket == null)
                {
                    return null;
                }
                return this.ControlSocket.RemoteEndPoint;
            }

            set 
            {
                if (this.ControlSocket == null)
                {
                    return;
                }
                this.ControlSocket.RemoteEndPoint = value;
            }
        }

        //-------------------------------------------------
        [System.Xml.Serialization.XmlIgnore]
        public string RemoteIpAddress 
        {
            get 
            {
                if (this.ControlSocket == null)
                {
                    // Empty rather than null, so ToString and Equals still work without a socket;
                    // for example, ToString then renders an empty address field.
                    return string.Empty;
                }
                return this.ControlSocket.RemoteIpAddress;
            }

            set 
            {
                if (this.ControlSocket == null)
                {
                    return;
                }
                this.ControlSocket.RemoteIpAddress = value;
            }
        }

        //-------------------------------------------------
        [System.Xml.Serialization.XmlIgnore]
        public int RemotePort 
        {
            get 
            {
                // With no socket the port reads as 0, which ToString prints as "0".
                if (this.ControlSocket == null)
                {
                    return 0;
                }
                return this.ControlSocket.RemotePort;
            }

            set 
            {
                if (this.ControlSocket == null)
                {
                    return;
                }
                this.ControlSocket.RemotePort = value;
            }
        }

        //-------------------------------------------------
        [System.Xml.Serialization.XmlIgnore]
        public bool Loopback 
        {
            get 
            {
                if (this.ControlSocket == null)
                {
                    return false ;
                }
                return this.ControlSocket.Loopback;
            }
        }

        //-------------------------------------------------
        [System.Xml.Serialization.XmlIgnore]
        public NetworkProtocolType NetworkProtocol 
        { 
            get 
            {
                if (this.ControlSocket == null)
                {
                    return NetworkProtocolType.unknown;
                }
                return this.ControlSocket.NetworkProtocol;
            }

            set 
            {
                if (this.ControlSocket == null)
                {
                    return;
                }
                this.ControlSocket.NetworkProtocol = value;
            }
        }

        //-------------------------------------------------
        [System.Xml.Serialization.XmlIgnore]
        public int SocketTimeOut 
        {
            get 
            {
                if (this.ControlSocket == null)
                {
                    // -1 is the no-socket fallback for this property and for SendBufferSize; it is
                    // never passed on to a socket.
                    return -1;
                }
                return this.ControlSocket.SocketTimeOut;
            }

            set 
            {
                if (this.ControlSocket == null)
                {
                    return;
                }
                this.ControlSocket.SocketTimeOut = value;
            }
        }

        //-------------------------------------------------
        [System.Xml.Serialization.XmlIgnore]
        public int SendBufferSize 
        { 
            get 
            {
                if (this.ControlSocket == null)
                {
                    return -1;
                }
                return this.ControlSocket.SendBufferSize;
            }

            set 
            {
                if (this.ControlSocket == null)
                {
                    return;
                }
                this.ControlSocket.SendBufferSize = value;
            }
        }

        //-------------------------------------------------
        [System.Xml.Serialization.XmlIgnore]
        public System.Net.EndPoint LocalEndPoint 
        { 
            get 
            {
                if (this.ControlSocket == null)
                {
                    return null;
                }
                return this.ControlSocket.LocalEndPoint;
            } 
        }
        #endregion // Public Properties

        #endregion // Properties

        #region Constructors

        //-------------------------------------------------
        public BarionetIoNetworkModbusDevice() 
        {
            // Construction only traces; the socket, the defaults and the I/O tables are set up in
            // the InitializeProperties override.
            const string mName = "::BarionetIoNetworkModbusDevice";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceLevels.Ctors, className + mName);

        }

        #endregion // Constructors

        #region Public Methods

        //-------------------------------------------------
        public void Connect(string ipAddress, int port) 
        {
            const string mName = "::Connect(String, int)";
            
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceLevels.Ctors, className + mName);
    
            

            // Two preconditions: a socket control must exist, and it must not already be
            // connected. Both are checked before any state changes, so a rejected call leaves
            // ConnectionState untouched.
            if (ControlSocket == null)
            {
                throw new System.NullReferenceException(className + mName + ": ControlSocket == null");
            }
            if (ControlSocket.Connected == true)
            {
                throw new System.InvalidOperationException(className + mName + ": ControlSocket.Connected == true");
            }
            // Passing a null property name to OnPropertyChanged follows the INotifyPropertyChanged
            // convention for "all properties changed", so listeners refresh everything while the
            // connect attempt is running.
            ConnectionState = CommonLibrary.Devices.ConnectionStateType.Connecting;
            OnPropertyChanged(null);
            try
            {
                ControlSocket.Connect(ipAddress, port);
                // State moves to Connected only when the socket confirms the connection; if
                // Connect returns without connecting and without throwing, this method leaves the
                // state at Connecting.
                if (ControlSocket.Connected == true)
                {
                    ConnectionState = CommonLibrary.Devices.ConnectionStateType.Connected;
                }
            }
            catch (Exception ex)
            {
                // A failure records Cannot_Connect before rethrowing, so the caller gets both the
                // exception and the failed state.
                ConnectionState = CommonLibrary.Devices.ConnectionStateType.Cannot_Connect;
                throw ex;
            }            
        }

        //-------------------------------------------------
        public override void SetDigitalOutput(int  outputNumber, bool value)
        {
            const string mName = "::SetDigitalOutput";
            Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TraceLevels.Track, className + mName);

            // Output numbers are one-based and map to coil outputNumber + 99; for example, output
            // 1 writes coil 100. The echoed reply is applied at Address + 1, so the I/O table
            // updates index 101.
            this.AddCommandToTransmitQueue(new WriteSingleCoil((outputNumber + 101 - 2), value, ModbusProtocolType.MODBUS_RTU, 1));
        }

        //-------------------------------------------------
        public override void SetRelay(int relayNumber, bool value)
        {
            const string mName = "::SetRelay";
            Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TraceLevels.Track, className + mName);

            // Relay numbers are one-based and map to coil relayNumber - 1; for example, relay 3
            // writes coil 2, and the echoed reply updates I/O index 3.
            this.AddCommandToTransmitQueue(new WriteSingleCoil((relayNumber - 1), value, ModbusProtocolType.MODBUS_RTU, 1));
        }

        //-------------------------------------------------
        public override void LoadOptionSettings()
        {
            const string mName = "::LoadOptionSettings";
            Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TraceLevels.Track, className + mName);

            try
            {
                // The base settings are applied first so that the assignments below take
                // precedence over anything the base sets.
                base.LoadOptionSettings();

                // Each setter below goes through ControlSocket, so without a socket only
                // WebPagePort keeps its value; the other settings are dropped.
                RemotePort = DEFAULT_MODBUS_PORT;
                SendBufferSize = DataManager.Instance.SettingDefaultSendBufferSize;
                SocketTimeOut = DataManager.Instance.SettingDefaultSocketTimeOut;
                WebPagePort = DataManager.Instance.SettingDefaultWebPagePort;

                // The setting string is parsed case-insensitively. A failed parse is only logged,
                // and the value left in protocol is then screened by the check below.
                string pstr = DataManager.Instance.SettingDefaultModbusIoDeviceNetworkProtocol;
                NetworkProtocolType protocol = NetworkProtocolType.unknown;
                if (Enum.TryParse<NetworkProtocolType>(pstr, true, out protocol) == false)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceLevels.Warning, className + mName + ": unknown network protocol.");
                }
                // Neither unknown nor RTP is accepted as a socket protocol, so both fall back to
                // TCP; any other parsed value is used as is.
                if ((protocol == NetworkProtocolType.unknown) || (protocol == NetworkProtocolType.RTP)) 
                {
                    protocol = NetworkProtocolType.TCP;
                }
                NetworkProtocol = protocol; 
            }
            catch (Exception ex)
            {
                // Any exception is logged and swallowed, so settings assigned before the failure
                // stay in effect and initialization carries on.
                Debugging.TRACE_EVENT(TraceEventType.Error, Debugging.TraceLevels.Error, className + mName + ": Error loading option settings: " + ex.ToString());
            }
        }

        //-------------------------------------------------
        public override string ToString()
        {
            const string mName = "::ToString";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceLevels.Ctors, className + mName);
            
            
            // Appends address, port and MAC to the base text with commas; for example, with no
            // socket and an empty MAC the tail is ",,0,".
            return base.ToString() + "," + RemoteIpAddress + "," + RemotePort.ToString() + "," + MacAddress;
        }

        //-------------------------------------------------
        [Obsolete("ToStringArray is deprecated, please use Stringify instead.", true)]
        public override string[] ToStringArray()
        {
            const string mName = "::ToStringArray";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceLevels.Ctors, className + mName);
            
            // Seven slots in the order read back by InitializeProperties(StringCollection, int):
            // name, address, port, device id, MAC, description, web page port.
            string[] array = new string[7];

            array[0] = this.DeviceName;
            array[1] = this.RemoteIpAddress;
            array[2] = this.RemotePort.ToString();
            array[3] = string.Empty;// Device Id
            array[4] = this.MacAddress;
            array[5] = this.DeviceDescription;
            array[6] = this.WebPagePort.ToString();
            return array;
        }

        //-------------------------------------------------
        [Obsolete("InitializeProperties is deprecated, please use ParseJson instead.",true)]
        public override int InitializeProperties(StringCollection propertiesList, int startIndex)
        {
            const string mName = "::InitializeProperties";
            
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceLevels.Ctors, className + mName);
            

            // Reads seven consecutive entries starting at startIndex, in the same order that
            // ToStringArray writes them. The StringCollection indexer throws if fewer than seven
            // entries remain.
            int addr = startIndex;
            DeviceName = propertiesList[addr++];
            RemoteIpAddress = propertiesList[addr++];
            int res = 0;
            // A port entry that does not parse leaves RemotePort unchanged rather than setting it
            // to 0.
            bool success = int.TryParse(propertiesList[addr++], out res);
            if (success)
            {
                RemotePort = res;
            }
            // The device id slot is still consumed, so the entries after it stay aligned even
            // though its value is discarded.
            success = int.TryParse(propertiesList[addr++], out res);
            if (success)
            {
                int unused = res; // line has been left in here to support parsing DeviceId.
            }
            MacAddress = propertiesList[addr++];
            DeviceDescription = propertiesList[addr++];
            success = int.TryParse(propertiesList[addr++], out res);
            if (success)
            {
                WebPagePort = res;
            }

            // Returns the number of entries consumed, which is always 7, so a caller can advance
            // its own index past this device.
            return addr - startIndex;
        }

        //-------------------------------------------------
        public bool Equals(IDiscoveryResponse value)
        {
            const string mName = "::Equals(IDiscoveryResponse)";
            
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceLevels.Ctors, className + mName);

            
            throw new System.NotImplementedException(className + mName);
        }
        //-------------------------------------------------
        public bool Equals(INetworkDevice value)
        {
            const string mName = "::Equals(INetworkDevice)";
            
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceLevels.Ctors, className + mName);

            throw new System.NotImplementedException(className + mName);
        }
        //-------------------------------------------------
        public override void WriteXml(System.Xml.XmlWriter writer)
        {
            const string mName = "::WriteXml";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceLevels.Ctors, className + mName);


            // The base elements are written first and the two device-specific elements after them;
            // ParseXml matches by element name, not position.
            base.WriteXml(writer);

            WriteString(writer, XML_MacAddress, MacAddress);
            WriteString(writer, XML_WebPagePort, this.WebPagePort.ToString());
        }

        #endregion // Public Methods

        #region Protected Methods

        //-------------------------------------------------
        protected override void InitializeProperties()
        {
            const string mName = "::InitializeProperties";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceLevels.Ctors, className + mName);

            // The socket control must exist before the assignments below, because every
            // socket-backed setter is a no-op while ControlSocket is null. A disposed port is
            // replaced for the same reason.
            base.InitializeProperties();

            if ((InterfacePort == null) || (InterfacePort.Disposed == true))
            {
                InterfacePort = new InterfaceSocketControl();
            }

            // Hard defaults come first; LoadOptionSettings, called next, overwrites the port, the
            // protocol and the web page port with values from the settings.
            DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;
            RemotePort = DEFAULT_MODBUS_PORT;
            NetworkProtocol = NetworkProtocolType.TCP;
            WebPagePort = 80;
            MacAddress = string.Empty;
            ReadXmlEndElementName = className;

            // Called after the defaults so the settings win; any failure inside it is logged and
            // does not stop the table setup below.
            LoadOptionSettings();

            // Analog outputs and IR outputs are sized to zero, so only analog inputs, digital
            // inputs and outputs, relays and temperature sensors get entries.
            InitializeAnalogInputs(MAX_ANALOG_INPUT_COUNT);
            InitializeAnalogOutputs(0);
            InitializeDigitalInputs(MAX_DIGITAL_INPUT_COUNT);
            InitializeDigitalOutputs(MAX_DIGITAL_OUTPUT_COUNT);
            InitializeIrOutputs(0);
            InitializeRelays(MAX_RELAY_COUNT);
            InitializeTemperatureSensors(MAX_TEMPERATURE_SENSOR_COUNT);
        }

        //-------------------------------------------------
        protected override void StartupQuery()
        {
            const string mName = "::StartupQuery";
            
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceLevels.Ctors, className + mName);
            

            base.StartupQuery();

            // Queues one full status poll straight away instead of waiting for the timer; passing
            // null is fine because this class's override never reads its argument.
            this.HandleStatusTimerElapsed(null);

            // Seven input registers are read from address 59999; case 4 of processReceivedMessage
            // then stores them at I/O indices 60000 to 60006 (59999 + 0 + 1 through 59999 + 6 +
            // 1).
            int count = 7;
			//read input registers, this acts like a ping to see if modbus is initialized.
			ReadInputRegisters irr = new ReadInputRegisters(59999, count, ModbusProtocolType.MODBUS_RTU, 1);
			this.AddCommandToTransmitQueue(irr);
        }

        //-------------------------------------------------
        protected override void ProcessReceivedMessage(IDeviceCommand command)
        {
            const string mName = "::ProcessReceivedMessage";
            
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceLevels.Ctors, className + mName);
            

            // The message event fires before any filtering, so listeners also see replies to user
            // commands and non-Modbus commands.
            OnDeviceMessageReceived(command.Response);

            ModbusCommand modbusCommand = command as ModbusCommand;
			if (command == null)
			{
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceLevels.Warning, className + mName + ": modbusCommand == null");
				return;
			}
			// Replies to user commands stop here: they update no I/O and leave
			// DeviceResetInProgress as it was.
			if (command.IsUserCommand == true)
			{
				Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TraceLevels.Info, className + mName + ": custom user command response received.");
				return;
			}

			// Any other Modbus reply counts as proof the device is answering, so a pending reset
			// is treated as finished.
			DeviceResetInProgress = false;

            // A command that is not a ModbusCommand arrives here as null; processReceivedMessage
            // logs a warning and returns.
            this.processReceivedMessage(modbusCommand);
        }

        //-------------------------------------------------
        protected override int ProcessUnsolicitedResponse(byte[] dataBuffer, int startIndex, int stopIndex)
        {
            const string mName = "::ProcessUnsolicitedResponse";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceLevels.Ctors, className + mName);


            // Parses the bytes from startIndex up to stopIndex as a Modbus RTU frame; the length
            // passed is stopIndex - startIndex.
            IoDeviceLibrary.Protocol.Modbus.Responses.ModbusResponse response = new IoDeviceLibrary.Protocol.Modbus.Responses.ModbusResponse(dataBuffer, startIndex, stopIndex - startIndex, IoDeviceLibrary.Protocol.Modbus.ModbusProtocolType.MODBUS_RTU);
            if ((response == null) || (string.IsNullOrEmpty(response.Message) == true))
            {
                // A frame that yields no message returns 0 and is not handed to the base class.
                return 0;
            }

            // A frame that parses is handed to the base class with the original indices, and the
            // base result is returned.
            return base.ProcessUnsolicitedResponse(dataBuffer, startIndex, stopIndex);
        }

        //-------------------------------------------------
        protected override void HandleStatusTimerElapsed(System.Timers.ElapsedEventArgs e)
        {
            const string mName = "::HandleStatusTimerElapsed";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceLevels.Ctors, className + mName);

            //read relays/digital outs
            int relayCount = MAX_RELAY_COUNT;

            // Coils from 0 cover relays 1 to 100, and inputs from 200 cover I/O indices 201
            // onward. Coils from 100 cover the digital-output states at indices 101 to
            // 200. Every poll queues all four reads again.
            ReadCoils readPackage = new ReadCoils(RELAY_ADDRESS_OFFSET, relayCount, ModbusProtocolType.MODBUS_RTU, 1);
            AddCommandToTransmitQueue(readPackage);

            //read digital inputs
            int digitalInputCount = MAX_DIGITAL_INPUT_COUNT;

            ReadDiscreteInputs inputPackage = new ReadDiscreteInputs(DIGITAL_INPUT_ADDRESS_OFFSET, digitalInputCount, ModbusProtocolType.MODBUS_RTU, 1);
            AddCommandToTransmitQueue(inputPackage);

            //read digital outputs
            int digitalOutputCount = MAX_DIGITAL_OUTPUT_COUNT; 

            ReadCoils outputPackage = new ReadCoils(DIGITAL_OUTPUT_ADDRESS_OFFSET, digitalOutputCount, ModbusProtocolType.MODBUS_RTU, 1);
            AddCommandToTransmitQueue(outputPackage);

            // Read analog inputs
            int regCount = MAX_ANALOG_INPUT_COUNT;
            // The holding-register read is queued last; when its reply is processed,
            // processReceivedMessage sets StartupComplete.
            ReadMultipleHoldingRegisters readRegs = new ReadMultipleHoldingRegisters(ANALOG_INPUT_ADDRESS_OFFSET, regCount, ModbusProtocolType.MODBUS_RTU, 1);
            AddCommandToTransmitQueue(readRegs);
        }

        //-------------------------------------------------
        protected override void OnDeviceMessageReceived(IDeviceMessage message)
        {
            const string mName = "::OnDeviceMessageReceived";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceLevels.Ctors, className + mName);

            base.OnDeviceMessageReceived(message);
        }

        //-------------------------------------------------
        protected override void OnDeviceMessageSent(IDeviceMessage message)
        {
            const string mName = "::OnDeviceMessageSent";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceLevels.Ctors, className + mName);

            base.OnDeviceMessageSent(message);
        }

        //-------------------------------------------------
        protected override void HandleInterfacePortPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            const string mName = "::HandleInterfacePortPropertyChanged";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceLevels.Ctors, className + mName);

            // A missing event or property name is ignored outright and is not forwarded to the
            // base handler either.
            if (e == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(e.PropertyName) == true)
            {
                return ;
            }

            // The six socket properties that this class exposes are re-raised under the same
            // names, so bindings on the device see socket changes.
            switch (e.PropertyName) 
            {
                case "RemoteEndPoint": 
                    {
                        this.OnPropertyChanged("RemoteEndPoint");
                    }
                    break;
                case "RemoteIpAddress": 
                    {
                        this.OnPropertyChanged("RemoteIpAddress");
                    }
                    break;

                case "RemotePort": 
                    {
                        this.OnPropertyChanged("RemotePort");
                    }
                    break;

                case "NetworkProtocol": 
                    {
                        this.OnPropertyChanged("NetworkProtocol");
                    }
                    break;

                case "SocketTimeOut": 
                    {
                        this.OnPropertyChanged("SocketTimeOut");
                    }
                    break;

                case "SendBufferSize": 
                    {
                        this.OnPropertyChanged("SendBufferSize");
                    }
                    break;
                // All other names, including Loopback and LocalEndPoint, are left to the base
                // handler.
                default :
                    {
                        base.HandleInterfacePortPropertyChanged(sender, e);
                    }
                    break;
            }
        }

        //-------------------------------------------------
        protected override bool Equals(InterfaceDevice a, ICommunicationsDevice b)
        {
            const string mName = "::Equals";
            
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceLevels.Ctors, className + mName);
            

            // The base comparison must pass first; after that, both objects must be this exact
            // type and must agree on remote address and port.
            if (base.Equals(a, b) == false)
            {
                return false;
            }

            BarionetIoNetworkModbusDevice a1 = a as BarionetIoNetworkModbusDevice;
            BarionetIoNetworkModbusDevice b1 = b as BarionetIoNetworkModbusDevice;
            if ((a1 == null) || (b1 == null))
            {
                return false;
            }

            // The addresses are compared as strings with ==, which is ordinal. MacAddress and
            // WebPagePort are not compared, and two devices without sockets match on "" and 0.
            if (a1.RemoteIpAddress != b1.RemoteIpAddress)
            {
                return false;
            }

            if (a1.RemotePort != b1.RemotePort)
            {
                return false;
            }

            return true;
        }

        //-------------------------------------------------
        protected override void ParseXml(System.Xml.XmlReader reader)
        {
            const string mName = "::ParseXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceLevels.Ctors, className + mName);

            string xmlText = string.Empty;

            // Dispatches on the current element name; elements other than the two device-specific
            // ones are handled by the base parser.
            switch (reader.Name)
            {
                case XML_MacAddress:
                    {
                        this.MacAddress = GetXmlText(reader);
                        Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TraceLevels.DeviceCtor, className + mName + ": " + reader.Name + ": " + this.MacAddress);

                    }
                    break;

                case XML_WebPagePort:
                    {
                        xmlText = GetXmlText(reader);
                        // int.Parse throws FormatException on non-numeric text, so a bad
                        // WebPagePort element aborts the read instead of keeping the default.
                        this.WebPagePort = int.Parse(xmlText);
                        Debugging.TRACE_EVENT(TraceEventType.Information, Debugging.TraceLevels.DeviceCtor, className + mName + ": " + reader.Name + ": " + xmlText);
                    }
                    break;

                default:
                    {
                        base.ParseXml(reader);
                    }
                    break;
            }
        }

        //-------------------------------------------------
        protected override void ToHashtable(System.Collections.Hashtable hashtable)
        {
            const string mName = "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceLevels.Ctors, className + mName);

            base.ToHashtable(hashtable);
            // Hashtable.Add throws ArgumentException on a duplicate key, so the base class must
            // not already add entries under these two names.
            hashtable.Add(XML_MacAddress, MacAddress);
            hashtable.Add(XML_WebPagePort, WebPagePort);
        }

        //-------------------------------------------------
        protected override void FromHashtable(System.Collections.DictionaryEntry entry)
        {
            const string mName = "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceLevels.Ctors, className + mName);

            string name = (string)entry.Key;
            switch (name) 
            {
                case XML_MacAddress:
                    {
                        this.MacAddress = (string)entry.Value;
                    }
                    break;

                case XML_WebPagePort:
                    {
                        // The value must be a boxed double, as numeric values decoded from JSON
                        // usually are; a boxed int would throw InvalidCastException on unboxing. A
                        // value such as 8080.0 becomes 8080, and any fraction is truncated.
                        this.WebPagePort = (int)((double)entry.Value);
                    }
                    break;

                default:
                    {
                        base.FromHashtable(entry);
                    }
                    break;
            }
        }

        #endregion // Protected Methods

        #region Private Methods

        //-------------------------------------------------
        private void processReceivedMessage(ModbusCommand command)
        {
            const string mName = "::processReceivedMessage(BarixCommand)";
            
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TraceLevels.Ctors, className + mName);
            

            // Null commands, missing responses and error replies are all logged and skipped, so
            // none of them change the I/O table.
            if (command == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceLevels.Warning, className + mName + ": command == null");
                return;
            }

            if (command.Response == null)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceLevels.Warning, className + mName + ": command.Response == null");
                return;
            }

            // Error replies are only logged with the request message and the exception code; they
            // trigger no retry.
            if (command.Error == true)
            {
                string errmsg = className + mName + ": Error received in response to " + command.Message + " command: " + command.ExcepionCode;
                Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceLevels.Warning, errmsg);
                return;
            }

            // Every read case maps element i to I/O index StartAddress + i + 1. The loop runs over
            // the request's Count, so the response must hold at least that many values.
            int index = 0;
            switch (command.FunctionCode)
            {
                case 1: // read coils
                    {
                        ReadCoils read = command as ReadCoils;
                        ReadCoilsResponse readResponse = command.Response as ReadCoilsResponse;
                        while (index < read.Count)
                        {
                            // For example, a relay read starting at coil 0 stores coil 0 at index
                            // 1, coil 1 at index 2, and so on.
                            this.UpdateIo((index + read.StartAddress + 1), readResponse.Values[index]);
                            index++;
                        }
                    }
                    break;

                case 2: // read discrete inputs
                    {
                        ReadDiscreteInputs readInputs = command as ReadDiscreteInputs;
                        ReadDiscreteInputsResponse readResponse = command.Response as ReadDiscreteInputsResponse;
                        while (index < readInputs.Count)
                        {
                            this.UpdateIo(index + readInputs.StartAddress + 1, readResponse.Values[index]);
                            index++;
                        }
                    }
                    break;

                case 3: // read multiple holding registers
                    {
                        ReadMultipleHoldingRegisters readRegisters = command as ReadMultipleHoldingRegisters;
                        ReadMultipleHoldingRegistersResponse readResponse = command.Response as ReadMultipleHoldingRegistersResponse;
                        while (index < readRegisters.Count)
                        {
                            // Register values are cast to int before storing, so analog readings
                            // reach UpdateIo as plain integers.
                            this.UpdateIo(index + readRegisters.StartAddress + 1, (int)(readResponse.Values[index]));
                            index++;
                        }
						// Startup is marked complete only when a holding-register reply arrives,
						// and this happens on every such reply, not just the first.
						this.StartupComplete = true;
                    }
                    break;

                case 4: // read input registers
                    {
                        ReadInputRegisters readRegisters = command as ReadInputRegisters;
                        ReadInputRegistersResponse readResponse = command.Response as ReadInputRegistersResponse;
                        while (index < readRegisters.Count)
                        {
                            // For the startup read at address 59999, element 0 lands at index
                            // 60000.
                            this.UpdateIo(index + readRegisters.StartAddress + 1, (int)(readResponse.Values[index]));
                            index++;
                        }
                    }
                    break;
				case 5: // write single coil
					{
						WriteSingleCoilResponse response = command.Response as WriteSingleCoilResponse;
						// The write echo carries the coil address and value, and the same +1
						// offset is applied, so coil 2 updates index 3 and coil 100 updates index
						// 101.
						UpdateIo(response.Address + 1, response.Value);
					}
					break;

                default:
                    {
                        // Any other function code is logged and ignored, without touching the I/O
                        // table.
                        Debugging.TRACE_EVENT(TraceEventType.Warning, Debugging.TraceLevels.Warning, className + mName + ": unknown command");
                    }
                    break;
            }
        }
        #endregion // Private Methods

    }
}
