/*
 * Maps the XML-DSig SignedInfo element, with its canonicalization method, signature method and
 * Reference list, to an object and back, both through XML and through the Hashtable form of the
 * JSON base class. ParseXml handles one child element at a time: it fills the two method objects
 * in place and collects each new Reference in referenceList. ReadXml and FromHashtable clear that
 * list first and copy it into the Reference array after the base pass. Equality compares all
 * fields and Reference order matters, while IsSimilar checks only what is set on this instance.
 * SignedInfoTest parses a fixed fragment and writes it back through WriteXml, tracing the timings.
 */
namespace CommonLibrary.Protocol.XML.Security
{
	using System;
	using System.Collections.Generic;
	using System.Collections;
	using System.Diagnostics;
	using System.Xml.Serialization;
	using System.Xml;
	using System.Text;
	using System.IO;
	using System.Linq;
	using System.Runtime.InteropServices;


	[XmlRoot("SignedInfo")]
	[ComVisible(false)]
	public class SignedInfo : CommonLibrary.Protocol.JSON.JsonSerializableBase
	{
		#region constants
		public const string XML_SignedInfo = "SignedInfo";
		private const string className = "SignedInfo";

		private const string XML_CanonicalizationMethod = "CanonicalizationMethod";
		private const string XML_SignatureMethod = "SignatureMethod";
		private const string XML_Reference = "Reference";
		#endregion

		/// <summary>
		/// Reused scratch list for the References read in one pass. It is cleared at the start of
		/// each read, so an instance read twice does not collect References from both reads.
		/// </summary>
		List<Reference> referenceList;
		#region properties

		[XmlElementAttribute("CanonicalizationMethod", IsNullable = true)]
		public CanonicalizationMethod CanonicalizationMethod { get; set; }

		[XmlElementAttribute("SignatureMethod", IsNullable = true)]
		public SignatureMethod SignatureMethod { get; set; }

		/// <summary>
		/// Null until at least one Reference has been read; a read with no Reference elements
		/// leaves the previous value in place.
		/// </summary>
		[XmlElementAttribute("Reference", IsNullable = true)]
		public Reference[] Reference { get; set; }
		#endregion

		public SignedInfo()
		{
			string method = "::SignedInfo";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, 16, className + method );

			initializeProperties();
		}

		public override void ReadXml( XmlReader reader, string endElementName )
		{
			string method = "::ReadXml";

			Debugging.TRACE_EVENT( TraceEventType.Verbose, 16, className + method );

			referenceList.Clear();

			base.ReadXml( reader, endElementName );

			// Copied only after the base read, because ParseXml appends to referenceList, not to
			// the array.
			if ( referenceList.Count > 0 )
			{
				Reference = referenceList.ToArray();
			}
		}

		public override void WriteXml( XmlWriter writer )
		{
			string method = "::WriteXml";

			Debugging.TRACE_EVENT( TraceEventType.Verbose, 16, className + method );

			writer.WriteStartElement( XML_SignedInfo );
			// Children are written in schema order, CanonicalizationMethod, then SignatureMethod,
			// then each Reference; null members are skipped rather than written as empty elements.
			if ( CanonicalizationMethod != null )
			{
				CanonicalizationMethod.WriteXml( writer );
			}
			if ( SignatureMethod != null )
			{
				SignatureMethod.WriteXml( writer );
			}
			if ( Reference != null && Reference.Length > 0 )
			{
				foreach ( Reference item in Reference )
				{
					item.WriteXml( writer );
				}
			}
			writer.WriteEndElement();
		}

		public override void FromHashtable( Hashtable hashtable )
		{
			string method = "::FromHashtable";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, 16, className + method );

			referenceList.Clear();

			base.FromHashtable( hashtable );
			if ( referenceList.Count > 0 )
			{
				Reference = referenceList.ToArray();
			}
		}

		public override bool Equals( object obj )
		{
			string method = "::Equals";

			Debugging.TRACE_EVENT( TraceEventType.Verbose, 16, className + method );

			if ( obj == null )
			{
				return false;
			}

			SignedInfo target = obj as SignedInfo;
			if ( target == null )
			{
				return false;
			}

			return equals( this, target );
		}

		public virtual bool Equals( SignedInfo value )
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

			// Hashes only the Reference count. equals requires equal lengths or both arrays null,
			// so equal objects share a hash; two SignedInfo objects with three References each
			// hash to 3 whatever the References hold.
			return ( Reference == null ) ? 0 : Reference.Length;
		}

		/// <summary>
		/// One-way match: each method set here must be similar to the candidate's method, and
		/// fields left null here are ignored, so a candidate with a method this instance lacks
		/// still passes.
		/// </summary>
		public bool IsSimilar( SignedInfo signedInfo )
		{
			string method = "::IsSimilar";

			Debugging.TRACE_EVENT( TraceEventType.Verbose, 16, className + method );

			// IsSimilar means that comparing signature
			// not all property are checked

			if ( signedInfo == null )
			{
				return false;
			}
			if ( signedInfo == null )
			{
				return false;
			}

			if ( CanonicalizationMethod != null )
			{
				if ( signedInfo.CanonicalizationMethod == null )
				{
					return false;
				}
				if ( !CanonicalizationMethod.IsSimilar( signedInfo.CanonicalizationMethod ) )
				{
					return false;
				}
			}
			if ( SignatureMethod != null )
			{
				if ( signedInfo.SignatureMethod == null )
				{
					return false;
				}
				if ( !SignatureMethod.IsSimilar( signedInfo.SignatureMethod ) )
				{
					return false;
				}
			}

			// For References, one similar pair is enough. With {r1,r2} here and {r3} in the
			// candidate, the result is true if r1 or r2 is similar to r3. An empty candidate array
			// leaves the flag false and fails.
			if ( Reference != null && Reference.Length > 0 )
			{
				if ( signedInfo.Reference == null )
				{
					return false;
				}

				bool same = false;
				for ( int inLoop = 0; inLoop < signedInfo.Reference.Length; ++inLoop )
				{
					for ( int i = 0; i < Reference.Length; ++i )
					{
						if ( Reference[ i ].IsSimilar( signedInfo.Reference[ inLoop ] ) )
						{
							same = true;

							// break
							i = Reference.Length;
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

			// Unlike Signature.ParseXml, the name is matched with any prefix intact, so a prefixed
			// child such as "ds:Reference" reaches the default case.
			switch ( reader.Name )
			{
				case XML_CanonicalizationMethod:
					// Both method objects are filled in place on the instances created in
					// initializeProperties.
					this.CanonicalizationMethod.ReadXml( reader );
					break;

				case XML_SignatureMethod:
					this.SignatureMethod.ReadXml( reader );
					break;

				case XML_Reference:
					// Each Reference element gets a fresh object, appended in document order;
					// equals later compares References position by position.
					var Reference = new CommonLibrary.Protocol.XML.Security.Reference();
					Reference.ReadXml( reader );
					referenceList.Add( Reference );
					break;

				default:
					// Unknown children are traced at error level and otherwise ignored.
					Debugging.TRACE_EVENT( TraceEventType.Error, 2, className + method + ": unknown element: " + reader.Name );
					break;
			}
		}

		/// <summary>
		/// Keys are the XML element names so that FromHashtable can map them back. Null methods are
		/// left out. The References go in one list under the Reference key.
		/// </summary>
		protected override void ToHashtable( Hashtable hashtable )
		{
			string method = "::ToHashtable";

			Debugging.TRACE_EVENT( TraceEventType.Verbose, 16, className + method );

			if ( CanonicalizationMethod != null )
			{
				hashtable.Add( XML_CanonicalizationMethod, CanonicalizationMethod.ToHashtable() );
			}
			if ( SignatureMethod != null )
			{
				hashtable.Add( XML_SignatureMethod, SignatureMethod.ToHashtable() );
			}

			if ( Reference != null && Reference.Length > 0 )
			{
				// Each Reference becomes a nested Hashtable inside an ArrayList, which is the
				// shape FromHashtable casts back.
				ArrayList list = new ArrayList();
				foreach ( Reference item in Reference )
				{
					list.Add( item.ToHashtable() );
				}
				hashtable.Add( XML_Reference, list );
			}
		}

		protected override void FromHashtable( DictionaryEntry entry )
		{
			string method = "::FromHashtable";

			Debugging.TRACE_EVENT( TraceEventType.Verbose, 16, className + method );

			// The casts expect the types ToHashtable produces: a Hashtable for each method, and an
			// ArrayList of Hashtables for Reference. Other types throw InvalidCastException.
			string key = (string) entry.Key;

			switch ( key )
			{
				case XML_CanonicalizationMethod:
					CanonicalizationMethod = new CanonicalizationMethod();
					CanonicalizationMethod.FromHashtable( (Hashtable) entry.Value );
					break;

				case XML_SignatureMethod:
					SignatureMethod = new SignatureMethod();
					SignatureMethod.FromHashtable( (Hashtable) entry.Value );
					break;

				case XML_Reference:
					// Appended to referenceList, not to Reference; the public FromHashtable copies
					// them over after all entries are processed.
					foreach ( object item in (ArrayList) entry.Value )
					{
						var Reference = new CommonLibrary.Protocol.XML.Security.Reference();
						Reference.FromHashtable( (Hashtable) item );
						referenceList.Add( Reference );
					}
					break;

				default:
					Debugging.TRACE_EVENT( TraceEventType.Error, 2, className + method + ": " + key );
					break;
			}
		}

		/// <summary>
		/// Creates the scratch list and names SignedInfo as the element that ends a read. It also
		/// creates both method objects, which ParseXml fills without null checks; Reference starts
		/// as null.
		/// </summary>
		private void initializeProperties()
		{
			string method = "::initializeProperties";

			Debugging.TRACE_EVENT( TraceEventType.Verbose, 16, className + method );

			referenceList = new List<Reference>();
			ReadXmlEndElementName = XML_SignedInfo;
			CanonicalizationMethod = new CanonicalizationMethod();
			SignatureMethod = new SignatureMethod();
			Reference = null;
		}

		private bool equals( SignedInfo a, SignedInfo b )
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

			else if ( a.CanonicalizationMethod == null && b.CanonicalizationMethod != null )
			{
				return false;
			}
			else if ( a.CanonicalizationMethod != null && b.CanonicalizationMethod == null )
			{
				return false;
			}
			else if ( a.CanonicalizationMethod != null && b.CanonicalizationMethod != null )
			{
				// The cast selects the Equals overload that takes an Algorithm instead of
				// Equals(object).
				if ( !a.CanonicalizationMethod.Equals( (Algorithm) b.CanonicalizationMethod ) )
				{
					return false;
				}
			}

			if ( a.SignatureMethod == null && b.SignatureMethod != null )
			{
				return false;
			}
			else if ( a.SignatureMethod != null && b.SignatureMethod == null )
			{
				return false;
			}
			else if ( a.SignatureMethod != null && b.SignatureMethod != null )
			{
				if ( !a.SignatureMethod.Equals( (Algorithm) b.SignatureMethod ) )
				{
					return false;
				}
			}

			if ( a.Reference == null && b.Reference != null )
			{
				return false;
			}
			else if ( a.Reference != null && b.Reference == null )
			{
				return false;
			}
			else if ( a.Reference != null && b.Reference != null )
			{
				// References are compared by count first, then pairwise in order with
				// Reference.Equals.
				if ( !( a.Reference.Length == b.Reference.Length ) )
				{
					return false;
				}
				for ( int index = 0; index < a.Reference.Length; ++index )
				{
					if ( !a.Reference[ index ].Equals( b.Reference[ index ] ) )
					{
						return false;
					}
				}
			}

			return true;
		}
	}

	[ComVisible(false)]
	public class SignedInfoTest
	{
		/// <summary>
		/// Parses the fixed fragment with XmlSerializableBase.DeserializeObject and writes it back
		/// with its own WriteXml into a StringBuilder, with no XML declaration. It traces both
		/// times and the output; exceptions are caught and traced.
		/// </summary>
		public SignedInfoTest()
		{
			try
			{
				var type = typeof( SignedInfo );
				var content = @"<SignedInfo><CanonicalizationMethod Algorithm=""http://www.w3.org/TR/2001/REC-xml-c14n-20010315#WithComments""/><SignatureMethod Algorithm=""http://www.w3.org/2000/09/xmldsig#rsa-sha1""/><Reference URI=""""><Transforms><Transform Algorithm=""http://www.w3.org/2000/09/xmldsig#enveloped-signature""/></Transforms><DigestMethod Algorithm=""http://www.w3.org/2000/09/xmldsig#sha1""/><DigestValue>YbcJaKpYKM+lTOjaa6qzTlBaDTU=</DigestValue></Reference></SignedInfo>";

				var utf8 = Encoding.GetEncoding( "UTF-8" );
				var stream_in = new MemoryStream( utf8.GetBytes( content ) );

				Stopwatch stopWatch = new Stopwatch();
				stopWatch.Start();

				SignedInfo signedInfo = null;

				using ( var reader = XmlReader.Create( stream_in ) )
				{
					reader.MoveToContent();
					signedInfo = XmlSerializableBase.DeserializeObject( reader, type ) as SignedInfo;
				}

				long msec = stopWatch.ElapsedMilliseconds;
				Debugging.TRACE_EVENT( TraceEventType.Critical, 8, "deserialize: " + msec.ToString() );

				var stringBuilder = new System.Text.StringBuilder();
				var writerSetting = new XmlWriterSettings();
				writerSetting.OmitXmlDeclaration = true;

				using ( XmlWriter writer = XmlWriter.Create( stringBuilder, writerSetting ) )
				{
					stopWatch.Restart();

					// If deserialization returned null or something other than a SignedInfo, the
					// as-cast leaves signedInfo null and this call throws, which the catch below
					// traces.
					signedInfo.WriteXml( writer );
				}

				msec = stopWatch.ElapsedMilliseconds;
				Debugging.TRACE_EVENT( TraceEventType.Critical, 8, "serialize: " + msec.ToString() );
				Debugging.TRACE_EVENT( TraceEventType.Critical, 16, stringBuilder.ToString() );
			}
			catch ( Exception e )
			{
				Debugging.TRACE_EVENT( TraceEventType.Error, 2, e.ToString() );
			}
		}
	}
}
