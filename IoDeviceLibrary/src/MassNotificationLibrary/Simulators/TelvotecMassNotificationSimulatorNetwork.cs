/*
 * Simulates a network-attached mass-notification device whose control traffic goes through a
 * socket listener stored in the inherited InterfacePort. Most socket-related properties forward to
 * that listener; when it is absent, reads return fixed fallback values and writes are ignored.
 * InitializeProperties creates the listener if it is missing or disposed, applies built-in
 * defaults, lets LoadOptionSettings override them from DataManager, and finally forces loopback
 * on. State is converted through XML, a hashtable and a positional string array. The XML and
 * hashtable forms add only MacAddress and WebPagePort to the base data, while the string array
 * also carries the socket settings.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;

using System.Collections;


using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using CommonLibrary.Protocol;

namespace MassNotificationLibrary.Simulators
{
   #region TelvotecMassNotificationSimulatorNetwork

   /// <summary>
   /// Holds no socket field of its own; every network setting except MacAddress and WebPagePort
   /// lives in the listener referenced by the base class's InterfacePort.
   /// </summary>
   [ComVisible(false)]
   public sealed class TelvotecMassNotificationSimulatorNetwork
      : TelvotecMassNotificationSimulator,
      ITelvotecMassNotificationSimulatorNetwork
   {
      // public constants
      public const string className = "TelvotecMassNotificationSimulatorNetwork";
      public const NetworkProtocolType DEFAULT_NETWORK_PROTOCOL = NetworkProtocolType.TCP;
      /// <summary>
      /// Applied as RemotePort during InitializeProperties and then usually replaced by the
      /// DataManager default port in LoadOptionSettings.
      /// </summary>
      public const int DEFAULT_CONTROL_PORT = 10000;
      public const int DEFAULT_WEB_SERVER_PORT = 8060;
      public const int DEFAULT_SOCKET_TIMEOUT = 3000;         //  3,000ms == 3 seconds
      public const int DEFAULT_SOCKET_SEND_BUFFER_SIZE = 1024;

      // private constants
      private const string XML_MacAddress = "MacAddress";
      /// <summary>
      /// These names serve both as XML element names and as hashtable keys, so the writers and
      /// readers of each form must stay in step.
      /// </summary>
      private const string XML_WebPagePort = "WebPagePort";

      // private properties;
      [XmlIgnoreAttribute()]
      private IInterfaceSocketListener ControlSocket
      {
         get
         {
            // The as cast yields null when InterfacePort is null or is not a socket listener,
            // which is why every forwarding property checks ControlSocket first.
            return InterfacePort as IInterfaceSocketListener;
         }
      }

      [XmlElement(XML_MacAddress, IsNullable = false)]
      public string MacAddress { get; set;}

      [XmlElement(XML_WebPagePort, IsNullable = false)]
      public int WebPagePort { get; set; }

      // public properties;
      [XmlIgnoreAttribute()]
      public NetworkDeviceEndPoint RemoteEndPoint
      {
         get
         {
            // When there is no listener, these forwarding properties return fixed fallbacks: null
            // here, an empty string for the address, 0 for the port, false for loopback, unknown
            // for the protocol and -1 for the timeout and buffer size.
            if (ControlSocket == null) { return (null); }
            return ControlSocket.RemoteEndPoint;
         }
         set
         {
            if (ControlSocket == null) { return; }
            ControlSocket.RemoteEndPoint = value;
         }
      }

      [XmlIgnoreAttribute()]
      public string RemoteIpAddress
      {
         get
         {
            if (ControlSocket == null) { return (string.Empty); }
            return ControlSocket.RemoteIpAddress;
         }
         set
         {
            if (ControlSocket == null) return;
            ControlSocket.RemoteIpAddress = value;
         }
      }

      [XmlIgnoreAttribute()]
      public int RemotePort
      {
         get
         {
            if (ControlSocket == null) { return (0); }
            return ControlSocket.RemotePort;
         }
         set
         {
            if (ControlSocket == null) return;
            ControlSocket.RemotePort = value;
         }
      }

      [XmlIgnoreAttribute()]
      public bool Loopback
      {
         get
         {
            if (ControlSocket == null) { return (false); }
            return ControlSocket.Loopback;
         }
         set
         {
            if (ControlSocket == null) return;
            ControlSocket.Loopback = value;
         }
      }

      [XmlIgnoreAttribute()]
      public NetworkProtocolType NetworkProtocol
      {
         get
         {
            if (ControlSocket == null) { return (NetworkProtocolType.unknown); }
            return ControlSocket.NetworkProtocol;
         }
         set
         {
            if (ControlSocket == null) return;
            ControlSocket.NetworkProtocol = value;
         }
      }

      [XmlIgnoreAttribute()]
      public int SocketTimeOut
      {
         get
         {
            // -1 cannot be a real timeout, so callers can tell "no listener" apart from a
            // configured value.
            if (ControlSocket == null) { return (-1); }
            return ControlSocket.SocketTimeOut;
         }
         set
         {
            if (ControlSocket == null) return;
            ControlSocket.SocketTimeOut = value;
         }
      }

      [XmlIgnoreAttribute()]
      public int SendBufferSize
      {
         get
         {
            if (ControlSocket == null) { return (-1); }
            return ControlSocket.SendBufferSize;
         }
         set
         {
            if (ControlSocket == null) return;
            ControlSocket.SendBufferSize = value;
         }
      }

      // constructors
      public TelvotecMassNotificationSimulatorNetwork()
      {
         string CLASS_METHOD = "::" + "TelvotecMassNotificationSimulatorNetwork";

         Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceEvents.Testing, className + CLASS_METHOD);

         return;
      } // TelvotecMassNotificationSimulatorNetwork

      // public methods
      public void Connect(
         string ipAddress,
         int port)
      {
         string CLASS_METHOD = "::" + "Connect(String, int)";

         Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceEvents.Testing, className + CLASS_METHOD);

         // Preconditions: a listener must exist and must not already be connected; otherwise the
         // method throws before touching ConnectionState.
         if (ControlSocket == null)
         {
            throw new NullReferenceException(className + CLASS_METHOD + ": ControlSocket == null");
         }

         if (ControlSocket.Connected == true)
         {
            throw new InvalidOperationException(className + CLASS_METHOD + ": ControlSocket.Connected == true");
         }

         // Observers are notified of the Connecting state before the socket attempt starts.
         ConnectionState = ConnectionStateType.Connecting;
         OnPropertyChanged(null);

         try
         {
            ControlSocket.Connect(ipAddress, port);

            // If Connect returns without throwing but the listener still reports not connected,
            // ConnectionState stays at Connecting.
            if (ControlSocket.Connected == true)
            {
               ConnectionState = ConnectionStateType.Connected;
            }
         }
         catch (Exception e)
         {
            // The failure state is recorded before the exception propagates, so callers that catch
            // it still see Cannot_Connect.
            ConnectionState = ConnectionStateType.Cannot_Connect;

            throw e;
         }

         return;
      } // Connect

      // public methods (ITelvotecMassNotificationSimulator)
      // ITelvotecMassNotificationSimulatorNetwork

      public override void LoadOptionSettings()
      {
         string CLASS_METHOD = "::" + "LoadOptionSettings";

         Debugging.TRACE_EVENT(TraceEventType.Information, (int)Debugging.TraceEvents.General, className + CLASS_METHOD);

         try
         {
            // The base settings load first; the network values below then go through the
            // forwarding setters, so with no listener the port, buffer size, timeout and protocol
            // are silently dropped while WebPagePort is still stored.
            base.LoadOptionSettings();

            RemotePort = DataManager.Instance.SettingDefaultPort;
            SendBufferSize = DataManager.Instance.SettingDefaultSendBufferSize;
            SocketTimeOut = DataManager.Instance.SettingDefaultSocketTimeout;
            WebPagePort = DataManager.Instance.SettingDefaultWebPagePort;

            {
               string value = DataManager.Instance.SettingDefaultNetworkProtocol;

               NetworkProtocolType valueNetworkProtocolType = NetworkProtocolType.unknown;

               // The parse ignores case; on failure the out value is the enum's default and a
               // warning is traced.
               bool result = Enum.TryParse(value, true, out valueNetworkProtocolType);

               if (result == false)
               {
                  Debugging.TRACE_EVENT(TraceEventType.Warning, (int)Debugging.TraceEvents.Warnings, className + CLASS_METHOD + ": unknown network protocol.");
               }

               // Both unknown and RTP are coerced to TCP. For example, a setting of "rtp" parses
               // to RTP and ends up as TCP.
               if ((valueNetworkProtocolType == NetworkProtocolType.unknown) ||
                   (valueNetworkProtocolType == NetworkProtocolType.RTP))
               {
                  valueNetworkProtocolType = NetworkProtocolType.TCP;
               }

               NetworkProtocol = valueNetworkProtocolType;
            }
         }
         catch (Exception e)
         {
            // Exceptions are logged and swallowed, so any settings applied before the failing one
            // remain in effect.
            Debugging.TRACE_EVENT(TraceEventType.Error, (int)Debugging.TraceEvents.Exceptions, className + CLASS_METHOD + ": Error loading option settings: " + e.ToString());
         }

         return;
      } // LoadOptionSettings

      public override string ToString()
      {
         string CLASS_METHOD = "::" + "ToString";

         Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceEvents.Testing, className + CLASS_METHOD);

         // Produces a comma-joined line of the base text, address, port and MAC. For example, with
         // no listener the address is empty and the port is 0, giving "<base>,,0,<mac>".
         string returnValue = base.ToString() + "," +
            RemoteIpAddress + "," +
            RemotePort.ToString() + "," +
            MacAddress;

         return returnValue;
      } // ToString

      [Obsolete("ToStringArray is deprecated, please use Stringify instead.", false)]
      public override string[] ToStringArray()
      {
         string CLASS_METHOD = "::" + "ToStringArray";

         Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceEvents.Testing, className + CLASS_METHOD);

         // Seven fields are appended after the base fields, in exactly the order
         // InitializeProperties(StringCollection, int) reads them back.
         List<string> returnValue = new List<string>();

         string[] tempList = base.ToStringArray();

         returnValue.AddRange(tempList);

         returnValue.Add(MacAddress);
         returnValue.Add(RemoteIpAddress);
         returnValue.Add(RemotePort.ToString());
         returnValue.Add(WebPagePort.ToString());
         returnValue.Add(NetworkProtocol.ToString());
         returnValue.Add(SocketTimeOut.ToString());
         returnValue.Add(SendBufferSize.ToString());

         return (returnValue.ToArray());
      } // ToStringArray

      [Obsolete("InitializeProperties is deprecated, please use ParseJson instead.", false)]
      public override int InitializeProperties(
         StringCollection propertiesList,
         int startIndex)
      {
         string CLASS_METHOD = "::" + "InitializeProperties";

         Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceEvents.Testing, className + CLASS_METHOD);

         // The base returns how many entries it consumed counting from startIndex, so adding
         // startIndex gives the absolute position. For example, with startIndex 5 and 10 base
         // entries, reading starts at 15, ends at 22 after seven fields, and 17 is returned.
         int internalIndex = base.InitializeProperties(propertiesList, startIndex) + startIndex;

         MacAddress = propertiesList[internalIndex++];
         RemoteIpAddress = propertiesList[internalIndex++];

         // Each numeric field is applied only when it parses, but the index still advances on
         // failure so later fields stay aligned.
         int valueInt = 0;

         bool result = Int32.TryParse(propertiesList[internalIndex++], out valueInt);

         if (result == true)
         {
            RemotePort = valueInt;
         }

         valueInt = 0;

         result = Int32.TryParse(propertiesList[internalIndex++], out valueInt);

         if (result == true)
         {
            WebPagePort = valueInt;
         }

         // The parse is case-insensitive; an unparsable entry leaves NetworkProtocol unchanged.
         NetworkProtocolType valueNetworkProtocol = NetworkProtocolType.TCP;

         result = Enum.TryParse(propertiesList[internalIndex++], true, out valueNetworkProtocol);

         if (result == true)
         {
            NetworkProtocol = valueNetworkProtocol;
         }

         // valueInt is not reset here, but a failed TryParse writes 0 to it anyway and that value
         // is discarded.
         result = Int32.TryParse(propertiesList[internalIndex++], out valueInt);

         if (result == true)
         {
            SocketTimeOut = valueInt;
         }

         result = Int32.TryParse(propertiesList[internalIndex++], out valueInt);

         if (result == true)
         {
            SendBufferSize = valueInt;
         }

         // The count includes the base's entries, matching what the base returned to this method.
         return (internalIndex - startIndex);
      } // InitializeProperties

      // public methods (IEquatable<T>)
      public bool Equals(IDiscoveryResponse value)
      {
         string CLASS_METHOD = "::" + "Equals(IDiscoveryResponse)";

         Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceEvents.Testing, className + CLASS_METHOD);

         throw new NotImplementedException(className + CLASS_METHOD);
      } // Equals

      // public methods (INetworkDevice)
      public bool Equals(INetworkDevice value)
      {
         string CLASS_METHOD = "::" + "Equals(INetworkDevice)";

         Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceEvents.Testing, className + CLASS_METHOD);

         throw new NotImplementedException(className + CLASS_METHOD);
      } // Equals

      // public methods (IXmlSerializable)
      public override void WriteXml(XmlWriter writer)
      {
         string CLASS_METHOD = "::" + "WriteXml";

         Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceEvents.Testing, className + CLASS_METHOD);

         // Base elements are written first and these two follow; the socket settings are not
         // written to XML.
         base.WriteXml(writer);

         WriteString(writer, XML_MacAddress, MacAddress);
         WriteString(writer, XML_WebPagePort, WebPagePort.ToString());

         return;
      } // WriteXml

      // protected methods
      protected override void InitializeProperties()
      {
         string CLASS_METHOD = "::" + "InitializeProperties";

         Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceEvents.Testing, className + CLASS_METHOD);

         DeviceDescription = DEFAULT_DEVICE_DESCRIPTION;

         base.InitializeProperties();

         // A missing or disposed listener is replaced so that the forwarding setters below, and
         // those in LoadOptionSettings, have a target.
         if ((InterfacePort == null) ||
             (InterfacePort.Disposed == true))
         {
            InterfacePort = new InterfaceSocketListener();
         }

         // These defaults apply first and may be overridden by LoadOptionSettings a few lines
         // later.
         RemotePort = DEFAULT_CONTROL_PORT;

         NetworkProtocol = NetworkProtocolType.TCP;

         WebPagePort = DEFAULT_WEB_SERVER_PORT;

         MacAddress = string.Empty;

         ReadXmlEndElementName = className;

         LoadOptionSettings();

         // Loopback is set after the option settings, so it is always true once initialization
         // finishes.
         Loopback = true;

         return;
      } // InitializeProperties

      protected override void OnDeviceMessageReceived(
         IDeviceMessage message)
      {
         string CLASS_METHOD = "::" + "OnDeviceMessageReceived";

         Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceEvents.Testing, className + CLASS_METHOD);

         // Adds only tracing; message handling is entirely in the base class.
         base.OnDeviceMessageReceived(message);

         return;
      } // OnDeviceMessageReceived

      protected override void OnDeviceMessageSent(
         IDeviceMessage message)
      {
         string CLASS_METHOD = "::" + "OnDeviceMessageSent";

         Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceEvents.Testing, className + CLASS_METHOD);

         // Adds only tracing before delegating to the base class.
         base.OnDeviceMessageSent(message);

         return;
      } // OnDeviceMessageSent

      protected override void ParseXml(XmlReader reader)
      {
         string CLASS_METHOD = "::" + "ParseXml";

         Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceEvents.Testing, className + CLASS_METHOD);

         string value = string.Empty;

         // The element name selects the handler; any element not owned by this class goes to the
         // base parser.
         switch (reader.Name)
         {
            case XML_MacAddress:

               MacAddress = GetXmlText(reader);

               Debugging.TRACE_EVENT(TraceEventType.Information, (int)Debugging.TraceEvents.Testing, className + CLASS_METHOD + ": " + reader.Name + ": " + MacAddress);
               break;

            case XML_WebPagePort:

               value = GetXmlText(reader);

               // int.Parse throws on non-numeric text, unlike the string-array path, which skips
               // bad numbers.
               WebPagePort = int.Parse(value);

               Debugging.TRACE_EVENT(TraceEventType.Information, (int)Debugging.TraceEvents.Testing, className + CLASS_METHOD + ": " + reader.Name + ": " + value);
               break;

            default:

               base.ParseXml(reader);
               break;
         }

         return;
      } // ParseXml

      protected override void ToHashtable(Hashtable hashtable)
      {
         string CLASS_METHOD = "::" + "ToHashtable";

         Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceEvents.Testing, className + CLASS_METHOD);

         base.ToHashtable(hashtable);

         // Hashtable.Add throws ArgumentException if the base has already added an entry with the
         // same key.
         hashtable.Add(XML_MacAddress, MacAddress);
         hashtable.Add(XML_WebPagePort, WebPagePort);

         return;
      } // ToHashtable

      // protected methods (CommonLibrary)
      protected override void FromHashtable(DictionaryEntry entry)
      {
         string CLASS_METHOD = "::" + "FromHashtable";

         Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)Debugging.TraceEvents.Testing, className + CLASS_METHOD);

         // The cast assumes every hashtable key is a string.
         string entryKey = (string)entry.Key;

         switch (entryKey)
         {
            case XML_MacAddress:
               MacAddress = (string)entry.Value;
               break;

            case XML_WebPagePort:
               // The value must be a boxed double and is truncated toward zero; for example,
               // 8060.0 becomes 8060, while a boxed int here would throw InvalidCastException.
               WebPagePort = (int)((double)entry.Value);
               break;

            default:

               base.FromHashtable(entry);
               break;
         }

         return;
      } // FromHashtable
   } // TelvotecMassNotificationSimulatorNetwork

   #endregion TelvotecMassNotificationSimulatorNetwork

} // namespace MassNotificationLibrary.Simulators
