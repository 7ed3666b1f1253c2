/*
 * Maps an XML-DSig Signature element to an object and back, in two ways: XML reading and writing,
 * and a Hashtable form built and read by the JSON base class. On read, ParseXml handles one child
 * element at a time. It fills SignatureValue directly, passes SignedInfo and KeyInfo to their own
 * readers, and collects Object texts in objectList. ReadXml and FromHashtable clear that list
 * first and copy it into the Object array afterwards. Equality compares every field and Object
 * order matters, while IsSimilar checks only the fields set on this instance. SignatureTest runs
 * one parse-and-serialize round trip on a fixed document and traces the timings.
 */
namespace CommonLibrary.Protocol.XML.Security
{
	using System;
	using System.Collections.Generic;
	using System.Collections;
	using System.Diagnostics;
	using System.Xml.Serialization;
	using System.Xml;
	using System.IO;
	using System.Text;
	using System.Linq;
	using System.Runtime.InteropServices;


	/// <summary>
	/// <remarks>
	/// References http://www.w3.org/TR/xmldsig-core/schema.xsd
	/// </remarks>
	/// </summary>
	[XmlRoot("Signature", Namespace = XML_NAMESPACE)]
	[ComVisible(false)]
	public class Signature : CommonLibrary.Protocol.JSON.JsonSerializableBase
	{
		#region constants
		public const string XML_Signature = "Signature";
		public const string XML_NAMESPACE = "http://www.w3.org/2000/09/xmldsig#";
		/// <summary>
		/// Prefix for every trace message here; each method appends its own "::Name".
		/// </summary>
		private const string className = "Signature";

		private const string XML_SignedInfo = "SignedInfo";
		private const string XML_SignatureValue = "SignatureValue";
		private const string XML_KeyInfo = "KeyInfo";
		private const string XML_Object = "Object";
		#endregion

		/// <summary>
		/// Scratch buffer for Object texts met during a read. It is created once in
		/// initializeProperties and reused, so it must be cleared at the start of each read, or
		/// texts from an earlier read would be carried over.
		/// </summary>
		List<string> objectList;
		#region properties

		[XmlElementAttribute("SignedInfo", IsNullable = false)]
		public SignedInfo SignedInfo { get; set; }

		[XmlElementAttribute("SignatureValue", IsNullable = false)]
		public string SignatureValue { get; set; }

		[XmlElementAttribute("KeyInfo", IsNullable = false)]
		public KeyInfo KeyInfo { get; set; }

		/// <summary>
		/// Null when no Object children were read; WriteXml, ToHashtable and IsSimilar all treat
		/// null and an empty array alike.
		/// </summary>
		[XmlElementAttribute("Object", IsNullable = true)]
		public string[] Object { get; set; }
		#endregion

		public Signature()
		{
			string method = "::Signature";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, 16, className + method );

			// Must run before any read: ReadXml and FromHashtable call Clear on objectList, and
			// ParseXml calls ReadXml on SignedInfo and KeyInfo without null checks.
			this.initializeProperties();
		}

		public override void ReadXml( XmlReader reader, string endElementName )
		{
			string method = "::ReadXml";

			Debugging.TRACE_EVENT( TraceEventType.Verbose, 16, className + method );

			// Clears texts left by an earlier read of the same instance, so reading twice does not
			// double the Object array.
			objectList.Clear();

			base.ReadXml( reader, endElementName );

			// When no Object element was read, Object keeps whatever value it already had, which
			// is null for a fresh instance.
			if ( objectList.Count > 0 )
			{
				Object = objectList.ToArray();
			}
		}

		public override void WriteXml( XmlWriter writer )
		{
			string method = "::WriteXml";

			Debugging.TRACE_EVENT( TraceEventType.Verbose, 16, className + method );

			writer.WriteStartElement( XML_Signature );

			if ( SignedInfo != null )
			{
				SignedInfo.WriteXml( writer );
			}

			// Unlike SignedInfo and KeyInfo, SignatureValue has no null guard here; WriteString
			// receives it as is.
			WriteString( writer, XML_SignatureValue, SignatureValue );

			if ( KeyInfo != null )
			{
				KeyInfo.WriteXml( writer );
			}

			if ( Object != null && Object.Length > 0 )
			{
				// Each Object text becomes its own Object element, in array order, the same way
				// ParseXml collects them.
				foreach ( string item in Object )
				{
					WriteString( writer, XML_Object, item );
				}
			}

			writer.WriteEndElement();
		}

		public override void FromHashtable( Hashtable hashtable )
		{
			string method = "::FromHashtable";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, 16, className + method );

			// Same reset as in ReadXml. The entry-level FromHashtable appends Object texts to
			// objectList, so they are copied into Object only after the base pass over all
			// entries.
			objectList.Clear();

			base.FromHashtable( hashtable );
			if ( objectList.Count > 0 )
			{
				Object = objectList.ToArray();
			}
		}

		public override bool Equals( object obj )
		{
			string method = "::Equals";

			Debugging.TRACE_EVENT( TraceEventType.Verbose, 16, className + method );

			// Null and objects that are not a Signature compare unequal; the field comparison
			// itself is in equals.
			if ( obj == null )
			{
				return false;
			}

			Signature target = obj as Signature;
			if ( target == null )
			{
				return false;
			}

			return equals( this, target );
		}

		public virtual bool Equals( Signature value )
		{
			string method = "::Equals";

			Debugging.TRACE_EVENT( TraceEventType.Verbose, 16, className + method );

			if ( value == null )
			{
				return false;
			}

			return equals( this, value );
		}

		public override int GetHashCode()
		{
			string method = "::GetHashCode";

			Debugging.TRACE_EVENT( TraceEventType.Verbose, 16, className + method );

			// Hashes only SignatureValue. equals requires identical SignatureValue strings, so
			// equal signatures always hash alike; a null value hashes to 0.
			return SignatureValue == null ? 0 : SignatureValue.GetHashCode();
		}

		/// <summary>
		/// One-way match against a candidate: each field that is set on this instance must match
		/// the candidate, and fields left null or empty here are ignored. For example, an empty
		/// SignatureValue here accepts any candidate value, but "abc" here requires exactly "abc"
		/// in the candidate.
		/// </summary>
		public bool IsSimilar( Signature signature )
		{
			string method = "::IsSimilar";

			Debugging.TRACE_EVENT( TraceEventType.Verbose, 16, className + method );

			// IsSimilar means that comparing signature
			// not all property are checked

			if ( signature == null )
			{
				return false;
			}
			if ( signature == null )
			{
				return false;
			}

			if ( !String.IsNullOrEmpty( SignatureValue ) )
			{
				if ( SignatureValue != signature.SignatureValue )
				{
					return false;
				}
			}

			if ( SignedInfo != null )
			{
				if ( signature.SignedInfo == null )
				{
					return false;
				}
				if ( !SignedInfo.IsSimilar( signature.SignedInfo ) )
				{
					return false;
				}
			}
			if ( KeyInfo != null )
			{
				if ( signature.KeyInfo == null )
				{
					return false;
				}
				if ( !KeyInfo.IsSimilar( signature.KeyInfo ) )
				{
					return false;
				}
			}

			// For Object, one common text is enough: the flag turns true as soon as any candidate
			// text equals any text here, so {"a","b"} is similar to {"b","z"} but not to {"z"}. An
			// empty candidate array leaves the flag false and fails.
			if ( Object != null && Object.Length > 0 )
			{
				if ( signature.Object == null )
				{
					return false;
				}

				bool same = false;
				for ( int inLoop = 0; inLoop < signature.Object.Length; ++inLoop )
				{
					for ( int i = 0; i < Object.Length; ++i )
					{
						if ( Object[ i ] == signature.Object[ inLoop ] )
						{
							same = true;

							// break
							i = Object.Length;
							break;
						}
					}
				}
				if ( !same )
				{
					return false;
				}
			}

			return true;
		}

		protected override void ParseXml( XmlReader reader )
		{
			string method = "::ParseXml";

			Debugging.TRACE_EVENT( TraceEventType.Verbose, 16, className + method );

			// Element names may carry a namespace prefix, and only the part after the last colon
			// is matched, so "ds:SignedInfo" and "SignedInfo" both reach the SignedInfo case.
			string name = reader.Name;

			if ( !string.IsNullOrEmpty( name ) )
			{
				if ( name.Contains( ':' ) )
				{
					string[] elements = name.Split( ':' );
					if ( elements != null && elements.Length > 1 )
					{
						name = elements[ elements.Length - 1 ];
					}
				}
			}

			switch ( name )
			{
				case XML_SignedInfo:
					// SignedInfo and KeyInfo are filled in place on the instances created in
					// initializeProperties, so a property set to null beforehand would make these
					// calls throw.
					this.SignedInfo.ReadXml( reader );
					break;

				case XML_SignatureValue:
					SignatureValue = GetXmlText( reader );
					Debugging.TRACE_EVENT( TraceEventType.Information, 16, className + method + ":SignatureValue " + SignatureValue.Length.ToString() );
					break;

				case XML_KeyInfo:
					// KeyInfo.ReadXml receives the name with its prefix already stripped, as its
					// end element name.
					this.KeyInfo.ReadXml( reader, name );
					break;

				case XML_Object:
					string obj = GetXmlText( reader );
					objectList.Add( obj );
					Debugging.TRACE_EVENT( TraceEventType.Verbose, 16, className + method + ":Object " + Object );
					break;

				default:
					// Unknown children are traced at error level together with their text, and are
					// otherwise ignored.
					Debugging.TRACE_EVENT( TraceEventType.Error, 2, className + method + ": unknown element: " + reader.Name + ": " + GetXmlText( reader ) );
					break;
			}
		}

		/// <summary>
		/// Keys match the XML element names, so FromHashtable can map them back. Null SignedInfo
		/// and KeyInfo are left out, while SignatureValue is always added. The Object texts go in
		/// one list under the Object key.
		/// </summary>
		protected override void ToHashtable( Hashtable hashtable )
		{
			string method = "::ToHashtable";

			Debugging.TRACE_EVENT( TraceEventType.Verbose, 16, className + method );

			if ( SignedInfo != null )
			{
				hashtable.Add( XML_SignedInfo, SignedInfo.ToHashtable() );
			}
			// Added even when null or empty, so FromHashtable always receives a SignatureValue
			// key. Hashtable.Add would throw if the table already held any of these keys.
			hashtable.Add( XML_SignatureValue, SignatureValue );
			if ( KeyInfo != null )
			{
				hashtable.Add( XML_KeyInfo, KeyInfo.ToHashtable() );
			}

			if ( Object != null && Object.Length > 0 )
			{
				// An ArrayList rather than the string array, because FromHashtable casts the
				// Object value to ArrayList.
				ArrayList list = new ArrayList();
				foreach ( string item in Object )
				{
					list.Add( item );
				}
				hashtable.Add( XML_Object, list );
			}
		}

		protected override void FromHashtable( DictionaryEntry entry )
		{
			string method = "::FromHashtable";

			Debugging.TRACE_EVENT( TraceEventType.Verbose, 16, className + method );

			// Keys are the element-name constants written by ToHashtable. The values must have the
			// types ToHashtable gave them, or the casts below throw InvalidCastException.
			string key = (string) entry.Key;

			switch ( key )
			{
				case XML_SignedInfo:
					// A fresh SignedInfo replaces the one from initializeProperties before it is
					// filled.
					SignedInfo = new SignedInfo();
					SignedInfo.FromHashtable( (Hashtable) entry.Value );
					break;

				case XML_SignatureValue:
					SignatureValue = (string) entry.Value;
					break;

				case XML_KeyInfo:
					KeyInfo = new KeyInfo();
					KeyInfo.FromHashtable( (Hashtable) entry.Value );
					break;

				case XML_Object:
					// Appends to objectList instead of setting Object; the public FromHashtable
					// copies the list into Object once all entries are processed.
					foreach ( object obj in (ArrayList) entry.Value )
					{
						objectList.Add( (string) obj );
					}
					Debugging.TRACE_EVENT( TraceEventType.Verbose, 16, className + method + ":Object " + Object );
					break;

				default:
					Debugging.TRACE_EVENT( TraceEventType.Error, 2, className + method + ": " + key );
					break;
			}
		}

		private void initializeProperties()
		{
			string method = "::initializeProperties";

			Debugging.TRACE_EVENT( TraceEventType.Verbose, 16, className + method );

			// Sets the defaults that every read relies on: an empty SignatureValue, fresh
			// SignedInfo and KeyInfo for ParseXml to fill, Object null until texts are read, and
			// Signature as the element name that ends a read.
			objectList = new List<string>();
			ReadXmlEndElementName = XML_Signature;
			SignatureValue = string.Empty;
			SignedInfo = new SignedInfo();
			KeyInfo = new KeyInfo();
			Object = null;
		}

		/// <summary>
		/// Field-by-field equality. SignatureValue is compared with ordinal string ==, and
		/// SignedInfo and KeyInfo through their Equals, with null equal only to null. Object is
		/// compared element by element in order, so {"a","b"} differs from {"b","a"} and null
		/// differs from an empty array.
		/// </summary>
		private bool equals( Signature a, Signature b )
		{
			string method = "::equals";

			Debugging.TRACE_EVENT( TraceEventType.Verbose, 16, className + method );

			if ( a == null && b == null )
			{
				return true;
			}
			else if ( a == null || b == null )
			{
				return false;
			}
			else if ( a.SignatureValue != b.SignatureValue )
			{
				return false;
			}

			else if ( a.SignedInfo == null && b.SignedInfo != null )
			{
				return false;
			}
			else if ( a.SignedInfo != null && b.SignedInfo == null )
			{
				return false;
			}
			else if ( a.SignedInfo != null && b.SignedInfo != null )
			{
				if ( !a.SignedInfo.Equals( b.SignedInfo ) )
				{
					return false;
				}
			}

			if ( a.KeyInfo == null && b.KeyInfo != null )
			{
				return false;
			}
			else if ( a.KeyInfo != null && b.KeyInfo == null )
			{
				return false;
			}
			else if ( a.KeyInfo != null && b.KeyInfo != null )
			{
				if ( !a.KeyInfo.Equals( b.KeyInfo ) )
				{
					return false;
				}
			}

			if ( a.Object == null && b.Object != null )
			{
				return false;
			}
			else if ( a.Object != null && b.Object == null )
			{
				return false;
			}
			else if ( a.Object != null && b.Object != null )
			{
				if ( !( a.Object.Length == b.Object.Length ) )
				{
					return false;
				}
				for ( int index = 0; index < a.Object.Length; ++index )
				{
					if ( a.Object[ index ] != b.Object[ index ] )
					{
						return false;
					}
				}
			}

			return true;
		}
	}

	[ComVisible(false)]
	public class SignatureTest
	{
		/// <summary>
		/// Parses the fixed document with XmlSerializableBase.DeserializeObject, serializes the
		/// result back with XmlSerializer, and traces both elapsed times and the output. Any
		/// exception is caught and traced, so constructing this class does not throw.
		/// </summary>
		public SignatureTest()
		{
			var type = typeof( Signature );
			var content = "<?xml version=\"1.0\" encoding=\"ISO-8859-1\"?><Signature xmlns=\"http://www.w3.org/2000/09/xmldsig#\"><SignedInfo><CanonicalizationMethod Algorithm=\"http://www.w3.org/TR/2001/REC-xml-c14n-20010315#WithComments\"/><SignatureMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#rsa-sha1\"/><Reference URI=\"\"><Transforms><Transform Algorithm=\"http://www.w3.org/2000/09/xmldsig#enveloped-signature\"/></Transforms><DigestMethod Algorithm=\"http://www.w3.org/2000/09/xmldsig#sha1\"/><DigestValue>xawTFEMnZGUK6sPMTWA1uWcXSeI=</DigestValue></Reference></SignedInfo><SignatureValue>ul8c5qEo1aXDMrg9LZId/oqnAdu27gAKqes47Oi/W6ZLxeKwsD40kcZ3Qfj2lwxxxLdZzkiHIRY2kdmECLeLbbWRVc4td8ogJFkr4uljPMq8bk1MALXe9dbcGe3iZ9kCQnpNBRXbmlJTXba9pnNS9SqNj6JML1JpcOf5O3uXuHI7xajemXxAd6TNQxzDNpmk9IUWz1Lx1mHQBiAKNImPYThVtGlRs0rA8YkWuYqhd9xBhhvPfSzXIvhYtJVOEixhkTVYfDhToNwZymm9UgJb5tFqw1gLFk0A9EZGbO7SK6gu0xBnb0yr8/RNPQBjJxNwWARacpGEhQx3u+LFTtFmoA==</SignatureValue><KeyInfo><KeyValue><RSAKeyValue><Modulus>xpVvSZiG8aJgbJZZJB0sOkGeGetDrQs0m/McENvtjuG3Fh8L6oMbxZ4m1aVY58kwUyeOB5UFZNC51rWEeI7q+E0LVGRniZ9RkkPOscYRRz842NiPvKwRe9GDcvMgQTHGTXRLDaJu5skpgU6qZWLVwpnz6ZPC3b265O/PlqQAkBZDzRn/xXRY8ZbuXH6JC03Xc5GasfsQsG5wnKljmGN37q1GdglxezsVKjpTUnv0xT0HOXToXAG454cXkq7Z9aZ7SvdxTou/ZftkIkBG3Mw7cB2KMB8GqwTWVA/HOsn22qGMBOJbzO/2evPSqoDkx0i15RajzCNs0u5uT0o2VR+Oow==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue></KeyValue></KeyInfo></Signature>";

			try
			{
				var utf8 = Encoding.GetEncoding( "UTF-8" );
				var stream_in = new MemoryStream( utf8.GetBytes( content ) );

				Stopwatch stopWatch = new Stopwatch();
				stopWatch.Start();

				Signature signature = null;

				using ( var reader = XmlReader.Create( stream_in ) )
				{
					reader.MoveToContent();
					signature = XmlSerializableBase.DeserializeObject( reader, type ) as Signature;
				}

				long msec = stopWatch.ElapsedMilliseconds;
				Debugging.TRACE_EVENT( TraceEventType.Critical, 8, "deserialize: " + msec.ToString() );

				var stream_out = new System.IO.MemoryStream();
				var writerSetting = new XmlWriterSettings();
				writerSetting.Encoding = utf8;
				writerSetting.ConformanceLevel = ConformanceLevel.Document;

				var ns = new XmlSerializerNamespaces();
				// Maps the empty prefix to the XML-DSig namespace so the output uses it as the
				// default namespace instead of a generated prefix.
				ns.Add( "", Signature.XML_NAMESPACE );

				using ( XmlWriter writer = XmlWriter.Create( stream_out, writerSetting ) )
				{
					// Restart zeroes the stopwatch so the serialize time excludes the deserialize
					// time.
					stopWatch.Restart();

					var serializer = new XmlSerializer( type );
					serializer.Serialize( writer, signature, ns );
				}

				msec = stopWatch.ElapsedMilliseconds;
				Debugging.TRACE_EVENT( TraceEventType.Critical, 8, "serialize: " + msec.ToString() );
				// Substring(1) drops the first character, the byte order mark that the UTF-8
				// encoding from GetEncoding writes at the start of the stream.
				Debugging.TRACE_EVENT( TraceEventType.Critical, 16, Encoding.UTF8.GetString( stream_out.ToArray() ).Substring( 1 ) );
			}
			catch ( Exception e )
			{
				Debugging.TRACE_EVENT( TraceEventType.Error, 2, e.ToString() );
			}
		}
	}
}
