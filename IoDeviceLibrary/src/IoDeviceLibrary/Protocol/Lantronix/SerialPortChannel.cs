/*
 * Turns the text of a channel settings response into thirteen settings: baud rate, IfMode, flow,
 * local port, connect mode, source-port auto increment, remote address and port, disconnect and
 * flush modes, and three more. UpdateProperties reads eleven of them in one pass, using a single
 * cursor shared with the inherited helpers, so the keys are matched in the order they are read.
 * Port parses to int, giving 0 on failure, and the Flow setter cuts its value at the first
 * newline. Equality compares ten settings and leaves out DisconnTime, SendChar1 and SendChar2,
 * while the hash uses Port alone.
 */
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using CommonLibrary;

namespace IoDeviceLibrary.Protocol.Lantronix
{
    [ComVisible(false)]
    public class SerialPortChannel : LantronixResponse
    {
        #region Private Class Fields.

        /// <summary>
        /// 
        /// </summary>
        private const string className = "SerialPortChannel";

        #endregion

        #region Private Instance Fields.

        /// <summary>
        /// 
        /// </summary>
        private string flow;

        #endregion

        #region Public Instance Properties.

        /// <summary>
        /// 
        /// </summary>
        public string Baudrate { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public string IfMode { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public string Flow
        {
            get
            {
                return flow;
            }
            // The new value is compared with the stored one before trimming. Then everything from
            // the first '\n' on is removed, so "00\nX" is stored as "00". Null and empty values
            // are stored as they are.
            set
            {
                if (flow != value)
                {
                    flow = value;

                    if (!string.IsNullOrEmpty(flow) && flow.Contains('\n'))
                    {
                        flow = flow.Remove(flow.IndexOf('\n'));
                    }
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public string ConnectMode { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public bool AutoIncrementSourcePort { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public string RemoteIpAdr { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public string RemotePort { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public string DisconnMode { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public string Flush { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public string DisconnTime { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public string SendChar1 { get; set; }

        /// <summary>
        /// 
        /// </summary>
        public string SendChar2 { get; set; }

        #endregion

        #region Constructors.

        /// <summary>
        /// 
        /// </summary>
        public SerialPortChannel() : base()
        {
            string methodName = className + "::SerialPortChannel";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

            // Every one of the thirteen settings gets an empty string, false or 0, so no property
            // is null after this constructor.
            Baudrate = string.Empty;
            IfMode = string.Empty;
            Flow = string.Empty;
            Port = 0;            
            ConnectMode = string.Empty;
            AutoIncrementSourcePort = false;
            RemoteIpAdr = string.Empty;
            RemotePort = string.Empty;
            DisconnMode = string.Empty;
            Flush = string.Empty;
            DisconnTime = string.Empty;
            SendChar1 = string.Empty;
            SendChar2 = string.Empty;
        }

        /// <summary>
        /// 
        /// </summary>
        public SerialPortChannel(SerialPortChannel serialPortChannel) : base()
        {
            string methodName = className + "::SerialPortChannel";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

            // The source must not be null. Flow goes through its setter again, which changes
            // nothing for a value already cut at its first newline.
            Baudrate = serialPortChannel.Baudrate;
            IfMode = serialPortChannel.IfMode;
            Flow = serialPortChannel.Flow;
            Port = serialPortChannel.Port;
            ConnectMode = serialPortChannel.ConnectMode;
            AutoIncrementSourcePort = serialPortChannel.AutoIncrementSourcePort;
            RemoteIpAdr = serialPortChannel.RemoteIpAdr;
            RemotePort = serialPortChannel.RemotePort;
            DisconnMode = serialPortChannel.DisconnMode;
            Flush = serialPortChannel.Flush;
            DisconnTime = serialPortChannel.DisconnTime;
            SendChar1 = serialPortChannel.SendChar1;
            SendChar2 = serialPortChannel.SendChar2;
        }

        /// <summary>
        /// 
        /// </summary>
        public SerialPortChannel(string data) : base()
        {
            string methodName = className + "::SerialPortChannel";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

            // UpdateProperties assigns eleven settings. DisconnTime, SendChar1 and SendChar2 are
            // not among them, so an instance built from text leaves those three null.
            UpdateProperties(data);
        }

        #endregion

        #region Public Class Methods.

        /// <summary>
        /// 
        /// </summary>
        public void UpdateProperties(string data)
        {
            string methodName = className + "::UpdateProperties";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

            // Shared cursor for every GetPropertyValue call below: each call searches from it and
            // leaves it on the end marker of the value it found, so these calls must stay in this
            // order.
            int startIndex = 0;

            // For text such as "Baudrate 9600, I/F Mode 4C, Flow 00", this yields "9600" and
            // leaves the cursor on the comma. The next key, " I/F Mode " with its leading space,
            // is then found right after it and yields "4C".
            Baudrate = GetPropertyValue(data, "Baudrate ", ",", ref startIndex);
            
            // I/F Mode 4C, Flow 00
            IfMode = GetPropertyValue(data, " I/F Mode ", ",", ref startIndex);

            Flow = GetPropertyValue(data, " Flow ", "\n\r", ref startIndex);

            string port = GetPropertyValue(data, "Port ", "\r", ref startIndex);

            int numericPort = 0;

            // A missing or non-numeric value leaves numericPort at 0, so an absent "Port " line
            // gives 0 rather than an exception.
            int.TryParse(port, out numericPort);

            Port = numericPort;

            ConnectMode = GetPropertyValue(data, "\nConnect Mode : ", "\r", ref startIndex);

            // True only when the text between the key and the next "\r" is exactly "enabled".
            AutoIncrementSourcePort = GetPropertyEnabledState(data, "\nAuto increment source port ", "\r", ref startIndex);

            // Remote IP Adr: --none--, Port 00000
            RemoteIpAdr = GetPropertyValue(data, "\nRemote IP Adr: ", ",", ref startIndex);
            
            // The search starts from the comma after the remote address, so " Port " matches the
            // port on that same line rather than the earlier "Port " line. The value stays a
            // string, so "00000" keeps its leading zeros.
            RemotePort = GetPropertyValue(data, " Port ", "\r", ref startIndex);

            DisconnMode = GetPropertyValue(data, "\nDisconn Mode : ", "\r", ref startIndex);

            // The key must match exactly, including the three spaces after "Flush"; any difference
            // makes the value empty.
            Flush = GetPropertyValue(data, "\nFlush   Mode : ", "\r", ref startIndex);
        }

        /// <summary>
        /// 
        /// </summary>
        public override bool Equals(object obj)
        {
            string methodName = className + "::Equals";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

            if (obj == null)
            {
                return false;
            }

            // The as cast yields null for objects that are not a SerialPortChannel, so they
            // compare unequal; derived types are compared on these settings only.
            SerialPortChannel objAsSerialPortChannel = obj as SerialPortChannel;

            if (objAsSerialPortChannel == null)
            {
                return false;
            }

            return equals(this, objAsSerialPortChannel);
        }

        /// <summary>
        /// 
        /// </summary>
        public virtual bool Equals(SerialPortChannel value)
        {
            // Typed overload for a SerialPortChannel argument; null is unequal, as in the object
            // overload.
            string methodName = className + "::Equals";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

            if (value == null)
            {
                return false;
            }

            return equals(this, value);
        }

        /// <summary>
        /// 
        /// </summary>
        public override int GetHashCode()
        {
            string methodName = className + "::GetHashCode";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

            // Port is one of the fields that equals compares, so equal instances hash alike.
            return Port.GetHashCode();
        }

        #endregion

        #region Private Class Methods.

        /// <summary>
        /// 
        /// </summary>
        private bool equals(SerialPortChannel a, SerialPortChannel b)
        {
            string methodName = className + "::equals";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, methodName);

            // Both null is equal and one null unequal. Otherwise the ten settings are compared in
            // turn, strings by value, and the first difference returns false.
            if ((a == null) && (b == null))
            {
                return true;
            }
            else if ((a == null) || (b == null))
            {
                return false;
            }
            else if (a.AutoIncrementSourcePort != b.AutoIncrementSourcePort)
            {
                return false;
            }
            else if (a.Baudrate != b.Baudrate)
            {
                return false;
            }
            else if (a.ConnectMode != b.ConnectMode)
            {
                return false;
            }
            else if (a.DisconnMode != b.DisconnMode)
            {
                return false;
            }
            else if (a.Flow != b.Flow)
            {
                return false;
            }
            else if (a.Flush != b.Flush)
            {
                return false;
            }
            else if (a.IfMode != b.IfMode)
            {
                return false;
            }
            else if (a.Port != b.Port)
            {
                return false;
            }
            else if (a.RemoteIpAdr != b.RemoteIpAdr)
            {
                return false;
            }
            else if (a.RemotePort != b.RemotePort)
            {
                return false;
            }

            return true;
        }

        #endregion
    }
}
