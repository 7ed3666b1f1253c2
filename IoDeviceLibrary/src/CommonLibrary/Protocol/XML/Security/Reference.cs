/*
 * Maps an XML-DSig Reference between XML, a JSON-style Hashtable and its own properties, and
 * compares references. While reading, each Transform child or Transforms entry is added to the
 * private transformList as it arrives through ParseXml or the per-entry FromHashtable. Only the
 * public ReadXml and FromHashtable copy that list into the Transforms array afterwards. Writing
 * goes the other way from the properties: it leaves out a null URI, a null DigestMethod and an
 * empty Transforms set, but always emits DigestValue. Equals requires every part to match, while
 * IsSimilar treats the parts left unset on this instance as wildcards.
 */
namespace CommonLibrary.Protocol.XML.Security
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.Runtime.InteropServices;
	using System.Xml;
	using System.Xml.Serialization;

	/// <summary>
	/// The XML-DSig Reference element: a URI attribute, the Transforms applied, the DigestMethod
	/// and the DigestValue (base64) of the referenced data.
	/// <remarks>
	/// References http://www.w3.org/TR/xmldsig-core/schema.xsd
	/// </remarks>
	/// </summary>
	[XmlRoot( XML_Reference )]
	[ComVisible( false )]
	public class Reference : CommonLibrary.Protocol.JSON.JsonSerializableBase
	{
		#region constants
		public const string XML_Reference = "Reference";
		private const string className = "Reference";

		private const string XML_URI = "URI";
		private const string XML_Transforms = "Transforms";
		private const string XML_Transform = "Transform";
		private const string XML_DigestMethod = "DigestMethod";
		private const string XML_DigestValue = "DigestValue";
		#endregion

		/// <summary>
		/// Scratch list that the read paths fill and then copy into Transforms; each public read
		/// clears it first, so transforms from an earlier read are not carried over.
		/// </summary>
		List<Transform> transformList;

		#region properties
		[XmlAttribute( XML_URI )]
		public string URI { get; set; }

		[XmlArray( XML_Transforms, IsNullable = true )]
		[XmlArrayItem( XML_Transform )]
		public Transform[] Transforms { get; set; }

		[XmlElement( XML_DigestMethod, IsNullable = true )]
		public DigestMethod DigestMethod { get; set; }

		[XmlElement( XML_DigestValue, IsNullable = false )]
		public string DigestValue { get; set; }
		#endregion

		public Reference()
		{
			string method = "::Reference";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, 16, className + method );

			initializeProperties();
		}

		/// <summary>
		/// Reads the URI attribute of the current element, then its children up to the end tag.
		/// </summary>
		public override void ReadXml( XmlReader reader, string endElementName )
		{
			string method = "::ReadXml";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, 16, className + method );

			reader.MoveToContent();
			URI = reader.GetAttribute( XML_URI );
			transformList.Clear();
			// An empty Reference element returns here with only URI set; DigestMethod, DigestValue
			// and Transforms keep whatever they held before.
			if ( reader.IsEmptyElement )
			{
				return;
			}

			base.ReadXml( reader, endElementName );

			// When no Transform child was read, Transforms is left as it was rather than set to
			// null or to an empty array.
			if ( transformList.Count > 0 )
			{
				Transforms = transformList.ToArray();
			}
		}

		/// <summary>
		/// Child order is Transforms, DigestMethod, DigestValue, as the schema requires.
		/// </summary>
		public override void WriteXml( XmlWriter writer )
		{
			string method = "::WriteXml";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, 16, className + method );

			writer.WriteStartElement( XML_Reference );
			if ( URI != null )
			{
				writer.WriteAttributeString( XML_URI, URI );
			}
			if ( Transforms != null && Transforms.Length > 0 )
			{
				writer.WriteStartElement( XML_Transforms );
				foreach ( Transform item in Transforms )
				{
					item.WriteXml( writer );
				}
				writer.WriteEndElement();
			}
			if ( DigestMethod != null )
			{
				DigestMethod.WriteXml( writer );
			}
			// DigestValue is written even when empty, because initializeProperties starts it as an
			// empty string, so the element is always present.
			WriteString( writer, XML_DigestValue, DigestValue );
			writer.WriteEndElement();
		}

		public override void FromHashtable( Hashtable hashtable )
		{
			string method = "::FromHashtable";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, 16, className + method );

			transformList.Clear();
			base.FromHashtable( hashtable );
			if ( transformList.Count > 0 )
			{
				Transforms = transformList.ToArray();
			}
		}

		public override bool Equals( object obj )
		{
			return equals( this, obj as Reference );
		}

		public virtual bool Equals( Reference value )
		{
			return value != null && equals( this, value );
		}

		public override int GetHashCode()
		{
			// Hashes only URI and DigestValue, which equals also requires to match, so equal
			// references share a hash; null and empty strings hash alike here.
			return ( URI ?? string.Empty ).GetHashCode() ^ ( DigestValue ?? string.Empty ).GetHashCode();
		}

		/// <summary>
		/// Checks only the parts set on this instance: an empty URI or DigestValue, a null
		/// DigestMethod or an empty Transforms array matches anything.
		/// </summary>
		public bool IsSimilar( Reference reference )
		{
			string method = "::IsSimilar";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, 16, className + method );

			if ( reference == null )
			{
				return false;
			}
			// For example, a pattern whose URI is empty and whose DigestValue is "abc" accepts any
			// URI but only the digest "abc". The check is one-way, so a.IsSimilar(b) need not
			// equal b.IsSimilar(a).
			if ( !string.IsNullOrEmpty( URI ) && URI != reference.URI )
			{
				return false;
			}
			if ( !string.IsNullOrEmpty( DigestValue ) && DigestValue != reference.DigestValue )
			{
				return false;
			}
			if ( DigestMethod != null && !DigestMethod.IsSimilar( reference.DigestMethod ) )
			{
				return false;
			}
			// Transforms are compared pairwise by index, so a pattern of two transforms matches
			// only a reference with exactly two, each similar at the same position; a pattern with
			// none skips this test.
			if ( Transforms != null && Transforms.Length > 0 )
			{
				if ( reference.Transforms == null || reference.Transforms.Length != Transforms.Length )
				{
					return false;
				}
				for ( int index = 0; index < Transforms.Length; ++index )
				{
					if ( !Transforms[ index ].IsSimilar( reference.Transforms[ index ] ) )
					{
						return false;
					}
				}
			}
			return true;
		}

		protected override void ParseXml( XmlReader reader )
		{
			string method = "::ParseXml";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, 16, className + method );

			switch ( reader.LocalName )
			{
				case XML_Transforms:
					// Only a container: its Transform children come through here one by one.
					break;

				case XML_Transform:
					Transform transform = new Transform();
					// Transform.ReadXml reads this Transform element, so each Transform under
					// Transforms becomes one list entry, in document order.
					transform.ReadXml( reader );
					transformList.Add( transform );
					break;

				case XML_DigestMethod:
					DigestMethod = new DigestMethod();
					DigestMethod.ReadXml( reader );
					break;

				case XML_DigestValue:
					DigestValue = GetXmlText( reader );
					break;

				default:
					Debugging.TRACE_EVENT( TraceEventType.Error, 2, className + method + ": unknown element: " + reader.Name );
					break;
			}
		}

		protected override void ToHashtable( Hashtable hashtable )
		{
			string method = "::ToHashtable";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, 16, className + method );

			if ( URI != null )
			{
				hashtable.Add( XML_URI, URI );
			}
			if ( Transforms != null && Transforms.Length > 0 )
			{
				ArrayList list = new ArrayList();
				foreach ( Transform item in Transforms )
				{
					list.Add( item.ToHashtable() );
				}
				hashtable.Add( XML_Transforms, list );
			}
			if ( DigestMethod != null )
			{
				hashtable.Add( XML_DigestMethod, DigestMethod.ToHashtable() );
			}
			// Unlike the optional parts above, DigestValue is added even when null, so the
			// hashtable always carries this key.
			hashtable.Add( XML_DigestValue, DigestValue );
		}

		protected override void FromHashtable( DictionaryEntry entry )
		{
			string method = "::FromHashtable";
			Debugging.TRACE_EVENT( TraceEventType.Verbose, 16, className + method );

			switch ( (string) entry.Key )
			{
				case XML_URI:
					URI = (string) entry.Value;
					break;

				case XML_Transforms:
					// The value must be an ArrayList or the cast throws; items in it that are not
					// Hashtables are skipped without a trace.
					foreach ( object item in (ArrayList) entry.Value )
					{
						if ( item is Hashtable )
						{
							Transform transform = new Transform();
							transform.FromHashtable( (Hashtable) item );
							transformList.Add( transform );
						}
					}
					break;

				case XML_DigestMethod:
					DigestMethod = new DigestMethod();
					DigestMethod.FromHashtable( (Hashtable) entry.Value );
					break;

				case XML_DigestValue:
					DigestValue = (string) entry.Value;
					break;

				default:
					Debugging.TRACE_EVENT( TraceEventType.Error, 2, className + method + ": " + entry.Key );
					break;
			}
		}

		private void initializeProperties()
		{
			// Sets the end element name at which reading a Reference stops.
			ReadXmlEndElementName = XML_Reference;
			transformList = new List<Transform>();
			URI = null;
			Transforms = null;
			DigestMethod = null;
			DigestValue = string.Empty;
		}

		private bool equals( Reference a, Reference b )
		{
			if ( a == null || b == null )
			{
				// Two nulls count as equal; a single null does not.
				return a == null && b == null;
			}
			if ( a.URI != b.URI || a.DigestValue != b.DigestValue )
			{
				return false;
			}
			// DigestMethods must be either both null or both present and Equal.
			if ( ( a.DigestMethod == null ) != ( b.DigestMethod == null ) || ( a.DigestMethod != null && !a.DigestMethod.Equals( b.DigestMethod ) ) )
			{
				return false;
			}
			// A null Transforms array and an empty one both count as zero, so they compare equal;
			// otherwise transform order matters.
			int countA = a.Transforms == null ? 0 : a.Transforms.Length;
			int countB = b.Transforms == null ? 0 : b.Transforms.Length;
			if ( countA != countB )
			{
				return false;
			}
			for ( int index = 0; index < countA; ++index )
			{
				if ( !a.Transforms[ index ].Equals( b.Transforms[ index ] ) )
				{
					return false;
				}
			}
			return true;
		}
	}
}
