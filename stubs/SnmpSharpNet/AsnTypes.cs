// Stands in for the outside SNMP library "SnmpSharpNet" (no registry serves it): the BER buffer
// (MutableByte) and the SNMP value types (RFC 1155 / RFC 2578 SMI) that SnmpTrapDevice and the
// files in src/SnmpSharpNet use. Written from the callers and the SNMP standards (X.690 BER).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text;

namespace SnmpSharpNet
{
	/// <summary>Growable byte buffer used while encoding and when checking a whole message.</summary>
	public class MutableByte
	{
		private List<byte> data = new List<byte>();

		public MutableByte() { }
		public MutableByte(byte[] value) { if (value != null) data.AddRange(value); }

		public int Length { get { return data.Count; } }
		public byte[] Value { get { return data.ToArray(); } }
		public byte this[int index] { get { return data[index]; } set { data[index] = value; } }

		public void Append(byte value) { data.Add(value); }
		public void Append(byte[] value) { if (value != null) data.AddRange(value); }
		public void Prepend(byte value) { data.Insert(0, value); }
		public void Prepend(byte[] value) { if (value != null) data.InsertRange(0, value); }
		public void Reset() { data.Clear(); }
		public void Set(byte[] value) { data.Clear(); Append(value); }

		public static implicit operator byte[](MutableByte value) { return value.Value; }
	}

	/// <summary>Base of every BER encoded SNMP value: a tag, a length and the content octets.</summary>
	public abstract class AsnType : ICloneable
	{
		public const byte SEQUENCE = 0x30;
		public const byte INTEGER = 0x02;
		public const byte OCTETSTRING = 0x04;
		public const byte NULL = 0x05;
		public const byte OBJECTID = 0x06;
		public const byte IPADDRESS = 0x40;
		public const byte COUNTER32 = 0x41;
		public const byte GAUGE32 = 0x42;
		public const byte TIMETICKS = 0x43;
		public const byte OPAQUE = 0x44;
		public const byte COUNTER64 = 0x46;
		public const byte NOSUCHOBJECT = 0x80;
		public const byte NOSUCHINSTANCE = 0x81;
		public const byte ENDOFMIBVIEW = 0x82;

		public byte Type { get; protected set; }

		public abstract void encode(MutableByte buffer);
		public abstract int decode(byte[] buffer, int offset);
		public abstract object Clone();

		/// <summary>Writes tag and length (short form below 128, long form above).</summary>
		public static void BuildHeader(MutableByte buffer, byte type, int length)
		{
			buffer.Append(type);
			BuildLength(buffer, length);
		}

		public static void BuildLength(MutableByte buffer, int length)
		{
			if (length < 0)
			{
				throw new ArgumentOutOfRangeException(nameof(length));
			}
			if (length < 0x80)
			{
				buffer.Append((byte)length);
				return;
			}
			List<byte> octets = new List<byte>();
			for (int value = length; value > 0; value >>= 8)
			{
				octets.Insert(0, (byte)(value & 0xFF));
			}
			buffer.Append((byte)(0x80 | octets.Count));
			buffer.Append(octets.ToArray());
		}

		/// <summary>Reads tag and length at offset; offset is moved to the first content octet.</summary>
		public static byte ParseHeader(byte[] buffer, ref int offset, out int length)
		{
			if (buffer == null || offset + 2 > buffer.Length)
			{
				throw new OverflowException("Buffer is too short.");
			}
			byte type = buffer[offset++];
			length = ParseLength(buffer, ref offset);
			if (offset + length > buffer.Length)
			{
				throw new OverflowException("Length exceeds the buffer.");
			}
			return type;
		}

		public static int ParseLength(byte[] buffer, ref int offset)
		{
			if (offset >= buffer.Length)
			{
				throw new OverflowException("Buffer is too short.");
			}
			byte first = buffer[offset++];
			if ((first & 0x80) == 0)
			{
				return first;
			}
			int count = first & 0x7F;
			if (count == 0 || count > 4 || offset + count > buffer.Length)
			{
				throw new SnmpDecodingException("Invalid length field.");
			}
			int length = 0;
			for (int i = 0; i < count; i++)
			{
				length = (length << 8) | buffer[offset++];
			}
			if (length < 0)
			{
				throw new SnmpDecodingException("Invalid length field.");
			}
			return length;
		}

		/// <summary>Writes an unsigned value in the fewest octets, with a leading zero octet where the top bit is set.</summary>
		protected static void encodeUnsigned(MutableByte buffer, byte type, ulong value)
		{
			List<byte> octets = new List<byte>();
			do
			{
				octets.Insert(0, (byte)(value & 0xFF));
				value >>= 8;
			} while (value != 0);
			if ((octets[0] & 0x80) != 0)
			{
				octets.Insert(0, 0);
			}
			BuildHeader(buffer, type, octets.Count);
			buffer.Append(octets.ToArray());
		}

		/// <summary>Reads length content octets at offset as one unsigned big-endian value.</summary>
		protected static ulong decodeUnsigned(byte[] buffer, int offset, int length)
		{
			ulong value = 0;
			for (int i = 0; i < length; i++)
			{
				value = (value << 8) | buffer[offset + i];
			}
			return value;
		}

		/// <summary>Decodes the value at offset into the matching SNMP type.</summary>
		public static AsnType Parse(byte[] buffer, ref int offset)
		{
			AsnType value;
			switch (buffer[offset])
			{
				case INTEGER: value = new Integer32(); break;
				case OCTETSTRING: value = new OctetString(); break;
				case NULL: value = new Null(); break;
				case OBJECTID: value = new Oid(); break;
				case IPADDRESS: value = new IpAddress(); break;
				case COUNTER32: value = new Counter32(); break;
				case GAUGE32: value = new Gauge32(); break;
				case TIMETICKS: value = new TimeTicks(); break;
				case OPAQUE: value = new Opaque(); break;
				case COUNTER64: value = new Counter64(); break;
				case NOSUCHOBJECT:
				case NOSUCHINSTANCE:
				case ENDOFMIBVIEW: value = new V2Exception(buffer[offset]); break;
				default: throw new SnmpDecodingException("Unknown value type 0x" + buffer[offset].ToString("X2"));
			}
			offset = value.decode(buffer, offset);
			return value;
		}
	}

	/// <summary>INTEGER (two's complement, fewest octets).</summary>
	public class Integer32 : AsnType
	{
		public int Value { get; set; }

		public Integer32() { Type = INTEGER; }
		public Integer32(int value) : this() { Value = value; }

		public override void encode(MutableByte buffer)
		{
			List<byte> octets = new List<byte>();
			int value = Value;
			do
			{
				octets.Insert(0, (byte)(value & 0xFF));
				value >>= 8;
			} while (!((value == 0 && (octets[0] & 0x80) == 0) || (value == -1 && (octets[0] & 0x80) != 0)));
			BuildHeader(buffer, Type, octets.Count);
			buffer.Append(octets.ToArray());
		}

		public override int decode(byte[] buffer, int offset)
		{
			int length;
			byte type = ParseHeader(buffer, ref offset, out length);
			if (type != Type)
			{
				throw new SnmpDecodingException("Invalid type for an integer.");
			}
			if (length < 1 || length > 5)
			{
				throw new SnmpDecodingException("Invalid integer length.");
			}
			long value = (buffer[offset] & 0x80) != 0 ? -1 : 0;
			for (int i = 0; i < length; i++)
			{
				value = (value << 8) | buffer[offset + i];
			}
			Value = (int)value;
			return offset + length;
		}

		public override object Clone() { return new Integer32(Value); }
		public override string ToString() { return Value.ToString(CultureInfo.InvariantCulture); }
	}

	/// <summary>Unsigned 32 bit base for Counter32, Gauge32 and TimeTicks.</summary>
	public class UInteger32 : AsnType
	{
		public uint Value { get; set; }

		public UInteger32() { Type = GAUGE32; }
		public UInteger32(uint value) : this() { Value = value; }

		public override void encode(MutableByte buffer) { encodeUnsigned(buffer, Type, Value); }

		public override int decode(byte[] buffer, int offset)
		{
			int length;
			byte type = ParseHeader(buffer, ref offset, out length);
			if (type != Type)
			{
				throw new SnmpDecodingException("Invalid type for an unsigned integer.");
			}
			if (length < 1 || length > 5)
			{
				throw new SnmpDecodingException("Invalid unsigned integer length.");
			}
			Value = (uint)decodeUnsigned(buffer, offset, length);
			return offset + length;
		}

		public override object Clone() { UInteger32 copy = (UInteger32)MemberwiseClone(); return copy; }
		public override string ToString() { return Value.ToString(CultureInfo.InvariantCulture); }
	}

	public class Counter32 : UInteger32
	{
		public Counter32() { Type = COUNTER32; }
		public Counter32(uint value) : this() { Value = value; }
	}

	public class Gauge32 : UInteger32
	{
		public Gauge32() { Type = GAUGE32; }
		public Gauge32(uint value) : this() { Value = value; }
	}

	/// <summary>Hundredths of a second.</summary>
	public class TimeTicks : UInteger32
	{
		/// <summary>
		/// TimeTicks takes ToString from UInteger32 here, so it prints the bare count of
		/// hundredths; SnmpSharpNet's TimeTicks prints the value split into days, hours, minutes,
		/// seconds and milliseconds.
		/// </summary>
		public TimeTicks() { Type = TIMETICKS; }
		public TimeTicks(uint value) : this() { Value = value; }
	}

	public class Counter64 : AsnType
	{
		public ulong Value { get; set; }

		public Counter64() { Type = COUNTER64; }
		public Counter64(ulong value) : this() { Value = value; }

		public override void encode(MutableByte buffer) { encodeUnsigned(buffer, Type, Value); }

		public override int decode(byte[] buffer, int offset)
		{
			int length;
			if (ParseHeader(buffer, ref offset, out length) != Type || length < 1 || length > 9)
			{
				throw new SnmpDecodingException("Invalid Counter64.");
			}
			Value = decodeUnsigned(buffer, offset, length);
			return offset + length;
		}

		public override object Clone() { return new Counter64(Value); }
		public override string ToString() { return Value.ToString(CultureInfo.InvariantCulture); }
	}

	public class Null : AsnType
	{
		public Null() { Type = NULL; }

		public override void encode(MutableByte buffer) { BuildHeader(buffer, Type, 0); }

		public override int decode(byte[] buffer, int offset)
		{
			int length;
			if (ParseHeader(buffer, ref offset, out length) != Type || length != 0)
			{
				throw new SnmpDecodingException("Invalid Null.");
			}
			return offset;
		}

		public override object Clone() { return new Null(); }
		public override string ToString() { return "Null"; }
	}

	/// <summary>noSuchObject, noSuchInstance and endOfMibView (RFC 3416): a tag with no content.</summary>
	public class V2Exception : Null
	{
		public V2Exception(byte type) { Type = type; }
		public override object Clone() { return new V2Exception(Type); }
	}

	public class OctetString : AsnType
	{
		private byte[] data = new byte[0];

		public OctetString() { Type = OCTETSTRING; }
		public OctetString(string value) : this() { Set(value); }
		public OctetString(byte[] value) : this() { Set(value); }

		public int Length { get { return data.Length; } }

		public void Set(string value) { data = value == null ? new byte[0] : Encoding.UTF8.GetBytes(value); }
		public virtual void Set(byte[] value) { data = value == null ? new byte[0] : (byte[])value.Clone(); }
		public byte[] ToArray() { return (byte[])data.Clone(); }

		public static explicit operator byte[](OctetString value) { return value.ToArray(); }

		public override void encode(MutableByte buffer)
		{
			BuildHeader(buffer, Type, data.Length);
			buffer.Append(data);
		}

		public override int decode(byte[] buffer, int offset)
		{
			int length;
			if (ParseHeader(buffer, ref offset, out length) != Type)
			{
				throw new SnmpDecodingException("Invalid type for an octet string.");
			}
			data = new byte[length];
			Array.Copy(buffer, offset, data, 0, length);
			return offset + length;
		}

		public override object Clone() { return new OctetString(data); }
		/// <summary>
		/// This stub always decodes the content as UTF-8; SnmpSharpNet's OctetString gives a hex
		/// rendering instead when the octets are not printable.
		/// </summary>
		public override string ToString() { return Encoding.UTF8.GetString(data); }
	}

	public class Opaque : OctetString
	{
		public Opaque() { Type = OPAQUE; }
	}

	/// <summary>IpAddress: [APPLICATION 0] OCTET STRING (SIZE (4)).</summary>
	public class IpAddress : OctetString
	{
		public IpAddress() { Type = IPADDRESS; base.Set(new byte[4]); }
		public IpAddress(byte[] value) : this() { Set(value); }
		public IpAddress(string value) : this() { Set(IPAddress.Parse(value).GetAddressBytes()); }
		public IpAddress(IPAddress value) : this() { Set(value.GetAddressBytes()); }

		public override void Set(byte[] value)
		{
			if (value == null || value.Length != 4)
			{
				throw new ArgumentException("An IpAddress takes 4 octets.");
			}
			base.Set(value);
		}

		public override int decode(byte[] buffer, int offset)
		{
			int end = base.decode(buffer, offset);
			if (Length != 4)
			{
				throw new SnmpDecodingException("An IpAddress takes 4 octets.");
			}
			return end;
		}

		public override object Clone() { return new IpAddress(ToArray()); }
		public override string ToString() { return new IPAddress(ToArray()).ToString(); }
	}

	/// <summary>OBJECT IDENTIFIER: first two arcs as 40*x+y, each sub-identifier in base 128.</summary>
	public class Oid : AsnType
	{
		private uint[] data = new uint[0];

		public Oid() { Type = OBJECTID; }
		public Oid(string value) : this() { Set(value); }
		public Oid(uint[] value) : this() { Set(value); }
		public Oid(int[] value) : this() { Set(Array.ConvertAll(value, v => checked((uint)v))); }
		public Oid(Oid value) : this() { Set(value); }

		public int Length { get { return data.Length; } }

		public void Set(string value)
		{
			if (string.IsNullOrEmpty(value))
			{
				data = new uint[0];
				return;
			}
			data = Array.ConvertAll(value.Trim('.').Split('.'), s => uint.Parse(s, CultureInfo.InvariantCulture));
		}

		public void Set(uint[] value) { data = value == null ? new uint[0] : (uint[])value.Clone(); }
		public void Set(Oid value) { Set(value == null ? null : value.data); }
		public uint[] ToArray() { return (uint[])data.Clone(); }

		public override void encode(MutableByte buffer)
		{
			MutableByte content = new MutableByte();
			if (data.Length == 1)
			{
				throw new SnmpException("An object identifier takes at least two arcs.");
			}
			if (data.Length >= 2)
			{
				if (data[0] > 2 || (data[0] < 2 && data[1] >= 40))
				{
					throw new SnmpException("Invalid object identifier.");
				}
				appendSubIdentifier(content, data[0] * 40 + data[1]);
				for (int i = 2; i < data.Length; i++)
				{
					appendSubIdentifier(content, data[i]);
				}
			}
			BuildHeader(buffer, Type, content.Length);
			buffer.Append(content.Value);
		}

		public override int decode(byte[] buffer, int offset)
		{
			int length;
			if (ParseHeader(buffer, ref offset, out length) != Type)
			{
				throw new SnmpDecodingException("Invalid type for an object identifier.");
			}
			List<uint> arcs = new List<uint>();
			int end = offset + length;
			while (offset < end)
			{
				ulong value = 0;
				byte octet;
				do
				{
					if (offset >= end)
					{
						throw new SnmpDecodingException("Truncated object identifier.");
					}
					octet = buffer[offset++];
					value = (value << 7) | (uint)(octet & 0x7F);
					if (value > uint.MaxValue)
					{
						throw new SnmpDecodingException("Object identifier arc too large.");
					}
				} while ((octet & 0x80) != 0);
				if (arcs.Count == 0)
				{
					uint first = value < 80 ? (uint)value / 40 : 2;
					arcs.Add(first);
					arcs.Add((uint)value - first * 40);
				}
				else
				{
					arcs.Add((uint)value);
				}
			}
			data = arcs.ToArray();
			return end;
		}

		private static void appendSubIdentifier(MutableByte buffer, uint value)
		{
			List<byte> octets = new List<byte>();
			octets.Add((byte)(value & 0x7F));
			for (value >>= 7; value > 0; value >>= 7)
			{
				octets.Insert(0, (byte)(0x80 | (value & 0x7F)));
			}
			buffer.Append(octets.ToArray());
		}

		public override object Clone() { return new Oid(data); }
		public override string ToString() { return string.Join(".", Array.ConvertAll(data, v => v.ToString(CultureInfo.InvariantCulture))); }

		public override bool Equals(object obj)
		{
			Oid other = obj as Oid;
			if (other == null || other.data.Length != data.Length)
			{
				return false;
			}
			for (int i = 0; i < data.Length; i++)
			{
				if (data[i] != other.data[i])
				{
					return false;
				}
			}
			return true;
		}

		public override int GetHashCode() { return ToString().GetHashCode(); }
	}
}
