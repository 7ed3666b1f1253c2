using System;
using System.Collections;
using System.Diagnostics;
using System.Xml.Serialization;
using CommonLibrary;

namespace AudioStreamerLibrary.Protocol.Barix
{
	/// <summary>
	/// This class represents the NETWORK element of the Barix device configuration.
	/// </summary>
	[System.Xml.Serialization.XmlRootAttribute("NETWORK", Namespace = "", IsNullable = false)]
	[System.Runtime.InteropServices.ComVisible(false)]
	public class NetworkType
	{
		#region Fields
		private const string className = "NetworkType";
		/// <summary>
		/// Public, so callers can locate this section by its element name before passing it to the
		/// XElement constructor.
		/// </summary>
		public const string XML_NETWORK = "NETWORK";

		private const string XML_SONICIP = "SONICIP";
		private const string XML_IP = "IP";
		private const string XML_NETMASK = "NETMASK";
		private const string XML_GATEWAY = "GATEWAY";
		private const string XML_DNS1 = "DNS1";
		private const string XML_DNS2 = "DNS2";
		private const string XML_NAME = "NAME";
		/// <summary>
		/// The port is kept as text and compared as text, so "80" and "080" are different values.
		/// </summary>
		private const string XML_WEBSERVERPORT = "WEBSERVERPORT";
		private const string XML_HTTPPROXY = "HTTPPROXY";
		#endregion

		#region Properties
		/// <summary>
		/// A string value indicating the device's Sonic IP address.
		/// </summary>
		[XmlElement(XML_SONICIP, IsNullable = true)]
		public string SonicIp { get; set; }

		/// <summary>
		/// A string value indicating the device's IP address.
		/// </summary>
		[XmlElement(XML_IP, IsNullable = true)]
		public string IpAddress { get; set; }

		/// <summary>
		/// A string value indicating the network mask of the network address.
		/// </summary>
		[XmlElement(XML_NETMASK, IsNullable = true)]
		public string Netmask { get; set; }

		/// <summary>
		/// A string value indicating the gateway address of the network.
		/// </summary>
		[XmlElement(XML_GATEWAY, IsNullable = true)]
		public string Gateway { get; set; }

		/// <summary>
		/// A string value indicating the first DNS address of the network.
		/// </summary>
		[XmlElement(XML_DNS1, IsNullable = true)]
		public string Dns1 { get; set; }

		/// <summary>
		/// A string value indicating the second DNS address of the network.
		/// </summary>
		[XmlElement(XML_DNS2, IsNullable = true)]
		public string Dns2 { get; set; }

		/// <summary>
		/// A string value indicating the device's name.
		/// </summary>
		[XmlElement(XML_NAME, IsNullable = true)]
		public string DeviceName { get; set; }

		/// <summary>
		/// A string value indicating the port number of the device's web server.
		/// </summary>
		[XmlElement(XML_WEBSERVERPORT, IsNullable = true)]
		public string WebServerPort { get; set; }

		/// <summary>
		/// A string value indicating the IP address of the network HTTP proxy.
		/// </summary>
		[XmlElement(XML_HTTPPROXY, IsNullable = true)]
		public string HttpProxy { get; set; }
		#endregion

		#region Constructor
		/// <summary>
		/// The class default constructor.
		/// </summary>
		public NetworkType()
			: base()
		{
			#region Preconditions
			const string methodName = "::NetworkType()";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
			#endregion

			initializeProperties();
		}

		/// <summary>
		/// The class constructor which accepts an XML element as a parameter.
		/// Deserialize an XML element to create an instance of this class.
		/// </summary>
		/// <param name="element">An XML element based upon the XML element of this class.</param>
		public NetworkType(System.Xml.Linq.XElement element)
			: base()
		{
			#region Preconditions
			const string methodName = "::NetworkType(XElement)";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
			#endregion

			// Properties are reset to empty strings first, so a child element absent from the XML
			// leaves its property as "" rather than null. Equality and GetDifferences therefore
			// see an empty string, not null, for missing settings.
			initializeProperties();

			// Children are matched by local name only, so any namespace on them is ignored.
			// Matching is case-sensitive, so "ip" is logged as unknown. If an element appears
			// twice, the later value overwrites the earlier one. A null element throws
			// NullReferenceException here.
			foreach (System.Xml.Linq.XElement child in element.Elements())
			{
				switch (child.Name.LocalName)
				{
					case XML_SONICIP:
						// Value is the concatenated text of the element and its descendants; an
						// empty element such as <SONICIP/> yields "".
						SonicIp = child.Value;
						break;
					case XML_IP:
						IpAddress = child.Value;
						break;
					case XML_NETMASK:
						Netmask = child.Value;
						break;
					case XML_GATEWAY:
						Gateway = child.Value;
						break;
					case XML_DNS1:
						Dns1 = child.Value;
						break;
					case XML_DNS2:
						Dns2 = child.Value;
						break;
					case XML_NAME:
						DeviceName = child.Value;
						break;
					case XML_WEBSERVERPORT:
						WebServerPort = child.Value;
						break;
					case XML_HTTPPROXY:
						HttpProxy = child.Value;
						break;
					default:
						// Unknown children are only logged and then skipped, so newer or extra
						// device settings never make parsing fail.
						Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + methodName + ": unknown XML element: " + child.Name.LocalName);
						break;
				}
			}
		}
		#endregion

		#region ToString
		public override string ToString()
		{
			#region Preconditions
			const string methodName = "::ToString";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
			#endregion

			// Fields join in declaration order with one comma each, so the output always has nine
			// fields and eight commas; a default instance prints ",,,,,,,," and a null property
			// adds nothing between its commas. Values are not quoted, so the position of a field
			// is what identifies it.
			return (SonicIp + "," + IpAddress + "," + Netmask + "," + Gateway + "," + Dns1 + "," + Dns2 + "," + DeviceName + "," + WebServerPort + "," + HttpProxy);
		}
		#endregion

		#region Equality operation methods
		/// <summary>
		/// Determine if this object is equal to another object instance.
		/// </summary>
		/// <param name="obj">An instance of System.Object to be compared with this data instance.</param>
		/// <returns>True if the instances are equal, otherwise False.</returns>
		public override bool Equals(object obj)
		{
			#region Preconditions
			const string methodName = "::Equals";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
			#endregion

			// Only another NetworkType, or a subclass of it, can compare equal; anything else
			// returns false.
			if (obj == null)
				return false;

			// The as cast yields null for other types, so this second null check also covers type
			// mismatches.
			NetworkType entity = obj as NetworkType;
			if (entity == null)
				return false;

			return equals(this, entity);
		}

		/// <summary>
		/// Determine if this data instance is equal to another data instance.
		/// </summary>
		/// <param name="value">An instance of this data type to be compared against this data instance.</param>
		/// <returns>True if the instances are equal, otherwise False.</returns>
		public virtual bool Equals(NetworkType value)
		{
			#region Preconditions
			const string methodName = "::Equals";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
			#endregion

			if (value == null)
				return false;

			return equals(this, value);
		}

		/// <summary>
		/// Provides a hash code of the field values, so equal instances hash alike.
		/// </summary>
		/// <returns>This data instance's hash code.</returns>
		public override int GetHashCode()
		{
			#region Preconditions
			const string methodName = "::GetHashCode";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
			#endregion

			return ToString().GetHashCode();
		}

		/// <summary>
		/// This method establishes the equal rules for two instances of this object type.
		/// </summary>
		/// <param name="a">An instance of this object type.</param>
		/// <param name="b">Another instance of this object type.</param>
		/// <returns>True is the two instances are considered to be equal.</returns>
		private bool equals(NetworkType a, NetworkType b)
		{
			#region Preconditions
			const string methodName = "::Equals";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
			#endregion

			// Two nulls count as equal, and exactly one null counts as unequal. The checks then
			// stop at the first property that differs.
			if (a == null && b == null)
				return true;

			if (a == null || b == null)
				return false;

			// String != is an ordinal, case-sensitive comparison, so "Device" and "device" differ.
			// A null property also differs from "", which matters for instances whose properties
			// were set to null after construction.
			if (a.SonicIp != b.SonicIp)
				return false;

			if (a.IpAddress != b.IpAddress)
				return false;

			if (a.Netmask != b.Netmask)
				return false;

			if (a.Gateway != b.Gateway)
				return false;

			if (a.Dns1 != b.Dns1)
				return false;

			if (a.Dns2 != b.Dns2)
				return false;

			if (a.DeviceName != b.DeviceName)
				return false;

			if (a.WebServerPort != b.WebServerPort)
				return false;

			if (a.HttpProxy != b.HttpProxy)
				return false;

			return true;
		}
		#endregion

		/// <summary>
		/// This method generates a list of the properties that differ between this instance
		/// and the given instance value.
		/// </summary>
		/// <param name="data">A NetworkType data instance.</param>
		/// <returns>A list of properties that do not have the same value in both data instances.</returns>
		public Hashtable GetDifferences(NetworkType data)
		{
			#region Preconditions
			const string methodName = "::GetDifferences";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
			#endregion

			Hashtable differences = new Hashtable();

			// A null argument is compared against a default instance whose properties are all "".
			// Every non-empty property of this instance is then reported as a difference.
			if (data == null)
				data = new NetworkType();

			if (this.SonicIp != data.SonicIp)
				differences.Add(nameof(SonicIp), SonicIp);

			if (this.IpAddress != data.IpAddress)
				differences.Add(nameof(IpAddress), IpAddress);

			if (this.Netmask != data.Netmask)
				differences.Add(nameof(Netmask), Netmask);

			if (this.Gateway != data.Gateway)
				differences.Add(nameof(Gateway), Gateway);

			if (this.Dns1 != data.Dns1)
				differences.Add(nameof(Dns1), Dns1);

			if (this.Dns2 != data.Dns2)
				differences.Add(nameof(Dns2), Dns2);

			if (this.DeviceName != data.DeviceName)
				differences.Add(nameof(DeviceName), DeviceName);

			if (this.WebServerPort != data.WebServerPort)
				differences.Add(nameof(WebServerPort), WebServerPort);

			if (this.HttpProxy != data.HttpProxy)
				differences.Add(nameof(HttpProxy), HttpProxy);

			return differences;
		}

		private void initializeProperties()
		{
			#region Preconditions
			const string methodName = "::initializeProperties";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
			#endregion

			// Every property starts as an empty string. This is what lets GetDifferences treat a
			// null argument as "all settings empty".
			this.SonicIp = string.Empty;
			this.IpAddress = string.Empty;
			this.Netmask = string.Empty;
			this.Gateway = string.Empty;
			this.Dns1 = string.Empty;
			this.Dns2 = string.Empty;
			this.DeviceName = string.Empty;
			this.WebServerPort = string.Empty;
			this.HttpProxy = string.Empty;
		}
	}

	/// <summary>
	/// This class represents the STREAMING element of the device configuration: three source URLs
	/// with their options, the check period settings and the RTP latency. All values are kept as
	/// the raw strings read from the XML.
	/// </summary>
	[System.Xml.Serialization.XmlRootAttribute("STREAMING", Namespace = "", IsNullable = false)]
	[System.Runtime.InteropServices.ComVisible(false)]
	public class StreamingType
	{
		#region Fields
		private const string className = "StreamingType";
		/// <summary>
		/// Public, so callers can locate this section by its element name before passing it to the
		/// XElement constructor.
		/// </summary>
		public const string XML_STREAMING = "STREAMING";

		private const string XML_URL1 = "URL1";
		private const string XML_URL1OPTIONS = "URL1OPTIONS";
		private const string XML_URL2 = "URL2";
		private const string XML_URL2OPTIONS = "URL2OPTIONS";
		private const string XML_URL3 = "URL3";
		private const string XML_URL3OPTIONS = "URL3OPTIONS";
		private const string XML_CHECKPERIOD = "CHECKPERIOD";
		private const string XML_CHECKPERIODLIMIT = "CHECKPERIODLIMIT";
		private const string XML_RTPLATENCY = "RTPLATENCY";
		#endregion

		#region Properties
		[XmlElement(XML_URL1, IsNullable = true)]
		public string Url1 { get; set; }

		[XmlElement(XML_URL1OPTIONS, IsNullable = true)]
		public string Url1Options { get; set; }

		[XmlElement(XML_URL2, IsNullable = true)]
		public string Url2 { get; set; }

		[XmlElement(XML_URL2OPTIONS, IsNullable = true)]
		public string Url2Options { get; set; }

		[XmlElement(XML_URL3, IsNullable = true)]
		public string Url3 { get; set; }

		[XmlElement(XML_URL3OPTIONS, IsNullable = true)]
		public string Url3Options { get; set; }

		[XmlElement(XML_CHECKPERIOD, IsNullable = true)]
		public string CheckPeriod { get; set; }

		[XmlElement(XML_CHECKPERIODLIMIT, IsNullable = true)]
		public string CheckPeriodLimit { get; set; }

		[XmlElement(XML_RTPLATENCY, IsNullable = true)]
		public string RtpLatency { get; set; }
		#endregion

		#region Constructor
		/// <summary>
		/// The class default constructor.
		/// </summary>
		public StreamingType()
			: base()
		{
			#region Preconditions
			const string methodName = "::StreamingType()";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
			#endregion

			initializeProperties();
		}

		/// <summary>
		/// The class constructor which accepts an XML element as a parameter.
		/// Deserialize an XML element to create an instance of this class.
		/// </summary>
		/// <param name="element">An XML element based upon the XML element of this class.</param>
		public StreamingType(System.Xml.Linq.XElement element)
			: base()
		{
			#region Preconditions
			const string methodName = "::StreamingType(XElement)";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
			#endregion

			// Properties are reset to empty strings first, so an absent URL or option element
			// reads as "" rather than null.
			initializeProperties();

			// Children are matched by case-sensitive local name, ignoring namespace. A repeated
			// element keeps its last value, and a null element throws NullReferenceException here.
			foreach ( System.Xml.Linq.XElement child in element.Elements() )
			{
				switch ( child.Name.LocalName )
				{
					case XML_URL1:
						Url1 = child.Value;
						break;
					case XML_URL1OPTIONS:
						Url1Options = child.Value;
						break;
					case XML_URL2:
						Url2 = child.Value;
						break;
					case XML_URL2OPTIONS:
						Url2Options = child.Value;
						break;
					case XML_URL3:
						Url3 = child.Value;
						break;
					case XML_URL3OPTIONS:
						Url3Options = child.Value;
						break;
					case XML_CHECKPERIOD:
						CheckPeriod = child.Value;
						break;
					case XML_CHECKPERIODLIMIT:
						CheckPeriodLimit = child.Value;
						break;
					case XML_RTPLATENCY:
						RtpLatency = child.Value;
						break;
					default:
						// Unknown children are logged and skipped rather than rejected.
						Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + methodName + ": unknown XML element: " + child.Name.LocalName);
						break;
				}
			}
		}
		#endregion

		#region ToString
		public override string ToString()
		{
			#region Preconditions
			const string methodName = "::ToString";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
			#endregion

			// Fields join in declaration order: nine fields and eight commas, so a default
			// instance prints ",,,,,,,,". A null property adds nothing between its commas.
			return (Url1 + "," + Url1Options + "," + Url2 + "," + Url2Options + "," + Url3 + "," + Url3Options + "," + CheckPeriod + "," + CheckPeriodLimit + "," + RtpLatency);
		}
		#endregion

		#region Equality operation methods
		/// <summary>
		/// Determine if this object is equal to another object instance.
		/// </summary>
		/// <param name="obj">An instance of System.Object to be compared with this data instance.</param>
		/// <returns>True if the instances are equal, otherwise False.</returns>
		public override bool Equals(object obj)
		{
			#region Preconditions
			const string methodName = "::Equals";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
			#endregion

			if (obj == null)
				return false;

			// The as cast yields null for other types, so a mismatched type returns false.
			StreamingType entity = obj as StreamingType;
			if (entity == null)
				return false;

			return equals(this, entity);
		}

		/// <summary>
		/// Determine if this data instance is equal to another data instance.
		/// </summary>
		/// <param name="value">An instance of this data type to be compared against this data instance.</param>
		/// <returns>True if the instances are equal, otherwise False.</returns>
		public virtual bool Equals(StreamingType value)
		{
			#region Preconditions
			const string methodName = "::Equals";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
			#endregion

			if (value == null)
				return false;

			return equals(this, value);
		}

		/// <summary>
		/// Provides a hash code of the field values, so equal instances hash alike.
		/// </summary>
		/// <returns>This data instance's hash code.</returns>
		public override int GetHashCode()
		{
			#region Preconditions
			const string methodName = "::GetHashCode";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
			#endregion

			return ToString().GetHashCode();
		}

		/// <summary>
		/// This method establishes the equal rules for two instances of this object type.
		/// </summary>
		/// <param name="a">An instance of this object type.</param>
		/// <param name="b">Another instance of this object type.</param>
		/// <returns>True is the two instances are considered to be equal.</returns>
		private bool equals(StreamingType a, StreamingType b)
		{
			#region Preconditions
			const string methodName = "::Equals";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
			#endregion

			if (a == null && b == null)
				return true;

			if (a == null || b == null)
				return false;

			// Ordinal, case-sensitive comparison; a null property is not equal to an empty one.
			if (a.Url1 != b.Url1)
				return false;

			if (a.Url1Options != b.Url1Options)
				return false;

			if (a.Url2 != b.Url2)
				return false;

			if (a.Url2Options != b.Url2Options)
				return false;

			if (a.Url3 != b.Url3)
				return false;

			if (a.Url3Options != b.Url3Options)
				return false;

			if (a.CheckPeriod != b.CheckPeriod)
				return false;

			if (a.CheckPeriodLimit != b.CheckPeriodLimit)
				return false;

			if (a.RtpLatency != b.RtpLatency)
				return false;

			return true;
		}
		#endregion

		/// <summary>
		/// This method generates a list of the properties that differ between this instance
		/// and the given instance value.
		/// </summary>
		/// <param name="data">A StreamingType data instance.</param>
		/// <returns>A list of properties that do not have the same value in both data instances.</returns>
		public Hashtable GetDifferences(StreamingType data)
		{
			#region Preconditions
			const string methodName = "::GetDifferences";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
			#endregion

			Hashtable differences = new Hashtable();

			// A null argument is compared against a default instance, so every non-empty property
			// is reported.
			if (data == null)
				data = new StreamingType();

			// Each key is the property name and each value is this instance's value. For example,
			// Url1 "a" against "b" adds Url1 => "a".
			if (this.Url1 != data.Url1)
				differences.Add(nameof(Url1), Url1);

			if (this.Url1Options != data.Url1Options)
				differences.Add(nameof(Url1Options), Url1Options);

			if (this.Url2 != data.Url2)
				differences.Add(nameof(Url2), Url2);

			if (this.Url2Options != data.Url2Options)
				differences.Add(nameof(Url2Options), Url2Options);

			if (this.Url3 != data.Url3)
				differences.Add(nameof(Url3), Url3);
			
			if (this.Url3Options != data.Url3Options)
				differences.Add(nameof(Url3Options), Url3Options);
			
			if (this.CheckPeriod != data.CheckPeriod)
				differences.Add(nameof(CheckPeriod), CheckPeriod);
			
			if (this.CheckPeriodLimit != data.CheckPeriodLimit)
				differences.Add(nameof(CheckPeriodLimit), CheckPeriodLimit);
			
			if (this.RtpLatency != data.RtpLatency)
				differences.Add(nameof(RtpLatency), RtpLatency);

			return differences;
		}

		private void initializeProperties()
		{
			#region Preconditions
			const string methodName = "::initializeProperties";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
			#endregion

			// Every property starts as an empty string, which GetDifferences relies on when the
			// argument is null.
			this.Url1 = string.Empty;
			this.Url1Options = string.Empty;
			this.Url2 = string.Empty;
			this.Url2Options = string.Empty;
			this.Url3 = string.Empty;
			this.Url3Options = string.Empty;
			this.CheckPeriod = string.Empty;
			this.CheckPeriodLimit = string.Empty;
			this.RtpLatency = string.Empty;
		}
	}

	/// <summary>
	/// This class represents the PRIORITY element of the device configuration.
	/// </summary>
	[System.Xml.Serialization.XmlRootAttribute("PRIORITY", Namespace = "", IsNullable = true)]
	[System.Runtime.InteropServices.ComVisible(false)]
	public class PriorityType
	{
		#region Fields
		private const string className = "PriorityType";
		/// <summary>
		/// Public, so callers can locate this section by its element name before passing it to the
		/// XElement constructor.
		/// </summary>
		public const string XML_PRIORITY = "PRIORITY";

		private const string XML_RTPPORT = "RTPPORT";
		private const string XML_RTPLATENCY = "RTPLATENCY";
		private const string XML_VOLUME = "VOLUME";
		private const string XML_VOLUMECONTROL = "VOLUMECONTROL";
		private const string XML_TRIGGEREDPLAYLIST = "TRIGGEREDPLAYLIST";
		#endregion

		#region Properties
		/// <summary>
		/// All priority values are kept as raw strings, so a port or volume is compared as text,
		/// and "05" differs from "5".
		/// </summary>
		[XmlElement(XML_RTPPORT, IsNullable = true)]
		public string RtpPort { get; set; }

		[XmlElement(XML_RTPLATENCY, IsNullable = true)]
		public string RtpLatency { get; set; }

		[XmlElement(XML_VOLUME, IsNullable = true)]
		public string Volume { get; set; }

		[XmlElement(XML_VOLUMECONTROL, IsNullable = true)]
		public string VolumeControl { get; set; }

		[XmlElement(XML_TRIGGEREDPLAYLIST, IsNullable = true)]
		public string TriggeredPlaylist { get; set; }
		#endregion

		#region Constructor
		/// <summary>
		/// The class default constructor.
		/// </summary>
		public PriorityType()
			: base()
		{
			#region Preconditions
			const string methodName = "::PriorityType()";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
			#endregion

			initializeProperties();
		}

		/// <summary>
		/// The class constructor which accepts an XML element as a parameter.
		/// Deserialize an XML element to create an instance of this class.
		/// </summary>
		/// <param name="element">An XML element based upon the XML element of this class.</param>
		public PriorityType(System.Xml.Linq.XElement element)
			: base()
		{
			#region Preconditions
			const string methodName = "::PriorityType(XElement)";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
			#endregion

			// Properties are reset to empty strings first, so an absent child reads as "" rather
			// than null.
			initializeProperties();

			// Children are matched by case-sensitive local name, ignoring namespace. A repeated
			// element keeps its last value, and a null element throws NullReferenceException here.
			foreach (System.Xml.Linq.XElement child in element.Elements())
			{
				switch (child.Name.LocalName)
				{
					case XML_RTPPORT:
						RtpPort = child.Value;
						break;
					case XML_RTPLATENCY:
						RtpLatency = child.Value;
						break;
					case XML_VOLUME:
						Volume = child.Value;
						break;
					case XML_VOLUMECONTROL:
						VolumeControl = child.Value;
						break;
					case XML_TRIGGEREDPLAYLIST:
						TriggeredPlaylist = child.Value;
						break;
					default:
						// Unknown children are logged and skipped rather than rejected.
						Debugging.TRACE_EVENT(TraceEventType.Information, 8, className + methodName + ": unknown XML element: " + child.Name.LocalName);
						break;
				}
			}
		}
		#endregion

		#region ToString
		public override string ToString()
		{
			#region Preconditions
			const string methodName = "::ToString";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
			#endregion

			// Fields join in declaration order: five fields and four commas, so a default instance
			// prints ",,,,".
			return (RtpPort + "," + RtpLatency + "," + Volume + "," + VolumeControl + "," + TriggeredPlaylist);
		}
		#endregion

		#region Equality operation methods
		/// <summary>
		/// Determine if this object is equal to another object instance.
		/// </summary>
		/// <param name="obj">An instance of System.Object to be compared with this data instance.</param>
		/// <returns>True if the instances are equal, otherwise False.</returns>
		public override bool Equals(object obj)
		{
			#region Preconditions
			const string methodName = "::Equals";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            #endregion

			if (obj == null)
				return false;

			// The as cast yields null for other types, so a mismatched type returns false.
			PriorityType entity = obj as PriorityType;
			if (entity == null)
				return false;

			return equals(this, entity);
		}

		/// <summary>
		/// Determine if this data instance is equal to another data instance.
		/// </summary>
		/// <param name="value">An instance of this data type to be compared against this data instance.</param>
		/// <returns>True if the instances are equal, otherwise False.</returns>
		public virtual bool Equals(PriorityType value)
		{
			#region Preconditions
			const string methodName = "::Equals";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
            #endregion

			if (value == null)
				return false;

			return equals(this, value);
		}

		/// <summary>
		/// Provides a hash code of the field values, so equal instances hash alike.
		/// </summary>
		/// <returns>This data instance's hash code.</returns>
		public override int GetHashCode()
		{
			#region Preconditions
			const string methodName = "::GetHashCode";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
			#endregion

			return ToString().GetHashCode();
		}

		/// <summary>
		/// This method establishes the equal rules for two instances of this object type.
		/// </summary>
		/// <param name="a">An instance of this object type.</param>
		/// <param name="b">Another instance of this object type.</param>
		/// <returns>True is the two instances are considered to be equal.</returns>
		private bool equals(PriorityType a, PriorityType b)
		{
			#region Preconditions
			const string methodName = "::Equals";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
			#endregion

			if (a == null && b == null)
				return true;

			if (a == null || b == null)
				return false;

			// Ordinal, case-sensitive comparison; a null property is not equal to an empty one.
			if (a.RtpPort != b.RtpPort)
				return false;

			if (a.RtpLatency != b.RtpLatency)
				return false;

			if (a.Volume != b.Volume)
				return false;

			if (a.VolumeControl != b.VolumeControl)
				return false;

			if (a.TriggeredPlaylist != b.TriggeredPlaylist)
				return false;

			return true;
		}
		#endregion

		/// <summary>
		/// This method generates a list of the properties that differ between this instance
		/// and the given instance value.
		/// </summary>
		/// <param name="data">A PriorityType data instance.</param>
		/// <returns>A list of properties that do not have the same value in both data instances.</returns>
		public Hashtable GetDifferences(PriorityType data)
		{
			#region Preconditions
			const string methodName = "::GetDifferences";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
			#endregion

			Hashtable differences = new Hashtable();

			// A null argument is compared against a default instance, so every non-empty property
			// is reported.
			if (data == null)
				data = new PriorityType();

			// Each key is the property name and each value is this instance's value. For example,
			// Volume "5" against "7" adds Volume => "5".
			if (this.RtpPort != data.RtpPort)
				differences.Add(nameof(RtpPort), RtpPort);

			if (this.RtpLatency != data.RtpLatency)
				differences.Add(nameof(RtpLatency), RtpLatency);

			if (this.Volume != data.Volume)
				differences.Add(nameof(Volume), Volume);

			if (this.VolumeControl != data.VolumeControl)
				differences.Add(nameof(VolumeControl), VolumeControl);

			if (this.TriggeredPlaylist != data.TriggeredPlaylist)
				differences.Add(nameof(TriggeredPlaylist), TriggeredPlaylist);

			return differences;
		}

		private void initializeProperties()
		{
			#region Preconditions
			const string methodName = "::initializeProperties";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + methodName);
			#endregion

			// Every property starts as an empty string, which GetDifferences relies on when the
			// argument is null.
			this.RtpPort = string.Empty;
			this.RtpLatency = string.Empty;
			this.Volume = string.Empty;
			this.VolumeControl = string.Empty;
			this.TriggeredPlaylist = string.Empty;
		}
	}

}
