/*
 * Holds the serial-port settings of one SERIAL element as raw strings, built either empty or from
 * an XElement whose known children fill the fields. ToString, GetHashCode and both Equals
 * overloads all work on the same five fields in the same order, so two instances that are equal
 * also produce the same hash. GetDifferences compares against another instance, or against an
 * empty one when given null, and returns only the fields that changed. The XmlElement attributes
 * let XmlSerializer write and read the same element names that the XElement constructor matches.
 */
using System;
using System.Diagnostics;
using System.Collections;
using System.Runtime.InteropServices;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Linq;

using CommonLibrary;

using AudioStreamerLibrary;

namespace AudioStreamerLibrary.Protocol.Barix
{
    #region SerialType

    /// <summary>
    /// Serialized root element is SERIAL. Baud rate, mode and port stay as raw strings and are not
    /// parsed here.
    /// </summary>
    [XmlRoot(XML_SERIAL, Namespace = "", IsNullable = true)]
	[ComVisibleAttribute(false)]
	public class SerialType
	{
		#region Constants

		/// <summary>
		/// Prefixed to every trace message so that entries from this class can be told apart.
		/// </summary>
		private const string className = "SerialType";

		public const string XML_SERIAL = "SERIAL";
		private const string XML_BAUDRATE				= "BAUDRATE";
		private const string XML_MODE					= "MODE";
		private const string XML_FLOWCONTROL			= "FLOWCONTROL";
		private const string XML_SERIALGATEWAYIP		= "SERIALGATEWAYIP";
		private const string XML_SERIALGATEWAYPORT		= "SERIALGATEWAYPORT";

        #endregion

        #region Public properties

        /// <summary>
        /// With IsNullable=true, XmlSerializer writes a null property as an element marked xsi:nil
        /// instead of leaving it out.
        /// </summary>
        [XmlElement(XML_BAUDRATE, IsNullable=true)]
		public String BaudRate { get; set; }

		[XmlElement(XML_MODE, IsNullable=true)]
		public String Mode { get; set; }

		[XmlElement(XML_FLOWCONTROL, IsNullable=true)]
		public String FlowControl { get; set; }
            
		[XmlElement(XML_SERIALGATEWAYIP, IsNullable=true)]
		public String SerialGatewayIp { get; set; }

		[XmlElement(XML_SERIALGATEWAYPORT, IsNullable=true)]
		public String SerialGatewayPort { get; set; }

        #endregion

        #region Public functions

        public SerialType()
		{
			string method = "::SerialType()";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className+method);

			initializeProperties();
		}

		/// <summary>
		/// Reads only the direct children by local name. Missing elements stay empty, and for
		/// duplicates the last one wins.
		/// </summary>
		public SerialType(XElement element)
		{
			string method = "::SerialType(XElement)";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className+method);

			// Runs first so that the fields are never null after loading.
			initializeProperties();

			// element must not be null, because Elements() is called on it directly. Nested
			// grandchildren are not visited.
			foreach (var child in element.Elements())
			{
				switch (child.Name.LocalName)
				{
					case XML_BAUDRATE: 				this.BaudRate = child.Value; break;
					case XML_MODE: 					this.Mode = child.Value; break;
					case XML_FLOWCONTROL: 			this.FlowControl = child.Value; break;
					case XML_SERIALGATEWAYIP: 		this.SerialGatewayIp = child.Value; break;
					case XML_SERIALGATEWAYPORT: 	this.SerialGatewayPort = child.Value; break;
				   	// Unknown elements are traced and skipped.
				   	default:							Debugging.TRACE_EVENT(TraceEventType.Information, 8,
															className+method+": unknown XML element: "+child.Name.LocalName); break;
				}			
			}
		}

		/// <summary>
		/// Writes five fields in declaration order, e.g. "9600,,,,".
		/// </summary>
		public override string ToString()
		{
			string method = "::ToString";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className+method);

			return 	BaudRate+","+
					Mode+","+
					FlowControl+","+
					SerialGatewayIp+","+
					SerialGatewayPort;
		}

		public override bool Equals(object obj) 
		{
			string method = "::Equals";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className+method);

			// A null argument gives false before any cast is tried.
			if (obj == null) 
				return false;

			SerialType data = obj as SerialType;

			// The as cast yields null for any object that is not a SerialType, which is then
			// reported as unequal.
			if ((object)data == null) 
				return false;

			return equals(this, data); 
		} 

		public virtual bool Equals(SerialType value) 
		{
			string method = "::Equals";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className+method);

			if ((object)value == null) 
				return false;

			return equals(this, value); 
		} 

		public override int GetHashCode()
		{
			string method = "::GetHashCode";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className+method);

			// Builds the same text as ToString. A null field and an empty field both add nothing
			// to the string, so they hash alike even though equals treats them as different.
			return (BaudRate+","+Mode+","+FlowControl+","+SerialGatewayIp+","+SerialGatewayPort).GetHashCode(); 
		}

		/// <summary>
		/// Maps property name to this instance's value wherever the two differ. A null argument is
		/// compared as all-empty.
		/// </summary>
		public Hashtable GetDifferences(SerialType data)
		{
			string method = "::GetDifferences";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className+method);

			Hashtable diffs = new Hashtable();

			// With a null argument and only BaudRate "9600" set, the result is
			// {"BaudRate":"9600"}.
			if (data == null)
				data = new SerialType();
			
			// Each key is added at most once per call, so Hashtable.Add never meets a duplicate
			// here. A field set to null is stored as a null value.
			if (this.BaudRate != data.BaudRate) 
				diffs.Add("BaudRate", this.BaudRate);

			if (this.Mode != data.Mode) 
				diffs.Add("Mode", this.Mode);

			if (this.FlowControl != data.FlowControl) 
				diffs.Add("FlowControl", this.FlowControl);

			if (this.SerialGatewayIp != data.SerialGatewayIp) 
				diffs.Add("SerialGatewayIp", this.SerialGatewayIp);

			if (this.SerialGatewayPort != data.SerialGatewayPort) 
				diffs.Add("SerialGatewayPort", this.SerialGatewayPort);

			return diffs;
		}

		#endregion

		#region Private functions

		private void initializeProperties()
		{
			string method = "::initializeProperties";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className+method);
			
			// The constructors and GetDifferences depend on every field starting as String.Empty
			// rather than null.
			BaudRate   				= String.Empty;
			Mode   					= String.Empty;
			FlowControl   			= String.Empty;
			SerialGatewayIp   		= String.Empty;
			SerialGatewayPort   	= String.Empty;
		}

		/// <summary>
		/// Plain string comparison: "9600" and "09600" differ.
		/// </summary>
		private bool equals(SerialType a, SerialType b)
		{
			string method = "::Equals";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className+method);

			if (a == null && b == null)
				return true;

			if (a == null || b == null)
				return false;

			// Checks end at the first field that differs. For example, BaudRate "9600" against
			// "19200" returns false without reading Mode.
			if (a.BaudRate != b.BaudRate) 
				return false;

			if (a.Mode != b.Mode) 
				return false;

			if (a.FlowControl != b.FlowControl) 
				return false;

			if (a.SerialGatewayIp != b.SerialGatewayIp) 
				return false;

			if (a.SerialGatewayPort != b.SerialGatewayPort) 
				return false;

			return true;
		}

		#endregion
	}
	#endregion
}
