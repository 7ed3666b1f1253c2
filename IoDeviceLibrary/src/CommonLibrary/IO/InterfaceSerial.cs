/*
 * Wraps a System.IO.Ports.SerialPort behind the InterfacePort base so that a serial link can be
 * configured, opened, closed, written to, and saved or restored as XML or as a Hashtable. Each
 * property setter passes a changed setting on to the wrapped port. While the port is open, the
 * private set helpers close it, apply the value and reopen it, and a failed reopen is logged
 * rather than thrown. InitializeProperties creates the handlers, locks and port in a fixed order,
 * and OpenConnection and CloseConnection do the open and close steps. Two flags keep the RTS and
 * DTR choices across a close so that the next open can restore them. ParseXml and FromHashtable
 * send each known element name or key to its setter and hand every other name to the base class.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;

namespace CommonLibrary.IO
{
    /// <summary>
    /// Serial port interface class. It wraps the System.IO.Ports.SerialPort class.    
    /// Its primary additions is that it implements the IInterfaceSerial interface and provides XML I/O.</summary>
    [XmlRoot("InterfaceSerial"), System.Runtime.InteropServices.ComVisible(false)]
    public class InterfaceSerial : InterfacePort, IInterfaceSerial
    {
        #region Private, protected, internal members

        /// <summary>Class name for debugging</summary>
        private const string className = "InterfaceSerial";
        /// <summary>
        /// Used by InitializeProperties only when Description is null or empty, so a description
        /// set before that point is kept.
        /// </summary>
        private const string DEFAULT_DESCRIPTION = "generic serial port";

        /// <summary>
        /// InitializeProperties applies the 9000 ms value through ConnectTimeout, which also copies
        /// it into the port's ReadTimeout and WriteTimeout.
        /// </summary>
        public const int DEFAULT_TIMEOUT = 9000; 	        // Overall connect/sendReceive timeout. 
        public const int DEFAULT_READ_TIMEOUT = 3000; 	        // Default mSs after last Rx character to declare response complete.  
        public const int DEFAULT_WRITE_TIMEOUT = 3000; 	        // Default mSs to wait for Tx to complete for Tx buffer to clear. 
        public const int DEFAULT_SEND_BUFFER_SIZE = 1024; 	    // Default max send size in bytes. 
        /// <summary>
        /// The baud rate and data bits defaults are the values a newly created SerialPort already
        /// has, so the matching assignments in InitializeProperties find no difference and raise no
        /// PropertyChanged.
        /// </summary>
        public const int DEFAULT_BAUD_RATE = 9600;
        public const int DEFAULT_DATA_BITS = 8;
        public const Handshake DEFAULT_HANDSHAKE = Handshake.None;
        public const Parity DEFAULT_PARITY = Parity.None;
        public const StopBits DEFAULT_STOP_BITS = StopBits.One;

        // PortName, BaudRate, Parity, DataBits, StopBits
        private const string XML_BaudRate = "BaudRate";
        /// <summary>
        /// These strings are used as XML element names, as Hashtable keys and as the names passed
        /// to OnPropertyChanged, so renaming one changes the saved format and what listeners
        /// receive.
        /// </summary>
        private const string XML_ConnectTimeout = "ConnectTimeout";
        private const string XML_DataBits = "DataBits";
        private const string XML_Handshake = "Handshake";
        private const string XML_Parity = "Parity";
        private const string XML_PortName = "PortName";
        private const string XML_StopBits = "StopBits";

        /// <summary>
        /// CloseConnection copies the live pin states into these flags before it lowers the pins.
        /// OpenConnection sets a pin back to true before opening when its flag is set.
        /// </summary>
        private bool rtsWasEnabled;
        private bool dtrWasEnabled;
        /// <summary>
        /// Backing field of the SerialPort property; replace it only through that property so the
        /// event handlers move with it. It is null after Dispose, and from then on the getters log
        /// and return their fallback values.
        /// </summary>
        private SerialPort serialPort;

        /// <summary>Receive lock object.</summary>
        protected object ReceiveLock;

        /// <summary>Send lock object.</summary>
        protected object SendLock;

        /// <summary>Delegate to connect to serialPort ErrorReceived event.</summary>
        private SerialErrorReceivedEventHandler serialErrorReceivedEventHandler;

        /// <summary>Delegate to connect to serialPort PinChanged event.</summary>
        private SerialPinChangedEventHandler serialPinChangedEventHandler;
        
        #endregion

        #region Public Member Events

        /// <summary>Hook up to serialPort ErrorReceived event.</summary>
        public event SerialErrorReceivedEventHandler ErrorReceived;

        /// <summary>
        /// Hook up to serialPort PinChanged event.        
        /// Only use Rts and/or DtrEnable to trigger pin changed events. 
        /// Only USB devices, or rather USB to serial interfaces appear to fire pin change events.
        /// This event only triggers when pins explicitly change, not when connecting/disconnecting.
        /// </summary>
        public event SerialPinChangedEventHandler PinChanged;

        #endregion

        #region Member Properties

        /// <summary>Enable access to the serialPort object directly to access its inherent properties directly.</summary>
        [XmlIgnore]
        protected SerialPort SerialPort
        {
            // Reads the field directly. It is null before InitializeProperties has created the
            // port and after Dispose.
            get { return this.serialPort; }
            // Assignment goes through setSerialPort, which refuses while the port is open and
            // disposes the port being replaced.
            set { this.setSerialPort(value); }
        }

        /// <summary>The serial port's baud rate setting.</summary>
        [XmlElement(XML_BaudRate, IsNullable = false)]
        public virtual int BaudRate
        {
            // Returns -1 when there is no port, so a missing port can be told apart from a real
            // rate; WriteXml and ToString print that same -1 in that state.
            get
            {
                int result = -1;
                if (SerialPort == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)InterfaceTraceCEC.CONFIG, 
                        $"{className}::BaudRate.get: {nameof(SerialPort)} == null");
                    return result;
                }
                result = SerialPort.BaudRate;
                return result;
            }
            // An equal value is skipped, so PropertyChanged fires only on a real change. A rate
            // the port rejects, such as 0 or a negative number, throws out of setBaudRate before
            // the event is raised.
            set
            {
                if (SerialPort == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)InterfaceTraceCEC.CONFIG, 
                        $"{className}::BaudRate.set: {nameof(SerialPort)} == null");
                }
                // ignore redundant setting
                else if (SerialPort.BaudRate == value) { }
                else
                {                    
                    // While the port is open this closes it, applies the rate and reopens it. A
                    // failed reopen is only logged, so the port can be left closed with the new
                    // rate, and the event still fires.
                    setBaudRate(value);
                    // saved as a member but set in serialPort
                    OnPropertyChanged(XML_BaudRate);
                }
            }
        }

        /// <summary>The serial port connection state.</summary>
        [XmlIgnore]
        public override bool Connected
        {
            // False both when no port object exists and when the object exists but is closed.
            get
            {
                if (SerialPort == null)
                {
                    return false;
                }
                return serialPort.IsOpen;
            }
        }

        /// <summary>Serial port read/write connect timeout. 
        /// This value is the timeout for opening the port connection and read/write socket operations.
        /// The "Connect" time is determined by socket read/write operations not just the port/socket opening.</summary>
        private int connectTimeout;

        /// <summary>
        /// The timeout is kept in its own field instead of being read back from the port, so its
        /// value survives while no port exists.
        /// </summary>
        [XmlElement(XML_ConnectTimeout, IsNullable = false)]
        public virtual int ConnectTimeout
        {
            get { return this.connectTimeout; }
            // The value goes into both port timeouts before the equality check, even when it has
            // not changed. A value the port refuses throws there, the exception is swallowed, and
            // the field is still updated. Example: from a starting 0, assigning 9000 sets both
            // timeouts to 9000 ms and raises PropertyChanged; assigning 9000 again only rewrites
            // the timeouts.
            set
            {
                try
                {
                    // Set the timeouts for Read/Write calls, ignoring exceptions 
                    if (SerialPort != null)
                    {
                        SerialPort.WriteTimeout = value;
                        SerialPort.ReadTimeout = value;
                    }
                }
                catch (Exception) { }
                // ignore redundant setting
                if (this.connectTimeout == value) { }
                else
                {
                    this.connectTimeout = value;
                    OnPropertyChanged(XML_ConnectTimeout);
                }
            }
        }

        /// <summary>The serial port's DataBits setting.</summary>
        [XmlElement(XML_DataBits, IsNullable = false)]
        public virtual int DataBits
        {
            // Returns -1 when there is no port, the same way BaudRate does.
            get
            {
                int result = -1;
                if (SerialPort == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)InterfaceTraceCEC.CONFIG, 
                        $"{className}::DataBits.get: {nameof(SerialPort)} == null");
                    return result;
                }
                result = SerialPort.DataBits;
                return result;
            }
            // Follows the same pattern as BaudRate: skip when equal, otherwise call setDataBits
            // and then raise PropertyChanged. SerialPort accepts only 5 to 8 data bits and throws
            // for any other count before the event is raised.
            set
            {
                if (SerialPort == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)InterfaceTraceCEC.CONFIG, 
                        $"{className}::DataBits.set: {nameof(SerialPort)} == null");
                }
                // ignore redundant setting
                else if (SerialPort.DataBits == value) { }
                else
                {                    
                    setDataBits(value);
                    OnPropertyChanged(XML_DataBits);
                }
            }
        }

        /// <summary>The serial port Handshake setting.</summary>
        [XmlElement(XML_Handshake, IsNullable = false)]
        public virtual Handshake Handshake
        {
            // Handshake.None is also the missing-port result, so from the outside it cannot be
            // told apart from a real None setting.
            get
            {
                Handshake result = Handshake.None;
                if (SerialPort == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)InterfaceTraceCEC.CONFIG, 
                        $"{className}::Handshake.get: {nameof(SerialPort)} == null");
                    return result;
                }
                result = SerialPort.Handshake;
                return result;
            }
            // A value outside the Handshake enumeration throws from the port's own setter inside
            // setHandshake, and no event is raised.
            set
            {
                if (SerialPort == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)InterfaceTraceCEC.CONFIG, 
                        $"{className}::Handshake.set: {nameof(SerialPort)} == null");
                }
                // ignore redundant setting
                else if (SerialPort.Handshake == value) { }
                else
                {                    
                    setHandshake(value);
                    OnPropertyChanged(XML_Handshake);
                }
            }
        }

        /// <summary>The serial port's Parity setting.</summary>
        [XmlElement(XML_Parity, IsNullable = false)]
        public virtual Parity Parity
        {
            // Parity.None is also the missing-port fallback, so it looks the same as a real
            // no-parity setting.
            get
            {
                Parity result = Parity.None;
                if (SerialPort == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)InterfaceTraceCEC.CONFIG, 
                        $"{className}::Parity.get: {nameof(SerialPort)} == null");
                    return result;
                }
                result = SerialPort.Parity;
                return result;
            }
            set
            {
                if (SerialPort == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)InterfaceTraceCEC.CONFIG, 
                        $"{className}::Parity.set: {nameof(SerialPort)} == null");
                }
                // ignore redundant setting
                else if (SerialPort.Parity == value) { }
                else
                {                    
                    setParity(value);
                    OnPropertyChanged(XML_Parity);
                }
            }
        }

        /// <summary>The serial port name.</summary>
        [XmlElement(XML_PortName, IsNullable = false)]
        public virtual string PortName
        {
            // Returns an empty string when there is no port. OpenConnection treats an empty name
            // as invalid, so a port in that state cannot be opened.
            get
            {
                string result = string.Empty;
                if (SerialPort == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)InterfaceTraceCEC.CONFIG, 
                        $"{className}::PortName.get: {nameof(SerialPort)} == null");
                    return result;
                }
                result = SerialPort.PortName;
                return result;
            }
            // This setter tests inequality directly instead of using an empty branch. Because
            // setPortName logs instead of throwing, PropertyChanged is raised even when the port
            // refused the new name and kept its old one.
            set
            {
                if (SerialPort == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)InterfaceTraceCEC.CONFIG, 
                        $"{className}::PortName.set: {nameof(SerialPort)} == null");
                }
                else if (SerialPort.PortName != value)
                {                    
                    setPortName(value);
                    OnPropertyChanged(XML_PortName);
                }
            }
        }

        /// <summary>The serial port's StopBits setting.</summary>
        [XmlElement(XML_StopBits, IsNullable = false)]
        public virtual StopBits StopBits
        {
            // Returns StopBits.None when there is no port. SerialPort never accepts StopBits.None
            // as a setting, so this value cannot come from a real port.
            get
            {
                StopBits result = StopBits.None;
                if (SerialPort == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)InterfaceTraceCEC.CONFIG, 
                        $"{className}::StopBits.get: {nameof(SerialPort)} == null");
                    return result;
                }
                result = SerialPort.StopBits;
                return result;
            }
            set
            {
                if (SerialPort == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)InterfaceTraceCEC.CONFIG, 
                        $"{className}::StopBits.set: {nameof(SerialPort)} == null");
                }
                // ignore redundant setting
                else if (SerialPort.StopBits == value) { }
                else
                {                    
                    setStopBits(value);
                    OnPropertyChanged(XML_StopBits);
                }
            }
        }

        /// <summary>Get/set the serial port DtrEnable input pin control</summary>
        [XmlIgnore]
        public virtual bool DtrEnable
        {
            get
            {
                bool result = false;
                if (SerialPort == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)InterfaceTraceCEC.CONFIG, 
                        $"{className}::DtrEnable.get: {nameof(SerialPort)} == null");
                    return result;
                }
                result = SerialPort.DtrEnable;
                return result;
            }
            // When the value changes, the flag is updated along with the pin, so that after a
            // close the next OpenConnection applies this choice again. The pin value is stored
            // even while the port is closed.
            set
            {
                if (SerialPort == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)InterfaceTraceCEC.CONFIG, 
                        $"{className}::DtrEnable.set: {nameof(SerialPort)} == null");
                }
                // ignore redundant setting
                else if (SerialPort.DtrEnable == value) { }
                else
                {
                    // If the port refuses the pin assignment, the flag has already been changed at
                    // this point while the pin has not.
                    dtrWasEnabled = value;
                    SerialPort.DtrEnable = value;
                    OnPropertyChanged(nameof(DtrEnable));
                }
            }
        }

        /// <summary>Get/set the serial port RtsEnable Request To Send pin control.</summary>
        [XmlIgnore]
        public bool RtsEnable
        {
            get
            {
                bool result = false;
                if (SerialPort == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)InterfaceTraceCEC.CONFIG, 
                        $"{className}::RtsEnable.get: {nameof(SerialPort)} == null");
                    return result;
                }
                result = SerialPort.RtsEnable;
                return result;
            }
            // Works the same way as DtrEnable. While Handshake is RequestToSend or
            // RequestToSendXOnXOff the port throws on this assignment, and by then rtsWasEnabled
            // already holds the new value.
            set
            {
                if (SerialPort == null)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Error, (int)InterfaceTraceCEC.CONFIG, 
                        $"{className}::RtsEnable.set: {nameof(SerialPort)} == null");
                }
                // ignore redundant setting
                else if (SerialPort.RtsEnable == value) { }
                else
                {
                    rtsWasEnabled = value;
                    SerialPort.RtsEnable = value;
                    OnPropertyChanged(nameof(RtsEnable));
                }
            }
        }

        #endregion 

        #region Member Functions

        /// <summary>Constructor</summary>
        public InterfaceSerial()
            : base()
        {
            // Only logs. No field value is set in this body; the defaults come from
            // InitializeProperties.
            string logHeader = "::InterfaceSerial()";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + logHeader);
        }

        /// <summary>Interface cloning constructor</summary>
        /// <param name="interfaceSerial">The interface to copy the settings from.</param>
        public InterfaceSerial(IInterfaceSerial interfaceSerial)
            : base(interfaceSerial)
        {
            // Each copy goes through the property setters. A value the port already has raises no
            // PropertyChanged, a missing port makes each copy log an error instead of failing, and
            // every changed value would reopen an open port.
            string logHeader = "::InterfaceSerial(IInterfaceSerial)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + logHeader);
            this.BaudRate = interfaceSerial.BaudRate;
            this.ConnectTimeout = interfaceSerial.ConnectTimeout;
            this.DataBits = interfaceSerial.DataBits;
            this.Description = interfaceSerial.Description;
            this.Handshake = interfaceSerial.Handshake;
            this.Parity = interfaceSerial.Parity;
            this.PortName = interfaceSerial.PortName;
            this.StopBits = interfaceSerial.StopBits;
        }

        /// <summary>Set the port object and call overloaded Connect method.</summary>
        /// <param name="portName">The port's name as a string.</param>
        /// <param name="baudRate">The port's baudrate as an int</param>
        public virtual void Connect(string portName, int baudRate)
        {
            // Both arguments are checked before the port is touched, so a bad name or a rate of 0
            // or less throws and leaves the current settings unchanged.
            string logHeader = "::Connect(String, int)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + logHeader);
            if (string.IsNullOrEmpty(portName))
            {
                throw new ArgumentNullException("Null or empty portName");
            }
            if (baudRate <= 0)
            {
                throw new ArgumentOutOfRangeException($"Invalid {nameof(baudRate)}: {baudRate}");
            }            
            // Because these assignments use the properties, an open port would be closed and
            // reopened by the setters before Connect runs.
            PortName = portName;
            BaudRate = baudRate;
            this.Connect();
        }

        /// <summary>Reconnect the serial port.</summary>
        public override void Reconnect()
        {
            // Closes with a reason that names this method, forces a garbage collection and opens
            // again. OpenConnection throws InvalidOperationException on a port that is already
            // open, so the close has to come first.
            string logHeader = "::Reconnect";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + logHeader);
            Close(className + logHeader);
            GC.Collect();
            Connect();
        }
 
        /// <summary>Dispose/deconstructor </summary>
        public override void Dispose()
        {
            // The Disposed check makes a second call do nothing. After base.Dispose the port is
            // disposed and the property is set to null, which goes through setSerialPort and
            // detaches the event handlers; later getters return their fallbacks.
            string logHeader = "::Dispose";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + logHeader);
            if (this.Disposed) { }
            else
            {
                base.Dispose();
                
                if (SerialPort != null)
                {
                    SerialPort.Dispose();
                    SerialPort = null;
                }
            }
        }
        
        /// <summary>Write to the port.</summary>
        public override int Write(byte[] buffer, int offset,  int count)
        {
            // SendLock serializes concurrent Write calls on the same object. The method returns
            // count when SerialPort.Write returns and 0 when it throws, so it never reports a
            // partial count: Write(buf, 2, 5) returns 5 or 0. Exceptions, for example a
            // TimeoutException after WriteTimeout or an InvalidOperationException on a closed
            // port, are logged and not rethrown.
            string logHeader = "::Write";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + logHeader);
            lock (SendLock)        
            {                                               
                int result = count;                                             
                try                                         
                {                                           
                    SerialPort.Write(buffer, offset, count);   
                }                                           
                catch (Exception ex)                               
                {
                    result = 0;
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)CommonTraceCEC.ERROR,
                        className + logHeader + ": " + ex.ToString());
                }
                return result;                              
            } 
        }

        /// <summary>ToString object implementation</summary>
        public override string ToString()
        {
            // Builds "name (baud,data bits,parity letter,stop bits number,handshake number)". COM1
            // at 9600 baud with 8 data bits, Parity.None, StopBits.One and Handshake.None gives
            // "COM1 (9600,8,N,1,0)". Each Parity name starts with a different letter, so one
            // letter is enough. Without a port the fallbacks give " (-1,-1,N,0,0)".
            string logHeader = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + logHeader);
            return PortName               + " (" + 
               BaudRate.ToString()     + "," + 
               DataBits.ToString()     + "," + 
               Parity.ToString()[0]    + "," + 
               ((int)StopBits).ToString()   + "," + 
               ((int)Handshake).ToString()  + ")";
        }

        /// <summary>Writes the start element and then descendant elements/text and then the end element.</summary>
        public override void WriteXml(XmlWriter writer)
        {
            // The base elements are written first, then these seven in a fixed order. Enums are
            // written by name, which ParseXml reads back with Enum.Parse. Without a port, PortName
            // returns an empty string, so the PortName.ToString() call still has a string to work
            // on.
            string logHeader = "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + logHeader);
            base.WriteXml(writer);
            WriteString(writer, XML_BaudRate,       BaudRate.ToString());                     
            WriteString(writer, XML_ConnectTimeout, ConnectTimeout.ToString());
            WriteString(writer, XML_DataBits,       DataBits.ToString());
            WriteString(writer, XML_Handshake,      Handshake.ToString());
            WriteString(writer, XML_Parity,         Parity.ToString());
            WriteString(writer, XML_PortName,       PortName.ToString());
            WriteString(writer, XML_StopBits,       StopBits.ToString());
        }
        #endregion 

        #region Protected overridable methods
        
        /// <summary>Initialized object properties on construction.</summary>
        protected override void InitializeProperties()
        {
            // The order of steps matters: description, base setup, handlers, locks, pin flags,
            // then the port, and only after that the settings that are written into the port.
            string logHeader = "::InitializeProperties";            
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + logHeader);

            // Only a null or empty description is replaced, so one that is already present
            // survives.
            if (string.IsNullOrEmpty(Description))
            {
                Description = DEFAULT_DESCRIPTION;
            }

            base.InitializeProperties();

            // events and delegates
            serialErrorReceivedEventHandler = new SerialErrorReceivedEventHandler(serialPort_ErrorReceived);
            // Both handlers have to exist before SerialPort is assigned below, because
            // setSerialPort subscribes them at that moment. Adding a null delegate subscribes
            // nothing, so creating them later would leave the port's events unforwarded.
            serialPinChangedEventHandler = new SerialPinChangedEventHandler(serialPort_PinChanged);
            // Write locks on SendLock, and locking on a null reference throws, so the locks are
            // created here before any write can happen.
            this.ReceiveLock = new object();
            this.SendLock = new object();      
            // Both pin flags start false, so the first OpenConnection leaves RTS and DTR as the
            // new port holds them.
            this.rtsWasEnabled = false;
            this.dtrWasEnabled = false;
                        
            // The new port goes through setSerialPort, which hooks up the handlers. It starts
            // closed, so the setters that follow write straight into it without reopening
            // anything.
            SerialPort = new SerialPort();
            // A new SerialPort already holds 9600 baud, 8 data bits, no handshake, no parity and
            // one stop bit, so these assignments match and raise no PropertyChanged.
            // ConnectTimeout moves from its starting 0 to 9000, so it does raise PropertyChanged
            // and also sets both port timeouts.
            BaudRate = DEFAULT_BAUD_RATE;
            ConnectTimeout = DEFAULT_TIMEOUT;
            DataBits = DEFAULT_DATA_BITS;
            Handshake = Handshake.None;
            Parity = Parity.None;             
            StopBits = StopBits.One;
            // Set to className, the same text as this class's XmlRoot name.
            ReadXmlEndElementName = className;   
        }

        /// <summary>Called by base.Connect to open the connection.</summary>
        protected override void OpenConnection()
        {
            // The checks run in this order: name, rate, disposed, already open. Each one throws
            // before anything on the port changes, so a failed check leaves the timeouts and pins
            // as they were.
            string logHeader = "::OpenConnection";            
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + logHeader);

            if (string.IsNullOrEmpty(PortName))
            {
                throw new ArgumentNullException("Invalid PortName");
            }
            if (BaudRate <= 0)
            {
                throw new ArgumentOutOfRangeException($"Invalid {nameof(BaudRate)}: {BaudRate}");
            }
            string warmingMessage;
            if (Disposed)
            {
                warmingMessage = "Object was previously disposed.";
                throw new ObjectDisposedException(warmingMessage);                
            }
            if (Connected)
            {
                warmingMessage = $"Connect cannot be called when serial port is open. Call {nameof(Reconnect)}().";
                throw new InvalidOperationException(warmingMessage);
            }

            // A timeout of zero or less is only logged, and the port keeps the read and write
            // timeouts it already had.
            if (ConnectTimeout <= 0)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)CommonTraceCEC.ERROR,
                    $"{className}{logHeader}: {nameof(ConnectTimeout)} invalid: {ConnectTimeout}");
            }
            else
            {
                SerialPort.WriteTimeout = ConnectTimeout;
                SerialPort.ReadTimeout = ConnectTimeout;
            }

            // Only a true flag is applied. A false flag leaves the pin as it is, and after
            // CloseConnection that pin is already false.
            if (this.rtsWasEnabled)
            {
                SerialPort.RtsEnable = this.rtsWasEnabled;
            }
            if (this.dtrWasEnabled)
            {
                SerialPort.DtrEnable = this.dtrWasEnabled;
            }

            // this can block (start a worker thread)
            SerialPort.Open();
            // Exceptions from Open pass out of this method unchanged; this branch handles an Open
            // that returned with the port still closed. The reason shows the timeout in seconds
            // with two decimals, so 9000 ms appears as "9.00".
            if (!SerialPort.IsOpen)
            {
                float ctTime = ((float)ConnectTimeout / 1000.0f);
                string reason = $"The connection attempt failed because the connected party did not properly respond after {ctTime.ToString("f02")} seconds.";
                
                // CloseConnection runs before the TimeoutException is thrown, and the exception
                // message names the port that failed.
                CloseConnection(reason);

                warmingMessage = $"Failed to create a serial connection to {PortName}. {reason}";
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)CommonTraceCEC.ERROR, 
                    className + logHeader + ": " + warmingMessage);
                throw new TimeoutException(warmingMessage);
            }
            warmingMessage = $": Successfully created a serial connection to {PortName}. ";
            Debugging.TRACE_EVENT(TraceEventType.Information, (int)InterfaceTraceCEC.CONNECT, 
                className + logHeader + warmingMessage);            
        }

        /// <summary>Close the serial port connection</summary>
        /// <remarks>Called by base.Disconnect to shutdown the connection.</remarks>
        protected override void CloseConnection(string reason)
        {
            // Does nothing after Dispose or when the port is not open, so a second call returns
            // without action.
            string logHeader = "::CloseConnection";            
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + logHeader);

            if (Disposed) { }
            else if (Connected)
            {
                // The live pin states are saved before both pins are lowered, so a later
                // OpenConnection can raise the same pins again. The pins go low while the port is
                // still open.
                this.rtsWasEnabled = SerialPort.RtsEnable;
                this.dtrWasEnabled = SerialPort.DtrEnable;
                SerialPort.RtsEnable = false;
                SerialPort.DtrEnable = false;

                // Unsent output and unread input are discarded, not flushed, so any data still in
                // the buffers at close time is lost. Close follows after a 10 ms pause.
                SerialPort.DiscardInBuffer();
                SerialPort.DiscardOutBuffer();
                Thread.Sleep(10);

                SerialPort.Close();
                string info = $": Closed the serial port connection at {PortName}";
                Debugging.TRACE_EVENT(TraceEventType.Stop, (int) InterfaceTraceCEC.SERIAL_CLOSE, 
                    className + logHeader + info);
            }
        }

        /// <summary>Fires the SerialPort ErrorReceived event.</summary>
        protected virtual void OnErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
            // Reached from serialPort_ErrorReceived. SerialPort raises this event on a secondary
            // thread, so subscribers run on that thread. The sender passed on is the SerialPort
            // object, not this wrapper. An override here sees the event before any subscriber
            // does.
            string logHeader = "::OnErrorReceived";            
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, 
                className + logHeader + ": " + e.ToString());
            if (ErrorReceived != null)
            {
                ErrorReceived(sender, e);
            }
        }

        /// <summary>Fires the SerialPort PinChanged event.</summary>
        protected virtual void OnPinChanged(object sender, SerialPinChangedEventArgs e)
        {
            // Like OnErrorReceived, this runs on the port's event thread and passes the SerialPort
            // itself as sender.
            string logHeader = "::OnPinChanged";            
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, 
                className + logHeader + ": " + e.ToString());
            if (PinChanged != null)
            {
                PinChanged(sender, e);
            }
        }

        /// <summary>Check for valid port connection that can send/receive data.</summary>
        protected override void AssertConnection()
        {
            // Turns both a missing port and a closed port into an IOException; only the message
            // tells the two cases apart.
            string logHeader = "::AssertConnection";            
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + logHeader);
            
            if(SerialPort == null)
            {
                throw new IOException("Serial port null");
            }                        
            if (!SerialPort.IsOpen)
            {
                throw new IOException("Serial port closed.");
            }
        }
        #endregion

        #region XML I/O Methods

        /// <summary>Parse InterfaceSerial xml data from the reader.</summary>
        protected override void ParseXml(XmlReader reader)
        {
            // Dispatches on reader.Name. Each known element is read with GetXmlText, applied
            // through its setter, and the method returns, so the base class only sees names that
            // are not matched here. Setters run in the order the elements arrive, so an open port
            // would be reopened once for each changed setting.
            string logHeader = "::ParseXml";            
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + logHeader);
            
            string text = string.Empty;
            string name = reader.Name;
            switch (name)
            {
                // Int32.Parse throws FormatException on text that is not a whole number, for
                // example "9600.0", and the property keeps its old value.
                case XML_BaudRate:
                    text = GetXmlText(reader);
                    BaudRate = Int32.Parse(text);                    
                    Debugging.TRACE_EVENT(TraceEventType.Information, (int)CommonTraceCEC.CONFIG,
                        className + logHeader + ": " + reader.Name + ": " + text);
                    return;                
                case XML_ConnectTimeout:
                    text = GetXmlText(reader);
                    ConnectTimeout = Int32.Parse(text);                    
                    Debugging.TRACE_EVENT(TraceEventType.Information, (int)CommonTraceCEC.CONFIG,
                        className + logHeader + ": " + reader.Name + ":" + text);
                    return;
                case XML_DataBits:
                    text = GetXmlText(reader);
                    DataBits = Int32.Parse(text);                    
                    return;                                       
                // Enum.Parse accepts a member name such as "RequestToSend" or a number string such
                // as "2". Names are matched case-sensitively, and any other text throws
                // ArgumentException.
                case XML_Handshake:
                    text = GetXmlText(reader);
                    Handshake = (Handshake)Enum.Parse(typeof(Handshake), text);                    
                    Debugging.TRACE_EVENT(TraceEventType.Information, (int)CommonTraceCEC.CONFIG,
                        className + logHeader + ": " + reader.Name + " " + text);
                    return;
                case XML_Parity:
                    text = GetXmlText(reader);
                    Parity = (Parity)Enum.Parse(typeof(Parity), text);                    
                    Debugging.TRACE_EVENT(TraceEventType.Information, (int)CommonTraceCEC.CONFIG,
                        className + logHeader + ": " + reader.Name + " " + text);
                    return;
                // The text is used without parsing. An empty element gives an empty name, which
                // setPortName passes on to the port.
                case XML_PortName:
                    PortName = GetXmlText(reader);                    
                    Debugging.TRACE_EVENT(TraceEventType.Information, (int)CommonTraceCEC.CONFIG,
                        className + logHeader + ": " + reader.Name + " " + PortName);
                    return;
                case XML_StopBits:
                    text = GetXmlText(reader);
                    StopBits = (StopBits)Enum.Parse(typeof(StopBits), text);                    
                    Debugging.TRACE_EVENT(TraceEventType.Information, (int)CommonTraceCEC.CONFIG,
                        className + logHeader + ": " + reader.Name + " " + text);
                    return;
            }

            base.ParseXml(reader);
        }

        /// <summary>Adds InterfaceSerial member data to the Hashtable.</summary>
        protected override void ToHashtable(Hashtable hashtable)
        {
            // These entries are added after the base entries. Hashtable.Add throws
            // ArgumentException when a key is already present, so the base keys must not reuse
            // these names. Enums are added as their int values, for example StopBits.One as 1.
            string logHeader = "::ToHashtable";            
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + logHeader);
            
            base.ToHashtable(hashtable);
            hashtable.Add(XML_BaudRate,       BaudRate);
            hashtable.Add(XML_ConnectTimeout, ConnectTimeout);
            hashtable.Add(XML_DataBits,       DataBits);            
            hashtable.Add(XML_Handshake,      (int)Handshake);
            hashtable.Add(XML_Parity,         (int)Parity);
            hashtable.Add(XML_PortName,       PortName);
            hashtable.Add(XML_StopBits,       (int)StopBits);
        }

        /// <summary>Restores the InterfaceSerial member data from the Hashtable.</summary>
        protected override void FromHashtable(DictionaryEntry entry)
        {
            // Called once per entry. The numeric and enum entries are unboxed as double before
            // being converted to int, so each of those entries must hold a boxed double; a boxed
            // int throws InvalidCastException. Example: 9600.0 becomes 9600, and 8.9 would be
            // truncated to 8.
            string logHeader = "::FromHashtable";            
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + logHeader);
            
            string name = (string)entry.Key;
            switch (name)
            {                    
                case XML_BaudRate:
                    BaudRate = (int)((double)entry.Value);
                    return;                
                case XML_ConnectTimeout:
                    ConnectTimeout = (int)((double)entry.Value);
                    return;
                case XML_DataBits:
                    DataBits = (int)((double)entry.Value);
                    return;                    
                case XML_Handshake:
                    // Enums are stored as their numbers, as ToHashtable adds them, and read back
                    // through these casts.
                    Handshake = (Handshake)(int)((double)entry.Value);
                    return;
                case XML_Parity:
                    Parity = (Parity)(int)((double)entry.Value);
                    return;
                // The port name must be stored as a string; any other type throws
                // InvalidCastException.
                case XML_PortName:
                    PortName = (string)entry.Value;
                    return;
                case XML_StopBits:
                    StopBits = (StopBits)(int)((double)entry.Value);
                    return;
            }
            // Keys that are not handled above are passed to the base class.
            base.FromHashtable(entry);
        }
        #endregion XML I/O Methods


        /// <summary>Replace the wrapped serial port object and move the event handlers to it.</summary>
        private void setSerialPort(SerialPort value)
        {
            // Refuses to swap ports while the current one is open. The old port is unhooked and
            // disposed before the new one is stored, so it stops forwarding events. Passing null
            // leaves no port, and every getter then returns its fallback.
            string logHeader = "::setSerialPort";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, 
                className + logHeader + ": " + value);

            if (Connected)
            {
                throw new InvalidOperationException($"Serial port object cannot be changed when connected. Call Close() first.");
            }
            if (this.serialPort != null)
            {
                serialPort.ErrorReceived -= serialErrorReceivedEventHandler;
                serialPort.PinChanged -= serialPinChangedEventHandler;
                this.serialPort.Dispose();
                this.serialPort = null;
            }
            this.serialPort = value;
            // Subscribes the handlers that InitializeProperties created; before those exist, this
            // adds nothing.
            if (this.serialPort != null)
            {
                serialPort.ErrorReceived += serialErrorReceivedEventHandler;
                serialPort.PinChanged += serialPinChangedEventHandler;
            }
        }
        
        /// <summary>Set the port's baudrate based on the provided value,</summary>
        private void setBaudRate(int value)
        {
            // On a closed port the rate is assigned directly, and a rate the port rejects throws
            // to the caller. On an open port the helper closes, assigns and reopens. The
            // assignment is outside the try, so a rejected rate throws and leaves the port closed,
            // while a failed reopen is only logged with the old and new rates. Reading oldRate
            // after Close still gives the previous rate, because closing does not change it.
            string logHeader = "::setBaudRate";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, 
                className + logHeader + ": " + value);
            if (Connected)
            {
                Close("Closing to set serial port .");
                int oldRate = SerialPort.BaudRate;
                SerialPort.BaudRate = value;
                try
                {
                    Connect();
                }
                catch(Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)CommonTraceCEC.ERROR,
                        className + logHeader + ": Failed to connect to new serial port with the following baud rate: "
                        + value + ", old value: " + oldRate + ", because " + ex.ToString());
                }
            }
            else
            {
                SerialPort.BaudRate = value;
            }
        }

        /// <summary>Set the port's databits based on the provided value,</summary>
        private void setDataBits(int value)
        {
            // Uses the same close, assign and reopen sequence as setBaudRate, with the same
            // outcomes. A count outside 5 to 8 throws from the assignment.
            string logHeader = "::setDataBits";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, 
                className + logHeader + ": " + value);
            if (Connected)
            {
                Close("Closing to set serial port data bits.");
                int oldDataBits = SerialPort.DataBits;
                SerialPort.DataBits = value;
                try
                {
                    Connect();
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)CommonTraceCEC.ERROR,
                        className + logHeader + ": Failed to connect to new serial port with the following data bits: "
                        + value + ", old value: " + oldDataBits + ", because " + ex.ToString());
                }
            }
            else
            {
                SerialPort.DataBits = value;
            }
        }

        /// <summary>Set the port's handshake based on the provided value,</summary>
        private void setHandshake(Handshake value)
        {
            // Uses the same sequence as setBaudRate. The old and new handshakes appear in the log
            // only when the reopen fails.
            string logHeader = "::setHandshake";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, 
                className + logHeader + ": " + value);
            if (Connected)
            {
                Close("Closing to set serial port handshake.");
                Handshake oldHandshake = SerialPort.Handshake;
                SerialPort.Handshake = value;
                try
                {
                    Connect();
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)CommonTraceCEC.ERROR,
                        className + logHeader + ": Failed to connect to new serial port with the following hand shaking: "
                        + value + ", old value: " + oldHandshake.ToString() + ", because " + ex.ToString());
                }
            }
            else
            {
                SerialPort.Handshake = value;
            }
        }

        /// <summary>Set the port's parity based on the provided value,</summary>
        private void setParity(Parity value)
        {
            // Uses the same sequence as setBaudRate; a value outside the Parity enumeration throws
            // from the assignment.
            string logHeader = "::setParity";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, 
                className + logHeader + ": " + value);
            if (Connected)
            {
                Close("Closing to set serial port parity.");
                Parity oldParity = SerialPort.Parity;
                SerialPort.Parity = value;
                try
                {
                    Connect();
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)CommonTraceCEC.ERROR,
                        className + logHeader + ": Failed to connect to new serial port with the following parity: "
                        + value + ", old value: " + oldParity.ToString() + ", because " + ex.ToString());
                }
            }
            else
            {
                SerialPort.Parity = value;
            }
        }

        /// <summary>Set the port's name based on the provided string value,
        /// taking care of opening and closing the port when necessary.</summary>
        private void setPortName(string value)
        {
            // Unlike the other helpers, the whole sequence is inside the try, so any failure,
            // including an invalid name or a failed reopen, is logged and not thrown. SerialPort
            // refuses a new name while it is open, so the close has to happen before the
            // assignment. If the assignment throws, the port stays closed and keeps its old name.
            string logHeader = "::setPortName";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG,
             className + logHeader + ": " + value);

            string oldPortName = string.Empty;
            try
            {
                oldPortName = SerialPort.PortName;
                if (Connected)
                {
                    Close("Closing to set serial port name.");
                    SerialPort.PortName = value;
                    Connect();
                }
                else
                {
                    SerialPort.PortName = value;
                }                
            }
            catch (Exception ex)
            {
                Debugging.TRACE_EVENT(TraceEventType.Warning, (int)CommonTraceCEC.ERROR,
                  className + logHeader + ": Failed to connect to new serial port with the following port name: "
                  + value + ", old value: " + oldPortName.ToString() + ", because " + ex.ToString());
            }
        }

        /// <summary>Set the port's stop bits based on the provided value,</summary>
        private void setStopBits(StopBits value)
        {
            // Uses the same sequence as setBaudRate. StopBits.None is refused by the port and
            // throws from the assignment.
            string logHeader = "::setStopBits";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, 
                className + logHeader + ": " + value);
            if (Connected)
            {
                Close("Closing to set serial port stop bits.");
                StopBits oldStopBits = SerialPort.StopBits;
                SerialPort.StopBits = value;
                try
                {
                    Connect();
                }
                catch (Exception ex)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)CommonTraceCEC.ERROR,
                        className + logHeader + ": Failed to connect to new serial port with the following stop bits: "
                        + value + ", old value: " + oldStopBits.ToString() + ", because " + ex.ToString());
                }
            }
            else
            {
                SerialPort.StopBits = value;
            }
        }

        /// <summary>Serial port ErrorReceived event handler</summary>
        private void serialPort_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
            // Passes the event to the virtual OnErrorReceived, so an override in a subclass sees
            // it.
            string logHeader = "::SerialPort_ErrorReceived";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, 
                className + logHeader);
            OnErrorReceived(sender, e);            
        }

        /// <summary>Serial port PinChanged event handler</summary>
        private void serialPort_PinChanged(object sender, SerialPinChangedEventArgs e)
        {
            // Passes the event to the virtual OnPinChanged in the same way.
            string logHeader = "::serialPort_PinChanged";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, 
                className + logHeader);
            OnPinChanged(sender, e);
        }

        /// <summary>Implements equals method to compare objects.</summary>
        private bool equals(InterfaceSerial a, IInterfaceSerial b)
        {
            // Compares the eight settings through their getters in a fixed order and returns false
            // at the first difference. Two nulls count as equal, and a single null counts as
            // unequal. Description and PortName use string ==, which compares text. Two
            // InterfaceSerial objects without ports compare equal, because their fallback values
            // match.
            string logHeader = "::equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)CommonTraceCEC.CONFIG, className + logHeader);
            if(a == null && b == null)
            {
                return true;
            }
            if(a == null || b == null)
            {
                return false;
            }
            if(a.BaudRate != b.BaudRate)
            {
                return false;
            }           
            if(a.ConnectTimeout != b.ConnectTimeout)
            {
                return false;
            }
            if(a.DataBits != b.DataBits)
            {
                return false;
            }
            if(a.Description != b.Description)
            {
                return false;
            }
            if(a.Handshake != b.Handshake)
            {
                return false;
            }
            if(a.Parity != b.Parity)
            {
                return false;
            }
            if(a.PortName != b.PortName)
            {
                return false;
            }
            if(a.StopBits != b.StopBits)
            {
                return false;
            }
            return true;
        }
    }
}
