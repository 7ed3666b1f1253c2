/*
 * Holds the settings of an AUDIO XML element as eleven raw text properties, with no parsing or
 * range checks. An instance starts with every property at String.Empty. It is then filled either
 * by XmlSerializer through the element-name attributes or by the XElement constructor, which
 * matches children by local name. Equality compares all eleven strings, the hash comes from the
 * comma-joined ToString text, and GetDifferences reports which properties differ from another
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
	#region AudioType

	/// <summary>
	/// XmlSerializer maps the class to a root element named AUDIO with no namespace;
	/// IsNullable=false means a null root is not written as an xsi:nil element.
	/// </summary>
	[XmlRoot(XML_AUDIO, Namespace="", IsNullable=false)]
	[ComVisibleAttribute(false)]
	public class AudioType
	{
		#region Constants

		private const string className = "AudioType";

		/// <summary>
		/// Only the root name is public. The private element names feed both the serializer
		/// attributes and the constructor switch, so editing a name here keeps both mapping paths
		/// on the same tag.
		/// </summary>
		public const string XML_AUDIO = "AUDIO";
		private const string XML_VOLUME				= "VOLUME";
		private const string XML_MINVOLUME			= "MINVOLUME";
		private const string XML_MAXVOLUME			= "MAXVOLUME";
		private const string XML_VOLUMEOFFSET		= "VOLUMEOFFSET";
		private const string XML_LINEINGAIN			= "LINEINGAIN";
		private const string XML_BASS				= "BASS";
		private const string XML_TREBLE				= "TREBLE";
		private const string XML_BALANCE			= "BALANCE";
		private const string XML_SHUFFLE			= "SHUFFLE";
		private const string XML_USBAUTOPLAY		= "USBAUTOPLAY";
		private const string XML_USBBACKUP			= "USBBACKUP";
        #endregion

        #region Public properties

        /// <summary>
        /// IsNullable=true makes XmlSerializer write a null value as an xsi:nil element instead of
        /// omitting it; an empty string is written as an empty element.
        /// </summary>
        [XmlElement(XML_VOLUME, IsNullable=true)]
		public String Volume { get; set; }

		[XmlElement(XML_MINVOLUME, IsNullable=true)]
		public String MinVolume { get; set; }

		[XmlElement(XML_MAXVOLUME, IsNullable=true)]
		public String MaxVolume { get; set; }

		[XmlElement(XML_VOLUMEOFFSET, IsNullable=true)]
		public String VolumeOffset { get; set; }

		[XmlElement(XML_LINEINGAIN, IsNullable=true)]
		public String LineInGain { get; set; }

		[XmlElement(XML_BASS, IsNullable=true)]
		public String Bass { get; set; }

		[XmlElement(XML_TREBLE, IsNullable=true)]
		public String Treble { get; set; }

		[XmlElement(XML_BALANCE, IsNullable=true)]
		public String Balance { get; set; }

		[XmlElement(XML_SHUFFLE, IsNullable=true)]
		public String Shuffle { get; set; }

		[XmlElement(XML_USBAUTOPLAY, IsNullable=true)]
		public String UsbAutoPlay { get; set; }

		[XmlElement(XML_USBBACKUP, IsNullable=true)]
		public String UsbBackup { get; set; }

        #endregion

        #region Public functions

        /// <summary>
        /// XmlSerializer also needs this parameterless constructor; it leaves every property at
        /// String.Empty.
        /// </summary>
        public AudioType()
		{
			string method = "::AudioType()";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className+method);

			initializeProperties();
		}

		/// <summary>
		/// Matches each child of element by local name, so namespaces are ignored. Missing children
		/// keep String.Empty, and a repeated name keeps the later value. child.Value is the
		/// element's full text, stored untrimmed: for example, &lt;VOLUME&gt;40&lt;/VOLUME&gt; sets
		/// Volume to "40".
		/// </summary>
		public AudioType(XElement element)
		{
			string method = "::AudioType(XElement)";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className+method);

			initializeProperties();

			foreach (var child in element.Elements())
			{
				switch (child.Name.LocalName)
				{
					case XML_VOLUME: 			this.Volume = child.Value; break;
					case XML_MINVOLUME: 		this.MinVolume = child.Value; break;
					case XML_MAXVOLUME: 		this.MaxVolume = child.Value; break;
					case XML_VOLUMEOFFSET: 		this.VolumeOffset = child.Value; break;
					case XML_LINEINGAIN: 		this.LineInGain = child.Value; break;
					case XML_BASS: 				this.Bass = child.Value; break;
					case XML_TREBLE: 			this.Treble = child.Value; break;
					case XML_BALANCE: 			this.Balance = child.Value; break;
					case XML_SHUFFLE: 			this.Shuffle = child.Value; break;
					case XML_USBAUTOPLAY: 		this.UsbAutoPlay = child.Value; break;
					case XML_USBBACKUP: 		this.UsbBackup = child.Value; break;
				   	// Unknown children are only traced, so extra elements never stop construction.
				   	default:					Debugging.TRACE_EVENT(TraceEventType.Information, 8,
													className+method+": unknown XML element: "+child.Name.LocalName); break;
				}			
			}
		}

		/// <summary>
		/// Joins the properties in declaration order with commas; null and String.Empty both
		/// contribute nothing. A fresh instance with only Volume set to "40" yields "40" followed
		/// by ten commas.
		/// </summary>
		public override string ToString()
		{
			string method = "::ToString";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className+method);

			return  Volume+","+
					MinVolume+","+
					MaxVolume+","+
					VolumeOffset+","+
					LineInGain+","+
					Bass+","+
					Treble+","+
					Balance+","+
					Shuffle+","+
					UsbAutoPlay+","+
					UsbBackup;
		}

		/// <summary>
		/// Null or an object that is not an AudioType gives false; otherwise the
		/// property-by-property comparison decides.
		/// </summary>
		public override bool Equals(object obj) 
		{
			string method = "::Equals";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className+method);

			if (obj == null) 
				return false;

			AudioType data = obj as AudioType;

			if ((object)data == null) 
				return false;

			return equals(this, data); 
		} 

		public virtual bool Equals(AudioType value) 
		{
			string method = "::Equals";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className+method);

			if ((object)value == null) 
				return false;

			return equals(this, value); 
		} 

		/// <summary>
		/// Objects that equals accepts have identical ToString text and therefore the same hash.
		/// Changing any property changes the hash, which matters while the object sits in a hashed
		/// collection.
		/// </summary>
		public override int GetHashCode()
		{
			string method = "::GetHashCode";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className+method);

			return ToString().GetHashCode(); 
		}

		/// <summary>
		/// Returns a table keyed by property name, holding this instance's value for each property
		/// that differs from data. A null data counts as a fresh instance, so every non-empty
		/// property is reported. Example: Volume is "50" here and "40" in data, with all else
		/// equal, which gives one entry, Volume → "50".
		/// </summary>
		public Hashtable GetDifferences(AudioType data)
		{
			string method = "::GetDifferences";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className+method);

			Hashtable diffs = new Hashtable();

			if (data == null)
				data = new AudioType();
			
			// String != is an ordinal content comparison, so a change in case or whitespace counts
			// as a difference. Each key is added at most once, so Add never meets a duplicate.
			if (this.Volume != data.Volume) 
				diffs.Add("Volume", this.Volume);

			if (this.MinVolume != data.MinVolume) 
				diffs.Add("MinVolume", this.MinVolume);

			if (this.MaxVolume != data.MaxVolume) 
				diffs.Add("MaxVolume", this.MaxVolume);

			if (this.VolumeOffset != data.VolumeOffset) 
				diffs.Add("VolumeOffset", this.VolumeOffset);

			if (this.LineInGain != data.LineInGain) 
				diffs.Add("LineInGain", this.LineInGain);

			if (this.Bass != data.Bass) 
				diffs.Add("Bass", this.Bass);

			if (this.Treble != data.Treble) 
				diffs.Add("Treble", this.Treble);

			if (this.Balance != data.Balance) 
				diffs.Add("Balance", this.Balance);

			if (this.Shuffle != data.Shuffle) 
				diffs.Add("Shuffle", this.Shuffle);

			if (this.UsbAutoPlay != data.UsbAutoPlay) 
				diffs.Add("UsbAutoPlay", this.UsbAutoPlay);

			if (this.UsbBackup != data.UsbBackup) 
				diffs.Add("UsbBackup", this.UsbBackup);

			return diffs;
		}

		#endregion

		#region Private functions

		/// <summary>
		/// Both constructors call this first, so a new instance never holds null properties.
		/// </summary>
		private void initializeProperties()
		{
			string method = "::initializeProperties";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className+method);
			
			Volume   				= String.Empty;
			MinVolume   			= String.Empty;
			MaxVolume   			= String.Empty;
			VolumeOffset   			= String.Empty;
			LineInGain   			= String.Empty;
			Bass   					= String.Empty;
			Treble   				= String.Empty;
			Balance   				= String.Empty;
			Shuffle   				= String.Empty;
			UsbAutoPlay   			= String.Empty;
			UsbBackup   			= String.Empty;
		}

		/// <summary>
		/// Stops at the first unequal property. Unlike ToString, it treats null and String.Empty as
		/// different.
		/// </summary>
		private bool equals(AudioType a, AudioType b)
		{
			string method = "::Equals";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className+method);

			if (a == null && b == null)
				return true;

			if (a == null || b == null)
				return false;

			if (a.Volume != b.Volume) 
				return false;

			if (a.MinVolume != b.MinVolume) 
				return false;

			if (a.MaxVolume != b.MaxVolume) 
				return false;

			if (a.VolumeOffset != b.VolumeOffset) 
				return false;

			if (a.LineInGain != b.LineInGain) 
				return false;

			if (a.Bass != b.Bass) 
				return false;

			if (a.Treble != b.Treble) 
				return false;

			if (a.Balance != b.Balance) 
				return false;

			if (a.Shuffle != b.Shuffle) 
				return false;

			if (a.UsbAutoPlay != b.UsbAutoPlay) 
				return false;

			if (a.UsbBackup != b.UsbBackup) 
				return false;

			return true;
		}

		#endregion
	}
	#endregion
}
