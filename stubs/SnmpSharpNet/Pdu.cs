// Stands in for the outside SNMP library "SnmpSharpNet": variable bindings and the protocol data
// units (RFC 1157 Trap-PDU, RFC 3416 PDUs, RFC 3412 ScopedPDU), written from the standards.
using System;
using System.Collections;
using System.Collections.Generic;

namespace SnmpSharpNet
{
	/// <summary>VarBind ::= SEQUENCE { name ObjectName, value ObjectSyntax }</summary>
	public class Vb : ICloneable
	{
		public Oid Oid { get; set; }
		public AsnType Value { get; set; }

		public Vb() { Oid = new Oid(); Value = new Null(); }
		public Vb(Oid oid) : this() { Oid = (Oid)oid.Clone(); }
		public Vb(string oid) : this(new Oid(oid)) { }
		public Vb(Oid oid, AsnType value) : this(oid) { Value = value == null ? new Null() : (AsnType)value.Clone(); }

		public void encode(MutableByte buffer)
		{
			MutableByte content = new MutableByte();
			Oid.encode(content);
			Value.encode(content);
			AsnType.BuildHeader(buffer, AsnType.SEQUENCE, content.Length);
			buffer.Append(content.Value);
		}

		public int decode(byte[] buffer, int offset)
		{
			int length;
			if (AsnType.ParseHeader(buffer, ref offset, out length) != AsnType.SEQUENCE)
			{
				throw new SnmpDecodingException("Invalid variable binding.");
			}
			int end = offset + length;
			Oid = new Oid();
			offset = Oid.decode(buffer, offset);
			Value = AsnType.Parse(buffer, ref offset);
			if (offset != end)
			{
				throw new SnmpDecodingException("Invalid variable binding length.");
			}
			return end;
		}

		public object Clone() { return new Vb(Oid, Value); }
		public override string ToString() { return Oid + ": " + Value; }
	}

	/// <summary>VarBindList ::= SEQUENCE OF VarBind</summary>
	public class VbCollection : IEnumerable<Vb>
	{
		private List<Vb> list = new List<Vb>();

		public int Count { get { return list.Count; } }
		public Vb this[int index] { get { return list[index]; } }

		public Vb this[Oid oid]
		{
			get { return list.Find(vb => vb.Oid.Equals(oid)); }
		}

		public void Add(Vb vb) { list.Add(vb); }
		public void Add(Oid oid) { list.Add(new Vb(oid)); }
		public void Add(string oid) { list.Add(new Vb(oid)); }
		public void Add(Oid oid, AsnType value) { list.Add(new Vb(oid, value)); }

		/// <summary>Appends a copy of every binding of the other list.</summary>
		public void Add(IEnumerable<Vb> vbList)
		{
			if (vbList == null)
			{
				return;
			}
			foreach (Vb vb in new List<Vb>(vbList))
			{
				list.Add((Vb)vb.Clone());
			}
		}

		public void Insert(int index, Vb vb) { list.Insert(index, vb); }
		public void RemoveAt(int index) { list.RemoveAt(index); }
		public void Clear() { list.Clear(); }

		public void encode(MutableByte buffer)
		{
			MutableByte content = new MutableByte();
			foreach (Vb vb in list)
			{
				vb.encode(content);
			}
			AsnType.BuildHeader(buffer, AsnType.SEQUENCE, content.Length);
			buffer.Append(content.Value);
		}

		public int decode(byte[] buffer, int offset)
		{
			int length;
			if (AsnType.ParseHeader(buffer, ref offset, out length) != AsnType.SEQUENCE)
			{
				throw new SnmpDecodingException("Invalid variable binding list.");
			}
			int end = offset + length;
			list.Clear();
			while (offset < end)
			{
				Vb vb = new Vb();
				offset = vb.decode(buffer, offset);
				list.Add(vb);
			}
			if (offset != end)
			{
				throw new SnmpDecodingException("Invalid variable binding list length.");
			}
			return end;
		}

		public IEnumerator<Vb> GetEnumerator() { return list.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return list.GetEnumerator(); }
	}

	/// <summary>
	/// SNMP v1/v2c/v3 PDU. For notifications (V2Trap, Inform) the first two bindings on the wire are
	/// sysUpTime.0 and snmpTrapOID.0 (RFC 3416 4.2.6); they are kept in TrapSysUpTime and
	/// TrapObjectID and VbList holds only the objects that follow.
	/// </summary>
	public class Pdu
	{
		public static readonly Oid SysUpTimeOid = new Oid("1.3.6.1.2.1.1.3.0");
		public static readonly Oid TrapObjectIdOid = new Oid("1.3.6.1.6.3.1.1.4.1.0");

		private static readonly Random random = new Random();

		public PduType Type { get; set; }
		public int RequestId { get; set; }
		public PduErrorStatus ErrorStatus { get; set; }
		public int ErrorIndex { get; set; }
		public int NonRepeaters { get; set; }
		public int MaxRepetitions { get; set; }
		public VbCollection VbList { get; private set; }
		public TimeTicks TrapSysUpTime { get; private set; }
		private Oid trapObjectID;

		public Oid TrapObjectID
		{
			get { return trapObjectID; }
			set { trapObjectID = value == null ? new Oid() : (Oid)value.Clone(); }
		}

		public Pdu() : this(PduType.Get) { }

		public Pdu(PduType type)
		{
			Type = type;
			VbList = new VbCollection();
			TrapSysUpTime = new TimeTicks();
			trapObjectID = new Oid();
			lock (random)
			{
				RequestId = random.Next(1, int.MaxValue);
			}
		}

		public void SetVbList(VbCollection value)
		{
			VbList = new VbCollection();
			VbList.Add(value);
		}

		private bool isNotification { get { return Type == PduType.V2Trap || Type == PduType.Inform; } }

		public virtual void encode(MutableByte buffer)
		{
			if (Type == PduType.Trap)
			{
				throw new SnmpInvalidPduTypeException("A v1 trap is encoded by TrapPdu.");
			}
			MutableByte content = new MutableByte();
			new Integer32(RequestId).encode(content);
			if (Type == PduType.GetBulk)
			{
				new Integer32(NonRepeaters).encode(content);
				new Integer32(MaxRepetitions).encode(content);
			}
			else
			{
				new Integer32((int)ErrorStatus).encode(content);
				new Integer32(ErrorIndex).encode(content);
			}
			VbCollection bindings = VbList;
			if (isNotification)
			{
				bindings = new VbCollection();
				bindings.Add(new Vb(SysUpTimeOid, TrapSysUpTime));
				bindings.Add(new Vb(TrapObjectIdOid, TrapObjectID));
				bindings.Add(VbList);
			}
			bindings.encode(content);
			AsnType.BuildHeader(buffer, (byte)Type, content.Length);
			buffer.Append(content.Value);
		}

		public virtual int decode(byte[] buffer, int offset)
		{
			int length;
			byte type = AsnType.ParseHeader(buffer, ref offset, out length);
			if (!Enum.IsDefined(typeof(PduType), type) || type == (byte)PduType.Trap)
			{
				throw new SnmpInvalidPduTypeException("Invalid Pdu type.");
			}
			int end = offset + length;
			Type = (PduType)type;
			Integer32 value = new Integer32();
			offset = value.decode(buffer, offset);
			RequestId = value.Value;
			offset = value.decode(buffer, offset);
			int second = value.Value;
			offset = value.decode(buffer, offset);
			int third = value.Value;
			if (Type == PduType.GetBulk)
			{
				NonRepeaters = second;
				MaxRepetitions = third;
			}
			else
			{
				ErrorStatus = (PduErrorStatus)second;
				ErrorIndex = third;
			}
			VbCollection bindings = new VbCollection();
			offset = bindings.decode(buffer, offset);
			if (offset != end)
			{
				throw new SnmpDecodingException("Invalid Pdu length.");
			}
			VbList = bindings;
			if (isNotification)
			{
				if (bindings.Count < 2 || !bindings[0].Oid.Equals(SysUpTimeOid) || !(bindings[0].Value is TimeTicks)
					|| !bindings[1].Oid.Equals(TrapObjectIdOid) || !(bindings[1].Value is Oid))
				{
					throw new SnmpDecodingException("A notification must start with sysUpTime.0 and snmpTrapOID.0.");
				}
				TrapSysUpTime.Value = ((TimeTicks)bindings[0].Value).Value;
				TrapObjectID = (Oid)bindings[1].Value;
				bindings.RemoveAt(0);
				bindings.RemoveAt(0);
			}
			return end;
		}
	}

	/// <summary>RFC 3412 ScopedPDU ::= SEQUENCE { contextEngineID, contextName, data }</summary>
	public class ScopedPdu : Pdu
	{
		public OctetString ContextEngineId { get; private set; }
		public OctetString ContextName { get; private set; }

		public ScopedPdu() : base(PduType.Get)
		{
			ContextEngineId = new OctetString();
			ContextName = new OctetString();
		}

		public override void encode(MutableByte buffer)
		{
			MutableByte content = new MutableByte();
			ContextEngineId.encode(content);
			ContextName.encode(content);
			base.encode(content);
			AsnType.BuildHeader(buffer, AsnType.SEQUENCE, content.Length);
			buffer.Append(content.Value);
		}

		public override int decode(byte[] buffer, int offset)
		{
			int length;
			if (AsnType.ParseHeader(buffer, ref offset, out length) != AsnType.SEQUENCE)
			{
				throw new SnmpDecodingException("Invalid scoped Pdu.");
			}
			int end = offset + length;
			offset = ContextEngineId.decode(buffer, offset);
			offset = ContextName.decode(buffer, offset);
			offset = base.decode(buffer, offset);
			if (offset != end)
			{
				throw new SnmpDecodingException("Invalid scoped Pdu length.");
			}
			return end;
		}
	}

	/// <summary>
	/// RFC 1157 Trap-PDU ::= [4] IMPLICIT SEQUENCE { enterprise, agent-addr, generic-trap,
	/// specific-trap, time-stamp, variable-bindings }
	/// </summary>
	public class TrapPdu
	{
		public Oid Enterprise { get; private set; }
		public IpAddress AgentAddress { get; private set; }
		public int Generic { get; set; }
		public int Specific { get; set; }
		public uint TimeStamp { get; set; }
		public VbCollection VbList { get; private set; }
		public PduType Type { get { return PduType.Trap; } }

		public TrapPdu()
		{
			Enterprise = new Oid();
			AgentAddress = new IpAddress();
			VbList = new VbCollection();
		}

		public void encode(MutableByte buffer)
		{
			MutableByte content = new MutableByte();
			Enterprise.encode(content);
			AgentAddress.encode(content);
			new Integer32(Generic).encode(content);
			new Integer32(Specific).encode(content);
			new TimeTicks(TimeStamp).encode(content);
			VbList.encode(content);
			AsnType.BuildHeader(buffer, (byte)PduType.Trap, content.Length);
			buffer.Append(content.Value);
		}

		public int decode(byte[] buffer, int offset)
		{
			int length;
			if (AsnType.ParseHeader(buffer, ref offset, out length) != (byte)PduType.Trap)
			{
				throw new SnmpInvalidPduTypeException("Invalid Pdu type.");
			}
			int end = offset + length;
			offset = Enterprise.decode(buffer, offset);
			offset = AgentAddress.decode(buffer, offset);
			Integer32 value = new Integer32();
			offset = value.decode(buffer, offset);
			Generic = value.Value;
			offset = value.decode(buffer, offset);
			Specific = value.Value;
			TimeTicks ticks = new TimeTicks();
			offset = ticks.decode(buffer, offset);
			TimeStamp = ticks.Value;
			offset = VbList.decode(buffer, offset);
			if (offset != end)
			{
				throw new SnmpDecodingException("Invalid trap Pdu length.");
			}
			return end;
		}
	}
}
