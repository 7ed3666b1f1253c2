/*
 * Maps the KeyInfo element and its X509Data child between three forms: XML read through ParseXml,
 * XML written by WriteXml, and a Hashtable handled by ToHashtable and FromHashtable, all of which
 * override members of JsonSerializableBase. Each class keeps its state in public properties, and a
 * null property is left out when writing, whether to XML or to a hashtable. ParseXml and
 * FromHashtable handle one child element or one entry per call. They either create a nested
 * X509Data or fill the KeyValue made by the constructor, then hand the rest to that object. Equals
 * needs every member to match, while IsSimilar checks only the members set on the calling
 * instance. A small test class round-trips one sample document and traces the timings.
 */
using System;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Web.UI;
using System.Xml;
using System.Xml.Serialization;

using CommonLibrary.Protocol.JSON;

namespace CommonLibrary.Protocol.XML.Security {
    #region KeyInfo
	//----------------------------------------------------------------
	// KeyInfo
	//----------------------------------------------------------------
	/// <summary>
	/// Represents the KeyInfo XML Element.
	/// </summary>
	[XmlRoot(XML_KeyInfo)]
	[System.Runtime.InteropServices.ComVisible(false)]
	public class KeyInfo : JsonSerializableBase {
		#region Public Constants
		/// <summary>
		/// Represents the <KeyInfo> XML element.
		/// </summary>
		public const string XML_KeyInfo = "KeyInfo";
		#endregion

		#region Private Constants
		/// <summary>
		/// Used only to build the "Class::Method" label that every trace call in this class
		/// carries.
		/// </summary>
		private const string className = "KeyInfo";
		/// <summary>
		/// These element names also serve as the keys in ToHashtable and FromHashtable, so renaming
		/// one changes both the XML form and the hashtable form.
		/// </summary>
		private const string XML_KeyName = "KeyName";
		private const string XML_KeyValue = "KeyValue";
		private const string XML_RetrievalMethod = "RetrievalMethod";
		private const string XML_X509Data = "X509Data";
		private const string XML_PGPData = "PGPData";
		private const string XML_SPKIData = "SPKIData";
		private const string XML_MgmtData = "MgmtData";
		#endregion

		#region Constructor
		/// <summary>
		/// Initialize a new instance of this class.
		/// </summary>
		public KeyInfo() {
			const string _mn = className + "::KeyInfo";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, EMTraceSource.Soap, _mn );

			// After this call, KeyValue holds an empty instance while every other member is null.
			initializeProperties();
		}


		#endregion

		#region Properties
        [XmlElement(XML_KeyName, IsNullable = false)]
		public string KeyName { get; set; }

        [XmlElement(XML_KeyValue, IsNullable = true)]
		public KeyValue KeyValue { get; set; }

        [XmlElement(XML_RetrievalMethod, IsNullable = false)]
        public string RetrievalMethod { get; set; }

        [XmlElement(XML_X509Data, IsNullable = false)]
		public X509Data X509Data { get; set; }

        [XmlElement(XML_PGPData, IsNullable = false)]
        public string PGPData { get; set; }

        [XmlElement(XML_SPKIData, IsNullable = false)]
        public string SPKIData { get; set; }

        [XmlElement(XML_MgmtData, IsNullable = false)]
        public string MgmtData { get; set; }
		#endregion

		#region public methods
		public override void WriteXml(XmlWriter writer) {
			const string _mn = className + "::WriteXml";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, EMTraceSource.Soap, _mn );

            // Children are written in a fixed order, and each is written only when it is non-null.
            // A new KeyInfo still writes a KeyValue element, because the constructor sets KeyValue
            // to an empty instance rather than null.
            writer.WriteStartElement(XML_KeyInfo); // make root element name simple
			if (KeyName != null) WriteString(writer, XML_KeyName, KeyName);
            // The nested object writes its own start and end tags, so only the null check is
            // needed here.
            if (KeyValue != null) KeyValue.WriteXml(writer);
			if (RetrievalMethod != null) WriteString(writer, XML_RetrievalMethod, RetrievalMethod);
			if (X509Data != null) X509Data.WriteXml(writer);
			if (PGPData != null) WriteString(writer, XML_PGPData, PGPData);
			if (SPKIData != null) WriteString(writer, XML_SPKIData, SPKIData);
			if (MgmtData != null) WriteString(writer, XML_MgmtData, MgmtData);
			writer.WriteEndElement();
		}

        public override Boolean Equals(object obj) {
			const string _mn = className + "::Equals";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, EMTraceSource.Soap, _mn );

			if (obj == null) return false;
			// The as-cast returns null for any other type, which gives false. An instance of a
			// type derived from KeyInfo passes the cast and is compared member by member.
			KeyInfo value = obj as KeyInfo;
			if (value == null) return false;
			return equals(this, value);
		}

        public virtual Boolean Equals(KeyInfo value) {
			const string _mn = className + "::Equals";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, EMTraceSource.Soap, _mn );

			// The shared equals helper also accepts nulls, but a null argument is turned away here
			// first so that it is never equal to this instance.
			if (value == null) return false;
			return equals(this, value);
		}
		
		/// <summary>
		/// The result uses only KeyName, which Equals compares by value, so equal instances give
		/// the same value.
		/// </summary>
		public override Int32 GetHashCode() {
			const string _mn = className + "::GetHashCode";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, EMTraceSource.Soap, _mn );

			return (KeyName ?? string.Empty).GetHashCode();
		}

        /// <summary>
        /// A one-way match that only checks the members set on this instance and ignores anything
        /// extra on the other. For example, if this has KeyName "a" and the other has KeyName "a"
        /// plus PGPData "x", the result is true. Swapping the two gives false, because "x" does not
        /// equal the other's null PGPData.
        /// </summary>
        public Boolean IsSimilar(KeyInfo keyInfo) {
 			const string _mn = className + "::IsSimilar";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, EMTraceSource.Soap, _mn );

			if (keyInfo == null) {
                return false;
			} else {
				// An empty string counts as unset here, just like null. The strict comparison in
				// equals treats "" and null as different.
				if (!string.IsNullOrEmpty(KeyName)) {
					if (!KeyName.Equals(keyInfo.KeyName)) return false;
				}

                if (!string.IsNullOrEmpty(RetrievalMethod)) {
                    if (!RetrievalMethod.Equals(keyInfo.RetrievalMethod)) return false;
                }

                if (!string.IsNullOrEmpty(PGPData)) {
                    if (!PGPData.Equals(keyInfo.PGPData)) return false;
                }

                if (!string.IsNullOrEmpty(SPKIData)) {
                    if (!SPKIData.Equals(keyInfo.SPKIData)) return false;
                }

                if (!string.IsNullOrEmpty(MgmtData)) {
                    if (!MgmtData.Equals(keyInfo.MgmtData)) return false;
                }

                // Once this instance holds a nested object, the other must hold one too, and the
                // match is then handed down to the nested IsSimilar.
                if (KeyValue != null) {
                    if (keyInfo.KeyValue == null) return false;
                    if (!KeyValue.IsSimilar(keyInfo.KeyValue)) return false;
				}

                if (X509Data != null) {
                    if (keyInfo.X509Data == null) return false;
                    if (!X509Data.IsSimilar(keyInfo.X509Data)) return false;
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
			string name = reader.Name;

			// The name is compared exactly, with any namespace prefix still attached. A prefixed
			// child such as "ds:KeyName" lands in the default branch, unlike in X509Data.ParseXml,
			// which strips the prefix first.
			switch (name) {
			case XML_KeyName:
				KeyName = GetXmlText(reader);
				Debugging.TRACE_EVENT(TraceEventType.Information, EMTraceSource.Soap, _mn + ":KeyName " + KeyName);
				break;
			case XML_KeyValue:
				// This reads into the instance made by initializeProperties, so it depends on
				// KeyValue still being non-null when the element is reached.
				KeyValue.ReadXml(reader);
                break;
            case XML_RetrievalMethod:
                RetrievalMethod = GetXmlText(reader);
                Debugging.TRACE_EVENT(TraceEventType.Information, EMTraceSource.Soap, _mn + ":RetrievalMethod " + RetrievalMethod);
				break;
			case XML_X509Data:
                // A fresh object is created for each X509Data element, replacing any earlier one,
                // and then reads its own children.
                X509Data = new X509Data();
				X509Data.ReadXml(reader);
                Debugging.TRACE_EVENT(TraceEventType.Information, EMTraceSource.Soap, _mn + ":X509Data " + (X509Data == null ? null : X509Data.ToString()));
				break;
			case XML_PGPData:
				PGPData = GetXmlText(reader);
                Debugging.TRACE_EVENT(TraceEventType.Information, EMTraceSource.Soap, _mn + ":PGPData " + PGPData);
				break;
			case XML_SPKIData:
				SPKIData = GetXmlText(reader);
                Debugging.TRACE_EVENT(TraceEventType.Information, EMTraceSource.Soap, _mn + ":SPKIData " + SPKIData);
				break;
			case XML_MgmtData:
				MgmtData = GetXmlText(reader);
                Debugging.TRACE_EVENT(TraceEventType.Information, EMTraceSource.Soap, _mn + ":MgmtData " + MgmtData);
				break;
			default:
				// An unrecognised element is only traced as an error. No exception is thrown and
				// no property changes.
				Debugging.TRACE_EVENT(TraceEventType.Error, EMTraceSource.Error, _mn + ": unknown element: " + reader.Name);
				break;
			}
		}

		protected override void ToHashtable(Hashtable hashtable) {
			const string _mn = className + "::ToHashtable";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, EMTraceSource.Soap, _mn );

			// Hashtable.Add throws ArgumentException if the key is already present, so the table
			// passed in must not already hold any of these keys.
			if (KeyName != null) hashtable.Add(XML_KeyName, KeyName);
            // Nested objects go in as their own Hashtable, which FromHashtable later casts back
            // with (Hashtable).
            if (KeyValue != null) hashtable.Add(XML_KeyValue, KeyValue.ToHashtable());
            if (RetrievalMethod != null) hashtable.Add(XML_RetrievalMethod, RetrievalMethod);
            if (X509Data != null) hashtable.Add(XML_X509Data, X509Data.ToHashtable());
            if (PGPData != null) hashtable.Add(XML_PGPData, PGPData);
            if (SPKIData != null) hashtable.Add(XML_SPKIData, SPKIData);
            if (MgmtData != null) hashtable.Add(XML_MgmtData, MgmtData);
		}

		protected override void FromHashtable(DictionaryEntry entry) {
			const string _mn = className + "::FromHashtable";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, EMTraceSource.Soap, _mn );

			// The key must be a string, or this cast throws. Values are cast to string or
			// Hashtable per key, so a value of the wrong type throws InvalidCastException, while a
			// null value is stored as null.
			string key = (string)entry.Key;
			switch (key) {
			case XML_KeyName:
				KeyName = (string)entry.Value;
				Debugging.TRACE_EVENT(TraceEventType.Information, EMTraceSource.Soap, _mn + ":KeyName " + KeyName);
				break;
			case XML_KeyValue:
                // A new KeyValue replaces the one made by the constructor, so values from any
                // earlier KeyValue entry are discarded.
                KeyValue = new KeyValue();
                KeyValue.FromHashtable((Hashtable)entry.Value);
				break;
            case XML_RetrievalMethod:
                RetrievalMethod = (string)entry.Value;
                Debugging.TRACE_EVENT(TraceEventType.Information, EMTraceSource.Soap, _mn + ":RetrievalMethod " + RetrievalMethod);
				break;
			case XML_X509Data:
                X509Data = new X509Data();
                X509Data.FromHashtable((Hashtable)entry.Value);
                Debugging.TRACE_EVENT(TraceEventType.Information, EMTraceSource.Soap, _mn + ":X509Data " + (X509Data == null ? null : X509Data.ToString()));
				break;
			case XML_PGPData:
				PGPData = (string)entry.Value;
                Debugging.TRACE_EVENT(TraceEventType.Information, EMTraceSource.Soap, _mn + ":PGPData " + PGPData);
				break;
			case XML_SPKIData:
				SPKIData = (string)entry.Value;
                Debugging.TRACE_EVENT(TraceEventType.Information, EMTraceSource.Soap, _mn + ":SPKIData " + SPKIData);
				break;
			case XML_MgmtData:
				MgmtData = (string)entry.Value;
                Debugging.TRACE_EVENT(TraceEventType.Information, EMTraceSource.Soap, _mn + ":MgmtData " + MgmtData);
				break;
			default:
				// An unknown key is traced and skipped without throwing.
				Debugging.TRACE_EVENT(TraceEventType.Error, EMTraceSource.Error, _mn + ": " + key);
				break;
			}
		}
		#endregion

		#region private methods
		private void initializeProperties() {
			const string _mn = className + "::initializeProperties";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, EMTraceSource.Soap, _mn );

            // The end-element name is set to the same name WriteXml uses for this element's tags.
            ReadXmlEndElementName = XML_KeyInfo;
			KeyName = null;
            // This is the only member that starts out non-null. ParseXml depends on it, and it
            // makes WriteXml always emit a KeyValue element.
            KeyValue = new KeyValue();
            RetrievalMethod = null;
            X509Data = null;
            PGPData = null;
            SPKIData = null;
            MgmtData = null;
		}

		/// <summary>
		/// Compares two objects and returns a bool indicating equality.
		/// </summary>
		/// <param name="a">The first object.</param>
		/// <param name="b">The second object.</param>
		/// <returns>false if the objects are not equal. true if they are equal.</returns>
		private Boolean equals(KeyInfo a, KeyInfo b) {
			const string _mn = className + "::equals";
			Debugging.TRACE_EVENT(TraceEventType.Verbose, EMTraceSource.Soap, _mn );

			// The method is static in effect: it reads only a and b, never this.
			if (a == null && b == null) { // both null, so they are equal
				return true;
			} else if (a == null || b == null) { // one is null and the other not so they are not equal
				return false;
			} else {
                // String != compares by value, so two nulls match, but null and "" do not. For
                // example, KeyName null versus "" makes Equals false, while IsSimilar would ignore
                // both.
                if (a.KeyName != b.KeyName) return false;
                if (a.RetrievalMethod != b.RetrievalMethod) return false;
                if (a.PGPData != b.PGPData) return false;
                if (a.SPKIData != b.SPKIData) return false;
                if (a.MgmtData != b.MgmtData) return false;

                // The two sides must agree on whether the member is null before their nested
                // Equals is called.
                if (a.KeyValue == null && b.KeyValue != null) return false;
                if (a.KeyValue != null && b.KeyValue == null) return false;
                if (a.KeyValue != null && b.KeyValue != null) {
                    if (!a.KeyValue.Equals(b.KeyValue)) return false;
                }

                if (a.X509Data == null && b.X509Data != null) return false;
                if (a.X509Data != null && b.X509Data == null) return false;
                if (a.X509Data != null && b.X509Data != null) {
                    if (!a.X509Data.Equals(b.X509Data)) return false;
                }

                return true;
			}
		}
		#endregion
	}
	#endregion

    #region X509Data
    //----------------------------------------------------------------
    // X509Data
    //----------------------------------------------------------------
    /// <summary>
    /// Represents the X509Data XML Element.
    /// </summary>
    [XmlRoot(XML_X509Data)]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class X509Data : JsonSerializableBase {
        #region Public Constants
        /// <summary>
        /// Represents the <X509Data> XML element.
        /// </summary>
        public const string XML_X509Data = "X509Data";
        #endregion

        #region Private Constants
        /// <summary>
        /// Used only to build trace labels. The XML_ constants below double as hashtable keys.
        /// </summary>
        private const string className = "X509Data";
        private const string XML_X509SubjectName = "X509SubjectName";
        private const string XML_X509Certificate = "X509Certificate";
        #endregion

        #region Constructor
        /// <summary>
        /// Initialize a new instance of this class.
        /// </summary>
        public X509Data() {
            const string _mn = className + "::X509Data";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, EMTraceSource.Soap, _mn );

            initializeProperties();
        }
        #endregion

        #region Properties
        [XmlElement(XML_X509SubjectName, IsNullable = false)]
        public string X509SubjectName { get; set; }

        [XmlElement(XML_X509Certificate, IsNullable = false)]
        public string X509Certificate { get; set; }
        #endregion

        #region public methods
        public override void WriteXml(XmlWriter writer) {
            const string _mn = className + "::WriteXml";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, EMTraceSource.Soap, _mn );

            // The subject name is written before the certificate, and a null member is left out
            // entirely.
            writer.WriteStartElement(XML_X509Data); // make root element name simple
            if (X509SubjectName != null) WriteString(writer, XML_X509SubjectName, X509SubjectName);
            if (X509Certificate != null) WriteString(writer, XML_X509Certificate, X509Certificate);
            writer.WriteEndElement();
        }

        public override Boolean Equals(object obj) {
            const string _mn = className + "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, EMTraceSource.Soap, _mn );

            if (obj == null) return false;
            X509Data value = obj as X509Data;
            // Only X509Data instances, or instances of types derived from it, reach the
            // member-by-member comparison.
            if (value == null) return false;
            return equals(this, value);
        }

        public virtual Boolean Equals(X509Data value) {
            const string _mn = className + "::Equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, EMTraceSource.Soap, _mn );

            if (value == null) return false;
            return equals(this, value);
        }

        public override Int32 GetHashCode() {
            const string _mn = className + "::GetHashCode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, EMTraceSource.Soap, _mn );

            // Nulls are mapped to "" first, so an instance with both members null hashes to
            // "".GetHashCode() XOR "".GetHashCode(), which is 0. Both members take part, matching
            // equals, which compares both.
            return (X509SubjectName ?? string.Empty).GetHashCode() ^ (X509Certificate ?? string.Empty).GetHashCode();
        }

        /// <summary>
        /// Like KeyInfo.IsSimilar, this checks only the members that are non-empty on this
        /// instance. An instance with both members empty is similar to any non-null X509Data.
        /// </summary>
        public Boolean IsSimilar(X509Data x509Data) {
             const string _mn = className + "::IsSimilar";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, EMTraceSource.Soap, _mn );

            if (x509Data == null) {
                return false;
            } else {
                if (!string.IsNullOrEmpty(X509SubjectName)) {
                    if (!X509SubjectName.Equals(x509Data.X509SubjectName)) return false;
                }

                if (!string.IsNullOrEmpty(X509Certificate)) {
                    if (!X509Certificate.Equals(x509Data.X509Certificate)) return false;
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
            string name = reader.Name;
            // The namespace prefix is removed before matching. For example, "ds:X509Certificate"
            // splits into ["ds", "X509Certificate"], and the last part is kept. A name with no
            // colon is used unchanged.
            if (!string.IsNullOrEmpty(name)) {
                if (name.Contains(':')) {
                    string[] elements = name.Split(new char[] { ':' });
                    if (elements != null && elements.Length > 1) {
                        name = elements[elements.Length - 1];
                    }
                }
            }
            switch (name) {
            case XML_X509SubjectName:
                X509SubjectName = GetXmlText(reader);
                Debugging.TRACE_EVENT(TraceEventType.Information, EMTraceSource.Soap, _mn + ":X509SubjectName " + X509SubjectName);
                break;
            case XML_X509Certificate:
                X509Certificate = GetXmlText(reader);
                Debugging.TRACE_EVENT(TraceEventType.Information, EMTraceSource.Soap, _mn + ":X509Certificate " + X509Certificate);
                break;
            default:
                // The trace shows reader.Name with its prefix still attached, not the stripped
                // name.
                Debugging.TRACE_EVENT(TraceEventType.Error, EMTraceSource.Error, _mn + ": unknown element: " + reader.Name);
                break;
            }
        }

        protected override void ToHashtable(Hashtable hashtable) {
            const string _mn = className + "::ToHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, EMTraceSource.Soap, _mn );

            // Hashtable.Add throws if either key is already in the table passed in.
            if (X509SubjectName != null) hashtable.Add(XML_X509SubjectName, X509SubjectName);
            if (X509Certificate != null) hashtable.Add(XML_X509Certificate, X509Certificate);
        }

        protected override void FromHashtable(DictionaryEntry entry) {
            const string _mn = className + "::FromHashtable";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, EMTraceSource.Soap, _mn );

            // A non-string key or value makes the cast throw, while a null value just clears the
            // member.
            string key = (string)entry.Key;
            switch (key) {
            case XML_X509SubjectName:
                X509SubjectName = (string)entry.Value;
                Debugging.TRACE_EVENT(TraceEventType.Information, EMTraceSource.Soap, _mn + ":X509SubjectName " + X509SubjectName);
                break;
            case XML_X509Certificate:
                X509Certificate = (string)entry.Value;
                Debugging.TRACE_EVENT(TraceEventType.Information, EMTraceSource.Soap, _mn + ":X509Certificate " + X509Certificate);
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

            // The end-element name is set to the same name WriteXml uses for this element.
            ReadXmlEndElementName = XML_X509Data;
            X509SubjectName = null;
            X509Certificate = null;
        }

        /// <summary>
        /// Compares two objects and returns a bool indicating equality.
        /// </summary>
        /// <param name="a">The first object.</param>
        /// <param name="b">The second object.</param>
        /// <returns>false if the objects are not equal. true if they are equal.</returns>
        private Boolean equals(X509Data a, X509Data b) {
            const string _mn = className + "::equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, EMTraceSource.Soap, _mn );

            if (a == null && b == null) { // both null, so they are equal
                return true;
            } else if (a == null || b == null) { // one is null and the other not so they are not equal
                return false;
            } else {
                // Both members are compared by string value, and null only equals null.
                if (a.X509SubjectName != b.X509SubjectName) return false;
                if (a.X509Certificate != b.X509Certificate) return false;

                return true;
            }
        }
        #endregion
    }
    #endregion

    #region KeyInfoTest
    //----------------------------------------------------------------
    // KeyInfoTest
    //----------------------------------------------------------------
	/// <summary>
	/// Represents the KeyInfoTest which is used to test the KeyInfo object.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class KeyInfoTest {

		#region Constructor
		/// <summary>
		/// Initialize a new instance of this class.
		/// </summary>
		public KeyInfoTest() {
			// Any exception in the round trip, including a null keyInfo when the as-cast fails, is
			// caught and traced instead of escaping the constructor.
			try {
				Type thisType = typeof(KeyInfo);
				string resultText = "<KeyInfo><KeyValue><RSAKeyValue><Modulus>xpVvSZiG8aJgbJZZJB0sOkGeGetDrQs0m/McENvtjuG3Fh8L6oMbxZ4m1aVY58kwUyeOB5UFZNC51rWEeI7q+E0LVGRniZ9RkkPOscYRRz842NiPvKwRe9GDcvMgQTHGTXRLDaJu5skpgU6qZWLVwpnz6ZPC3b265O/PlqQAkBZDzRn/xXRY8ZbuXH6JC03Xc5GasfsQsG5wnKljmGN37q1GdglxezsVKjpTUnv0xT0HOXToXAG454cXkq7Z9aZ7SvdxTou/ZftkIkBG3Mw7cB2KMB8GqwTWVA/HOsn22qGMBOJbzO/2evPSqoDkx0i15RajzCNs0u5uT0o2VR+Oow==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue></KeyValue></KeyInfo>";
				System.Text.Encoding e = System.Text.Encoding.GetEncoding("UTF-8");
				MemoryStream ms = new MemoryStream(e.GetBytes(resultText));
				Stopwatch st = new Stopwatch();
				st.Start();
				KeyInfo keyInfo = null;
				using (XmlReader xr = XmlReader.Create(ms)) {
					// MoveToContent skips the declaration and any whitespace, leaving the reader
					// on the root KeyInfo element before deserializing.
					xr.MoveToContent();
					keyInfo = XmlSerializableBase.DeserializeObject(xr, thisType) as KeyInfo;
				}
				// The stopwatch is read after the reader is disposed, so the figure includes the
				// whole parse.
				long sd = st.ElapsedMilliseconds;
				Debugging.TRACE_EVENT(TraceEventType.Critical, EMTraceSource.Performance, "deserialize: " + sd.ToString());

				StringBuilder sb = new StringBuilder();
				XmlWriterSettings xws = new XmlWriterSettings();
				// With no XML declaration, the output begins at the KeyInfo tag and can be
				// compared directly with the input text.
				xws.OmitXmlDeclaration = true;
				using (XmlWriter xw = XmlWriter.Create(sb, xws)) {
					// The stopwatch restarts inside the using block, and the reading taken after
					// disposal includes the writer's final flush into sb.
					st.Restart();
					keyInfo.WriteXml(xw);
				}
				sd = st.ElapsedMilliseconds;
				Debugging.TRACE_EVENT(TraceEventType.Critical, EMTraceSource.Performance, "serialize: " + sd.ToString());
				// The serialized text is traced so it can be compared by eye with resultText.
				Debugging.TRACE_EVENT(TraceEventType.Critical, EMTraceSource.Soap, sb.ToString());
			} catch(Exception ex) {
				Debugging.TRACE_EVENT(TraceEventType.Error, EMTraceSource.Error, ex.ToString());
			}
		}

		#endregion
    }
    #endregion
}
