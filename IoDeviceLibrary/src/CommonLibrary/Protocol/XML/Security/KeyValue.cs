/*
 * Represents the KeyValue element as an optional RSAKeyValue and an optional DSAKeyValue child.
 * Each child is created on demand by ParseXml or FromHashtable and then reads the rest of its own
 * content. WriteXml, ToHashtable, Equals, GetHashCode and IsSimilar all treat each child as
 * present or absent, skipping or comparing it accordingly. Reading, writing and hashtable
 * conversion follow the same pattern as KeyInfo and X509Data, through the JsonSerializableBase
 * overrides.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Web.UI;
using System.Xml;
using System.Xml.Serialization;

using CommonLibrary.Protocol.JSON;

namespace CommonLibrary.Protocol.XML.Security {
    #region KeyValue
	//----------------------------------------------------------------
	// KeyValue
	//----------------------------------------------------------------
	/// <summary>
	/// Represents the KeyValue XML Element.
	/// </summary>
	[XmlRoot(XML_KeyValue)]
	[System.Runtime.InteropServices.ComVisible(false)]
	public class KeyValue : JsonSerializableBase {
		#region Public Constants
		/// <summary>
		/// Represents the <KeyValue> XML element.
		/// </summary>
		public const string XML_KeyValue = "KeyValue";
		#endregion

		#region Private Constants
		/// <summary>
		/// Used only to build trace labels. The two child names below also serve as hashtable keys.
		/// </summary>
		private const string className = "KeyValue";
		private const string XML_RSAKeyValue = "RSAKeyValue";
		private const string XML_DSAKeyValue = "DSAKeyValue";
		#endregion

		#region Constructor
		/// <summary>
		/// Initialize a new instance of this class.
		/// </summary>
		public KeyValue() {
			const string _mn = className + "::KeyValue";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, EMTraceSource.Soap, _mn );

			initializeProperties();
		}


		#endregion

		#region Properties
        [XmlElement(XML_RSAKeyValue, IsNullable = false)]
        public RSAKeyValue RSAKeyValue { get; set; }

        [XmlElement(XML_DSAKeyValue, IsNullable = false)]
		public DSAKeyValue DSAKeyValue { get; set; }
		#endregion

		#region public methods
		public override void WriteXml(XmlWriter writer) {
			const string _mn = className + "::WriteXml";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, EMTraceSource.Soap, _mn );

			writer.WriteStartElement(XML_KeyValue);
            if (RSAKeyValue != null) RSAKeyValue.WriteXml(writer);
			if (DSAKeyValue != null) DSAKeyValue.WriteXml(writer);
			// WriteFullEndElement always writes a separate closing tag, so a KeyValue with no
			// children comes out as an open and a close tag rather than a self-closing element.
			writer.WriteFullEndElement();
		}

        public override Boolean Equals(object obj) {
			const string _mn = className + "::Equals";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, EMTraceSource.Soap, _mn );

			if (obj == null) return false;
			KeyValue value = obj as KeyValue;
			if (value == null) return false;
			return equals(this, value);
		}

        public virtual Boolean Equals(KeyValue value) {
			const string _mn = className + "::Equals";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, EMTraceSource.Soap, _mn );

			if (value == null) return false;
			return equals(this, value);
		}
		
		public override Int32 GetHashCode() {
			const string _mn = className + "::GetHashCode";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, EMTraceSource.Soap, _mn );

			// The result encodes only which children are present: 0 for none, 1 for RSA only, 2
			// for DSA only, and 3 for both. It stays consistent with equals, which requires the
			// same pattern of null children.
			return (RSAKeyValue != null ? 1 : 0) + (DSAKeyValue != null ? 2 : 0);
		}

        /// <summary>
        /// Each child present on this instance must also be present on the other and be similar to
        /// it. Children missing here are not checked, so an empty KeyValue is similar to any
        /// non-null one.
        /// </summary>
        public Boolean IsSimilar(KeyValue keyValue) {
 			const string _mn = className + "::IsSimilar";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, EMTraceSource.Soap, _mn );

			if (keyValue == null) {
                return false;
			} else {
                if (RSAKeyValue != null) {
                    if (keyValue.RSAKeyValue == null) return false;
                    if (!RSAKeyValue.IsSimilar(keyValue.RSAKeyValue)) return false;
                }

                if (DSAKeyValue != null) {
                    if (keyValue.DSAKeyValue == null) return false;
                    if (!DSAKeyValue.IsSimilar(keyValue.DSAKeyValue)) return false;
                }

                return true;
			}
		}
		#endregion

		#region protected methods

		protected override void ParseXml(XmlReader reader) {
			const string _mn = className + "::ParseXml";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, EMTraceSource.Soap, _mn );

			// find out which element we are on
			switch (reader.Name) {
			// Matching uses the exact element name. A new child object is created for each match,
			// replacing any earlier one, and then reads its own content.
			case XML_RSAKeyValue:
                RSAKeyValue = new RSAKeyValue();
                RSAKeyValue.ReadXml(reader);
				break;
			case XML_DSAKeyValue:
				DSAKeyValue = new DSAKeyValue();
                DSAKeyValue.ReadXml(reader);
                break;
            default:
				// For an unknown element, the trace includes the text returned by GetXmlText as
				// well as the name. No exception is thrown.
				Debugging.TRACE_EVENT(TraceEventType.Error, EMTraceSource.Error, _mn + ": unknown element: " + reader.Name + ": " + GetXmlText(reader));
				break;
			}
		}

		protected override void ToHashtable(Hashtable hashtable) {
			const string _mn = className + "::ToHashtable";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, EMTraceSource.Soap, _mn );

			// Each present child is stored as its own Hashtable. Add throws if that key is already
			// in the table passed in.
			if (RSAKeyValue != null) hashtable.Add(XML_RSAKeyValue, RSAKeyValue.ToHashtable());
			if (DSAKeyValue != null) hashtable.Add(XML_DSAKeyValue, DSAKeyValue.ToHashtable());
		}

		protected override void FromHashtable(DictionaryEntry entry) {
			const string _mn = className + "::FromHashtable";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, EMTraceSource.Soap, _mn );

			string key = (string)entry.Key;
			// The entry value must be a Hashtable for the child keys, or the cast throws
			// InvalidCastException.
			switch (key) {
			case XML_RSAKeyValue:
                RSAKeyValue = new RSAKeyValue();
                RSAKeyValue.FromHashtable((Hashtable)entry.Value);
				break;
			case XML_DSAKeyValue:
				DSAKeyValue = new DSAKeyValue();
                DSAKeyValue.FromHashtable((Hashtable)entry.Value);
				break;
			default:
				Debugging.TRACE_EVENT(TraceEventType.Error, EMTraceSource.Error, _mn + ": " + key);
				break;
			}
		}
		#endregion

		#region private methods
		private void initializeProperties() {
			const string _mn = className + "::initializeProperties";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, EMTraceSource.Soap, _mn );

			// The end-element name is set to the same name WriteXml opens and closes.
			ReadXmlEndElementName = XML_KeyValue;
			RSAKeyValue = null;
			DSAKeyValue = null;
		}

		/// <summary>
		/// Compares two objects and returns a bool indicating equality.
		/// </summary>
		/// <param name="a">The first object.</param>
		/// <param name="b">The second object.</param>
		/// <returns>false if the objects are not equal. true if they are equal.</returns>
		private Boolean equals(KeyValue a, KeyValue b) {
			const string _mn = className + "::equals";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, EMTraceSource.Soap, _mn );

			if (a == null && b == null) { // both null, so they are equal
				return true;
			} else if (a == null || b == null) { // one is null and the other not so they are not equal
				return false;
			} else {
                // Both sides must agree on whether each child is null before the children's own
                // Equals decides.
                if (a.RSAKeyValue == null && b.RSAKeyValue != null) return false;
                if (a.RSAKeyValue != null && b.RSAKeyValue == null) return false;
                if (a.RSAKeyValue != null && b.RSAKeyValue != null) {
                    if (!a.RSAKeyValue.Equals(b.RSAKeyValue)) return false;
                }

                if (a.DSAKeyValue == null && b.DSAKeyValue != null) return false;
                if (a.DSAKeyValue != null && b.DSAKeyValue == null) return false;
                if (a.DSAKeyValue != null && b.DSAKeyValue != null) {
                    if (!a.DSAKeyValue.Equals(b.DSAKeyValue)) return false;
                }

                return true;
			}
		}
		#endregion
	}
	#endregion
}
