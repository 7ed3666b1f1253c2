/*
 * Holds the CONTROL XML element's three settings, UdpPort, TcpPort and TcpTimeout, as raw strings
 * with no numeric parsing or range checks. Construction starts every property at String.Empty, and
 * then XmlSerializer or the XElement constructor fills them. Equality and GetDifferences compare
 * the three strings ordinally, and the hash is taken from the comma-joined ToString text.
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
    #region ControlType

    /// <summary>
    /// IsNullable=true here lets XmlSerializer write a null root as an xsi:nil CONTROL element,
    /// unlike the AUDIO root.
    /// </summary>
    [XmlRootAttribute(XML_CONTROL, Namespace="", IsNullable=true)]
	[ComVisibleAttribute(false)]
	public class ControlType
	{
		#region Constants

		private const string className = "ControlType";

		public const string XML_CONTROL = "CONTROL";
		private const string XML_UDPPORT		= "UDPPORT";
		private const string XML_TCPPORT		= "TCPPORT";
		private const string XML_TCPTIMEOUT		= "TCPTIMEOUT";

        #endregion

        #region Public properties

        [XmlElement(XML_UDPPORT, IsNullable=true)]
		public String UdpPort { get; set; }
            
		[XmlElement(XML_TCPPORT, IsNullable=true)]
		public String TcpPort { get; set; }
            
		[XmlElement(XML_TCPTIMEOUT, IsNullable=true)]
		public String TcpTimeout { get; set; }

        #endregion

        #region Public functions

        public ControlType()
		{
			string method = "::ControlType()";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className+method);

			initializeProperties();
		}

		/// <summary>
		/// Children are matched by local name. Missing ones leave String.Empty, unknown ones are
		/// traced and skipped, and a repeated name keeps the last value. A value such as
		/// &lt;TCPPORT&gt;5000&lt;/TCPPORT&gt; is stored as the text "5000", not as a number.
		/// </summary>
		public ControlType(XElement element)
		{
			string method = "::ControlType(XElement)";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className+method);

			initializeProperties();

			foreach (var child in element.Elements())
			{
				switch (child.Name.LocalName)
				{
					case XML_UDPPORT : 			this.UdpPort = child.Value; break;
					case XML_TCPPORT : 			this.TcpPort = child.Value; break;
					case XML_TCPTIMEOUT : 		this.TcpTimeout = child.Value; break;
				   	default:					Debugging.TRACE_EVENT(TraceEventType.Information, 8,
													className+method+": unknown XML element: "+child.Name.LocalName); break;
				}			
			}
		}

		/// <summary>
		/// Comma-joins the three values, giving for example "1000,," when only UdpPort is set;
		/// GetHashCode hashes this text.
		/// </summary>
		public override string ToString()
		{
			string method = "::ToString";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className+method);

			return 	UdpPort+","+
					TcpPort+","+
					TcpTimeout;
		}

		public override bool Equals(object obj) 
		{
			string method = "::Equals";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className+method);

			if (obj == null) 
				return false;

			ControlType data = obj as ControlType;

			if ((object)data == null) 
				return false;

			return equals(this, data); 
		} 

		public virtual bool Equals(ControlType value) 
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

			return ToString().GetHashCode(); 
		}

		/// <summary>
		/// Maps property name to this instance's value for each of the three properties that
		/// differs from data. A null data is replaced by a fresh instance, so every non-empty value
		/// is reported. With TcpPort "1000" here and "2000" in data, the result holds TcpPort →
		/// "1000".
		/// </summary>
		public Hashtable GetDifferences(ControlType data)
		{
			string method = "::GetDifferences";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className+method);

			Hashtable diffs = new Hashtable();

			if (data == null)
				data = new ControlType();
			
			if (this.UdpPort != data.UdpPort) 
				diffs.Add("UdpPort", this.UdpPort);

			if (this.TcpPort != data.TcpPort) 
				diffs.Add("TcpPort", this.TcpPort);

			if (this.TcpTimeout != data.TcpTimeout) 
				diffs.Add("TcpTimeout", this.TcpTimeout);

			return diffs;
		}

		#endregion

		#region Private functions

		private void initializeProperties()
		{
			string method = "::initializeProperties";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className+method);
			
			UdpPort   				= String.Empty;
			TcpPort   				= String.Empty;
			TcpTimeout   			= String.Empty;
		}

		/// <summary>
		/// Compares all three values as ordinal strings and stops at the first mismatch. Null and
		/// String.Empty count as different here, even though ToString joins them alike.
		/// </summary>
		private bool equals(ControlType a, ControlType b)
		{
			string method = "::Equals";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className+method);

			if (a == null && b == null)
				return true;

			if (a == null || b == null)
				return false;

			if (a.UdpPort != b.UdpPort) 
				return false;

			if (a.TcpPort != b.TcpPort) 
				return false;

			if (a.TcpTimeout != b.TcpTimeout) 
				return false;

			return true;
		}

		#endregion
	}
	#endregion
}
