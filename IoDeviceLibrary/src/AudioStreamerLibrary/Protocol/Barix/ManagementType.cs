/*
 * Holds the MANAGEMENT XML element's six settings as raw strings that are never parsed as URLs,
 * numbers or addresses. Every property starts at String.Empty and is then filled by XmlSerializer
 * or by the XElement constructor. Equals compares all six strings, GetHashCode hashes their
 * comma-joined form, and GetDifferences reports the properties whose text differs from another
 * instance.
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
    #region ManagementType

    [XmlRoot(XML_MANAGEMENT, Namespace="", IsNullable=true)]
	[ComVisibleAttribute(false)]
	public class ManagementType
	{
		#region Constants

		private const string className = "ManagementType";

		/// <summary>
		/// The root name is public. The private names below are shared by the serializer attributes
		/// and the constructor switch, which keeps both mapping paths on the same tags.
		/// </summary>
		public const string XML_MANAGEMENT = "MANAGEMENT";
		private const string XML_UPDATEURL					= "UPDATEURL";
		private const string XML_REMOTEUPDATEPERIOD			= "REMOTEUPDATEPERIOD";
		private const string XML_BARIMONURL					= "BARIMONURL";
		private const string XML_UDPREPORTINGPORT			= "UDPREPORTINGPORT";
		private const string XML_BARIMONREPORTPERIOD		= "BARIMONREPORTPERIOD";
		private const string XML_SNMPTRAPRECEIVERADDRESS	= "SNMPTRAPRECEIVERADDRESS";

        #endregion

        #region Public properties

        [XmlElement(XML_UPDATEURL, IsNullable=true)]
		public String UpdateUrl { get; set; }

		[XmlElement(XML_REMOTEUPDATEPERIOD, IsNullable=true)]
		public String RemoteUpdatePeriod { get; set; }
            
		[XmlElement(XML_BARIMONURL, IsNullable=true)]
		public String BarimonUrl { get; set; }

		[XmlElement(XML_UDPREPORTINGPORT, IsNullable=true)]
		public String UdpReportingPort { get; set; }

		[XmlElement(XML_BARIMONREPORTPERIOD, IsNullable=true)]
		public String BarimonReportPeriod { get; set; }

		/// <summary>
		/// GetDifferences keys this property as "SnmpTrapReceiveAddress", which is not the same
		/// spelling as its XML tag, so code reading that table must use the property name.
		/// </summary>
		[XmlElement(XML_SNMPTRAPRECEIVERADDRESS, IsNullable=true)]
		public String SnmpTrapReceiveAddress { get; set; }

        #endregion

        #region Public functions

        public ManagementType()
		{
			string method = "::ManagementType()";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className+method);

			initializeProperties();
		}

		/// <summary>
		/// Fills properties from the children of element by local name. Absent children stay
		/// String.Empty, unknown ones are traced and skipped, and a repeated tag keeps its last
		/// value. Text is stored untrimmed, so a value with surrounding whitespace keeps it.
		/// </summary>
		public ManagementType(XElement element)
		{
			string method = "::ManagementType(XElement)";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className+method);

			initializeProperties();

			foreach (var child in element.Elements())
			{
				switch (child.Name.LocalName)
				{
					case XML_UPDATEURL: 				this.UpdateUrl = child.Value; break;
					case XML_REMOTEUPDATEPERIOD: 		this.RemoteUpdatePeriod = child.Value; break;
					case XML_BARIMONURL: 				this.BarimonUrl = child.Value; break;
					case XML_UDPREPORTINGPORT: 			this.UdpReportingPort = child.Value; break;
					case XML_BARIMONREPORTPERIOD: 		this.BarimonReportPeriod = child.Value; break;
					case XML_SNMPTRAPRECEIVERADDRESS: 	this.SnmpTrapReceiveAddress = child.Value; break;
				   	default:							Debugging.TRACE_EVENT(TraceEventType.Information, 8,
															className+method+": unknown XML element: "+child.Name.LocalName); break;
				}			
			}
		}

		/// <summary>
		/// Joins the six values in declaration order with commas; null and String.Empty both add
		/// nothing. For example, with only UpdateUrl set to "u", the result is "u,,,,,".
		/// </summary>
		public override string ToString()
		{
			string method = "::ToString";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className+method);

			return 	UpdateUrl+","+
					RemoteUpdatePeriod+","+
					BarimonUrl+","+
					UdpReportingPort+","+
					BarimonReportPeriod+","+
					SnmpTrapReceiveAddress;
		}

		/// <summary>
		/// Returns false for null or for any object that is not a ManagementType; otherwise the six
		/// properties are compared.
		/// </summary>
		public override bool Equals(object obj) 
		{
			string method = "::Equals";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className+method);

			if (obj == null) 
				return false;

			ManagementType data = obj as ManagementType;

			if ((object)data == null) 
				return false;

			return equals(this, data); 
		} 

		public virtual bool Equals(ManagementType value) 
		{
			string method = "::Equals";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className+method);

			if ((object)value == null) 
				return false;

			return equals(this, value); 
		} 

		/// <summary>
		/// Equal objects share the same joined text and therefore the same hash; changing a
		/// property changes the hash.
		/// </summary>
		public override int GetHashCode()
		{
			string method = "::GetHashCode";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className+method);

			return ToString().GetHashCode(); 
		}

		/// <summary>
		/// Returns property name → this instance's value for each property that differs from data;
		/// with a null data, every non-empty property is reported. Example: RemoteUpdatePeriod is
		/// "60" here and "30" in data, with the rest equal, which gives a single entry,
		/// RemoteUpdatePeriod → "60".
		/// </summary>
		public Hashtable GetDifferences(ManagementType data)
		{
			string method = "::GetDifferences";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className+method);

			Hashtable diffs = new Hashtable();

			if (data == null)
				data = new ManagementType();
			
			if (this.UpdateUrl != data.UpdateUrl) 
				diffs.Add("UpdateUrl", this.UpdateUrl);

			if (this.RemoteUpdatePeriod != data.RemoteUpdatePeriod) 
				diffs.Add("RemoteUpdatePeriod", this.RemoteUpdatePeriod);

			if (this.BarimonUrl != data.BarimonUrl) 
				diffs.Add("BarimonUrl", this.BarimonUrl);

			if (this.UdpReportingPort != data.UdpReportingPort) 
				diffs.Add("UdpReportingPort", this.UdpReportingPort);

			if (this.BarimonReportPeriod != data.BarimonReportPeriod) 
				diffs.Add("BarimonReportPeriod", this.BarimonReportPeriod);

			if (this.SnmpTrapReceiveAddress != data.SnmpTrapReceiveAddress) 
				diffs.Add("SnmpTrapReceiveAddress", this.SnmpTrapReceiveAddress);

			return diffs;
		}

		#endregion

		#region Private functions

		/// <summary>
		/// Both constructors call this first, so no property starts as null.
		/// </summary>
		private void initializeProperties()
		{
			string method = "::initializeProperties";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className+method);
			
			UpdateUrl   				= String.Empty;
			RemoteUpdatePeriod   		= String.Empty;
			BarimonUrl   				= String.Empty;
			UdpReportingPort   			= String.Empty;
			BarimonReportPeriod   		= String.Empty;
			SnmpTrapReceiveAddress   	= String.Empty;
		}

		/// <summary>
		/// Compares ordinally and stops at the first mismatch; null and String.Empty are unequal
		/// here, although ToString renders them alike.
		/// </summary>
		private bool equals(ManagementType a, ManagementType b)
		{
			string method = "::Equals";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className+method);

			if (a == null && b == null)
				return true;

			if (a == null || b == null)
				return false;

			if (a.UpdateUrl != b.UpdateUrl) 
				return false;

			if (a.RemoteUpdatePeriod != b.RemoteUpdatePeriod) 
				return false;

			if (a.BarimonUrl != b.BarimonUrl) 
				return false;

			if (a.UdpReportingPort != b.UdpReportingPort) 
				return false;

			if (a.BarimonReportPeriod != b.BarimonReportPeriod) 
				return false;

			if (a.SnmpTrapReceiveAddress != b.SnmpTrapReceiveAddress) 
				return false;

			return true;
		}

		#endregion
	}
	#endregion
}
