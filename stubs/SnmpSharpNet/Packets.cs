// Stands in for the outside SNMP library "SnmpSharpNet": SNMP messages (RFC 1157 v1 trap, RFC 1901
// v2c, RFC 3412/3414 v3 with the User-based Security Model) and the library's exceptions, written
// from the standards.
using System;

namespace SnmpSharpNet
{
	public class SnmpException : Exception
	{
		public SnmpException(string message) : base(message) { }
	}

	public class SnmpDecodingException : SnmpException
	{
		public SnmpDecodingException(string message) : base(message) { }
	}

	public class SnmpInvalidPduTypeException : SnmpException
	{
		public SnmpInvalidPduTypeException(string message) : base(message) { }
	}

	public class SnmpInvalidVersionException : SnmpException
	{
		public SnmpInvalidVersionException(string message) : base(message) { }
	}

	public class SnmpAuthenticationException : SnmpException
	{
		public SnmpAuthenticationException(string message) : base(message) { }
	}

	public class SnmpPrivacyException : SnmpException
	{
		public SnmpPrivacyException(string message) : base(message) { }
	}

	/// <summary>An SNMP message: SEQUENCE { version INTEGER, ... }.</summary>
	public abstract class SnmpPacket
	{
		public SnmpVersion Version { get; protected set; }

		protected SnmpPacket(SnmpVersion version) { Version = version; }

		public abstract byte[] encode();

		/// <summary>Decodes the first length octets of buffer; returns the octets used.</summary>
		public abstract int decode(byte[] buffer, int length);

		/// <summary>Reads the version field of an encoded message.</summary>
		public static SnmpVersion GetProtocolVersion(byte[] buffer, int length)
		{
			byte[] data = prefix(buffer, length);
			int offset = 0;
			int sequenceLength;
			if (AsnType.ParseHeader(data, ref offset, out sequenceLength) != AsnType.SEQUENCE)
			{
				throw new SnmpDecodingException("An SNMP message is a sequence.");
			}
			Integer32 version = new Integer32();
			version.decode(data, offset);
			if (!Enum.IsDefined(typeof(SnmpVersion), version.Value))
			{
				throw new SnmpInvalidVersionException("Unknown SNMP version " + version.Value);
			}
			return (SnmpVersion)version.Value;
		}

		protected static byte[] prefix(byte[] buffer, int length)
		{
			if (buffer == null || length < 0 || length > buffer.Length)
			{
				throw new ArgumentOutOfRangeException(nameof(length));
			}
			byte[] data = new byte[length];
			Array.Copy(buffer, data, length);
			return data;
		}

		/// <summary>Opens the message sequence, checks the version and returns the content offset.</summary>
		protected int decodeHeader(byte[] data, out int end)
		{
			int offset = 0;
			int length;
			if (AsnType.ParseHeader(data, ref offset, out length) != AsnType.SEQUENCE)
			{
				throw new SnmpDecodingException("An SNMP message is a sequence.");
			}
			end = offset + length;
			Integer32 version = new Integer32();
			offset = version.decode(data, offset);
			if (version.Value != (int)Version)
			{
				throw new SnmpInvalidVersionException("Message version " + version.Value + " where " + (int)Version + " is expected.");
			}
			return offset;
		}

		protected static byte[] wrap(MutableByte content)
		{
			MutableByte message = new MutableByte();
			AsnType.BuildHeader(message, AsnType.SEQUENCE, content.Length);
			message.Append(content.Value);
			return message.Value;
		}
	}

	/// <summary>
	/// Community based message (RFC 1157 / RFC 1901): SEQUENCE { version, community, data };
	/// the subclass encodes and decodes its own kind of PDU as the data.
	/// </summary>
	public abstract class SnmpCommunityPacket : SnmpPacket
	{
		public OctetString Community { get; private set; }

		protected SnmpCommunityPacket(SnmpVersion version) : base(version)
		{
			Community = new OctetString("public");
		}

		protected abstract void encodePdu(MutableByte buffer);
		protected abstract int decodePdu(byte[] buffer, int offset);

		public override byte[] encode()
		{
			MutableByte content = new MutableByte();
			new Integer32((int)Version).encode(content);
			Community.encode(content);
			encodePdu(content);
			return wrap(content);
		}

		public override int decode(byte[] buffer, int length)
		{
			byte[] data = prefix(buffer, length);
			int end;
			int offset = decodeHeader(data, out end);
			offset = Community.decode(data, offset);
			offset = decodePdu(data, offset);
			if (offset != end)
			{
				throw new SnmpDecodingException("Invalid message length.");
			}
			return end;
		}
	}

	/// <summary>RFC 1157 Message carrying a Trap-PDU.</summary>
	public class SnmpV1TrapPacket : SnmpCommunityPacket
	{
		public TrapPdu Pdu { get; private set; }

		public SnmpV1TrapPacket() : base(SnmpVersion.Ver1)
		{
			Pdu = new TrapPdu();
		}

		public SnmpV1TrapPacket(string community) : this() { Community.Set(community); }

		protected override void encodePdu(MutableByte buffer) { Pdu.encode(buffer); }
		protected override int decodePdu(byte[] buffer, int offset) { return Pdu.decode(buffer, offset); }
	}

	/// <summary>RFC 1901 community based SNMPv2c message.</summary>
	public class SnmpV2Packet : SnmpCommunityPacket
	{
		public Pdu Pdu { get; private set; }

		public SnmpV2Packet() : base(SnmpVersion.Ver2)
		{
			Pdu = new Pdu();
		}

		public SnmpV2Packet(string community) : this() { Community.Set(community); }

		protected override void encodePdu(MutableByte buffer) { Pdu.encode(buffer); }
		protected override int decodePdu(byte[] buffer, int offset) { return Pdu.decode(buffer, offset); }
	}

	/// <summary>msgFlags of an SNMPv3 message (RFC 3412 6.4).</summary>
	public class MsgFlags
	{
		public const byte FLAG_AUTH = 0x01;
		public const byte FLAG_PRIV = 0x02;
		public const byte FLAG_REPORTABLE = 0x04;

		public bool Authentication { get; set; }
		public bool Privacy { get; set; }
		public bool Reportable { get; set; }

		public byte Value
		{
			get { return (byte)((Authentication ? FLAG_AUTH : 0) | (Privacy ? FLAG_PRIV : 0) | (Reportable ? FLAG_REPORTABLE : 0)); }
			set
			{
				Authentication = (value & FLAG_AUTH) != 0;
				Privacy = (value & FLAG_PRIV) != 0;
				Reportable = (value & FLAG_REPORTABLE) != 0;
			}
		}
	}

	/// <summary>UsmSecurityParameters (RFC 3414 2.4) and the user's secrets.</summary>
	public class UserSecurityModel
	{
		public OctetString EngineId { get; private set; }
		public int EngineBoots { get; set; }
		public int EngineTime { get; set; }
		public OctetString SecurityName { get; private set; }
		public AuthenticationDigests Authentication { get; set; }
		public MutableByte AuthenticationSecret { get; private set; }
		public OctetString AuthenticationParameters { get; private set; }
		public PrivacyProtocols Privacy { get; set; }
		public MutableByte PrivacySecret { get; private set; }
		public OctetString PrivacyParameters { get; private set; }

		public UserSecurityModel()
		{
			EngineId = new OctetString();
			SecurityName = new OctetString();
			AuthenticationSecret = new MutableByte();
			AuthenticationParameters = new OctetString();
			PrivacySecret = new MutableByte();
			PrivacyParameters = new OctetString();
		}

		public void encode(MutableByte buffer)
		{
			MutableByte content = new MutableByte();
			EngineId.encode(content);
			new Integer32(EngineBoots).encode(content);
			new Integer32(EngineTime).encode(content);
			SecurityName.encode(content);
			AuthenticationParameters.encode(content);
			PrivacyParameters.encode(content);
			MutableByte sequence = new MutableByte();
			AsnType.BuildHeader(sequence, AsnType.SEQUENCE, content.Length);
			sequence.Append(content.Value);
			new OctetString(sequence.Value).encode(buffer);
		}

		/// <summary>Decodes the security parameters and returns where the authentication parameters' content starts.</summary>
		public int decode(byte[] buffer, int offset, out int authenticationOffset)
		{
			int length;
			if (AsnType.ParseHeader(buffer, ref offset, out length) != AsnType.OCTETSTRING)
			{
				throw new SnmpDecodingException("Invalid security parameters.");
			}
			int end = offset + length;
			if (AsnType.ParseHeader(buffer, ref offset, out length) != AsnType.SEQUENCE || offset + length != end)
			{
				throw new SnmpDecodingException("Invalid security parameters.");
			}
			offset = EngineId.decode(buffer, offset);
			Integer32 value = new Integer32();
			offset = value.decode(buffer, offset);
			EngineBoots = value.Value;
			offset = value.decode(buffer, offset);
			EngineTime = value.Value;
			offset = SecurityName.decode(buffer, offset);
			authenticationOffset = offset;
			AsnType.ParseHeader(buffer, ref authenticationOffset, out length);
			offset = AuthenticationParameters.decode(buffer, offset);
			offset = PrivacyParameters.decode(buffer, offset);
			if (offset != end)
			{
				throw new SnmpDecodingException("Invalid security parameters length.");
			}
			return end;
		}
	}

	/// <summary>RFC 3412 SNMPv3Message with the User-based Security Model (msgSecurityModel 3).</summary>
	public class SnmpV3Packet : SnmpPacket
	{
		private const int USM_SECURITY_MODEL = 3;
		private static readonly Random random = new Random();

		public int MessageId { get; set; }
		public int MaxMessageSize { get; set; }
		public MsgFlags MsgFlags { get; private set; }
		public UserSecurityModel USM { get; private set; }
		public ScopedPdu ScopedPdu { get; private set; }
		public ScopedPdu Pdu { get { return ScopedPdu; } }

		public SnmpV3Packet() : base(SnmpVersion.Ver3)
		{
			lock (random)
			{
				MessageId = random.Next(1, int.MaxValue);
			}
			MaxMessageSize = 65507;
			MsgFlags = new MsgFlags();
			MsgFlags.Reportable = true;
			USM = new UserSecurityModel();
			ScopedPdu = new ScopedPdu();
		}

		public void NoAuthNoPriv(byte[] userName)
		{
			USM.SecurityName.Set(userName);
			USM.Authentication = AuthenticationDigests.None;
			USM.AuthenticationSecret.Reset();
			USM.Privacy = PrivacyProtocols.None;
			USM.PrivacySecret.Reset();
			MsgFlags.Authentication = false;
			MsgFlags.Privacy = false;
		}

		public void authNoPriv(byte[] userName, byte[] authenticationPassword, AuthenticationDigests authenticationProtocol)
		{
			NoAuthNoPriv(userName);
			USM.Authentication = authenticationProtocol;
			USM.AuthenticationSecret.Set(authenticationPassword);
			MsgFlags.Authentication = authenticationProtocol != AuthenticationDigests.None;
		}

		public void authPriv(byte[] userName, byte[] authenticationPassword, AuthenticationDigests authenticationProtocol,
			byte[] privacyPassword, PrivacyProtocols privacyProtocol)
		{
			authNoPriv(userName, authenticationPassword, authenticationProtocol);
			USM.Privacy = privacyProtocol;
			USM.PrivacySecret.Set(privacyPassword);
			MsgFlags.Privacy = privacyProtocol != PrivacyProtocols.None;
		}

		public void SetEngineId(byte[] engineId) { USM.EngineId.Set(engineId); }

		public void SetEngineTime(int engineBoots, int engineTime)
		{
			USM.EngineBoots = engineBoots;
			USM.EngineTime = engineTime;
		}

		private AuthenticationDigestBase authentication()
		{
			AuthenticationDigestBase digest = Authentication.GetInstance(USM.Authentication) as AuthenticationDigestBase;
			if (digest == null)
			{
				throw new SnmpAuthenticationException("Authentication protocol is not set.");
			}
			return digest;
		}

		private PrivacyProtocolBase privacy()
		{
			PrivacyProtocolBase protocol = PrivacyProtocolBase.GetInstance(USM.Privacy);
			if (protocol == null)
			{
				throw new SnmpPrivacyException("Privacy protocol is not set.");
			}
			return protocol;
		}

		public override byte[] encode()
		{
			if (MsgFlags.Privacy && !MsgFlags.Authentication)
			{
				throw new SnmpException("Privacy requires authentication.");
			}
			MutableByte scoped = new MutableByte();
			ScopedPdu.encode(scoped);
			MutableByte data = new MutableByte();
			USM.PrivacyParameters.Set(new byte[0]);
			if (MsgFlags.Privacy)
			{
				PrivacyProtocolBase protocol = privacy();
				byte[] key = protocol.PasswordToKey(USM.PrivacySecret.Value, USM.EngineId.ToArray(), authentication());
				byte[] parameters;
				byte[] encrypted = protocol.Encrypt(scoped.Value, key, USM.EngineBoots, USM.EngineTime, out parameters);
				USM.PrivacyParameters.Set(parameters);
				new OctetString(encrypted).encode(data);
			}
			else
			{
				data.Append(scoped.Value);
			}
			USM.AuthenticationParameters.Set(MsgFlags.Authentication ? new byte[12] : new byte[0]);

			MutableByte content = new MutableByte();
			new Integer32((int)Version).encode(content);
			MutableByte global = new MutableByte();
			new Integer32(MessageId).encode(global);
			new Integer32(MaxMessageSize).encode(global);
			new OctetString(new byte[] { MsgFlags.Value }).encode(global);
			new Integer32(USM_SECURITY_MODEL).encode(global);
			AsnType.BuildHeader(content, AsnType.SEQUENCE, global.Length);
			content.Append(global.Value);
			USM.encode(content);
			content.Append(data.Value);
			byte[] message = wrap(content);

			if (MsgFlags.Authentication)
			{
				int authenticationOffset = decodeSecurityOffsets(message);
				byte[] digest = authentication().authenticate(USM.AuthenticationSecret.Value, USM.EngineId.ToArray(), message);
				Array.Copy(digest, 0, message, authenticationOffset, digest.Length);
				USM.AuthenticationParameters.Set(digest);
			}
			return message;
		}

		private int decodeSecurityOffsets(byte[] message)
		{
			int end;
			int offset = decodeHeader(message, out end);
			int length;
			AsnType.ParseHeader(message, ref offset, out length);
			int authenticationOffset;
			new UserSecurityModel().decode(message, offset + length, out authenticationOffset);
			return authenticationOffset;
		}

		/// <summary>
		/// Decodes a message for the user set up beforehand (NoAuthNoPriv/authNoPriv/authPriv):
		/// an authenticated message is checked with the user's secret and the message's engine id,
		/// and an encrypted one is decrypted.
		/// </summary>
		public override int decode(byte[] buffer, int length)
		{
			byte[] data = prefix(buffer, length);
			int end;
			int offset = decodeHeader(data, out end);
			int globalLength;
			if (AsnType.ParseHeader(data, ref offset, out globalLength) != AsnType.SEQUENCE)
			{
				throw new SnmpDecodingException("Invalid global data.");
			}
			Integer32 value = new Integer32();
			offset = value.decode(data, offset);
			MessageId = value.Value;
			offset = value.decode(data, offset);
			MaxMessageSize = value.Value;
			OctetString flags = new OctetString();
			offset = flags.decode(data, offset);
			if (flags.Length != 1)
			{
				throw new SnmpDecodingException("Invalid message flags.");
			}
			offset = value.decode(data, offset);
			if (value.Value != USM_SECURITY_MODEL)
			{
				throw new SnmpDecodingException("Only the user-based security model is supported.");
			}
			bool authenticated = (flags.ToArray()[0] & MsgFlags.FLAG_AUTH) != 0;
			bool encrypted = (flags.ToArray()[0] & MsgFlags.FLAG_PRIV) != 0;
			if (authenticated && !MsgFlags.Authentication || encrypted && !MsgFlags.Privacy)
			{
				throw new SnmpAuthenticationException("Message security level does not match the user.");
			}
			MsgFlags.Value = flags.ToArray()[0];

			int authenticationOffset;
			offset = USM.decode(data, offset, out authenticationOffset);
			if (authenticated)
			{
				byte[] received = USM.AuthenticationParameters.ToArray();
				if (received.Length != 12)
				{
					throw new SnmpAuthenticationException("Invalid authentication parameters.");
				}
				MutableByte zeroed = new MutableByte(data);
				for (int i = 0; i < received.Length; i++)
				{
					zeroed[authenticationOffset + i] = 0;
				}
				if (!authentication().authenticateIncomingMsg(USM.AuthenticationSecret.Value, USM.EngineId.ToArray(), received, zeroed))
				{
					throw new SnmpAuthenticationException("Authentication of the message failed.");
				}
			}
			if (encrypted)
			{
				OctetString cipherText = new OctetString();
				offset = cipherText.decode(data, offset);
				PrivacyProtocolBase protocol = privacy();
				byte[] key = protocol.PasswordToKey(USM.PrivacySecret.Value, USM.EngineId.ToArray(), authentication());
				byte[] plain = protocol.Decrypt(cipherText.ToArray(), key, USM.EngineBoots, USM.EngineTime, USM.PrivacyParameters.ToArray());
				ScopedPdu.decode(plain, 0);
			}
			else
			{
				offset = ScopedPdu.decode(data, offset);
			}
			if (offset != end)
			{
				throw new SnmpDecodingException("Invalid message length.");
			}
			return end;
		}
	}
}
