using System;
using System.Diagnostics;
using System.Net.Sockets;
using CommonLibrary.IO;
using SnmpSharpNet;

namespace CommonLibrary.Devices
{
	/// <summary>
	/// This is an SnmpTrapDevice class.
	/// </summary>
	[global::System.Xml.Serialization.XmlRoot("SnmpTrapDevice")]
	[global::System.Runtime.InteropServices.ComVisible(false)]
	public class SnmpTrapDevice : NetworkStreamInterfaceDevice
	{
		#region private constants

		/// <summary>
		/// Prefix for the MethodName strings that every member passes to the trace output.
		/// </summary>
		private const string className = "SnmpTrapDevice";

		private const string DEFAULT_DEVICE_DESCRIPTION = "SNMP Trap Device";

		#endregion private constants

		#region public constants

		/// <summary>
		/// The default network protocol type.
		/// </summary>
		public new const NetworkProtocolType DEFAULT_NETWORK_PROTOCOL = NetworkProtocolType.UDP;
		#endregion public constants

		#region constructors

		/// <summary>
		/// Default constructor.
		/// </summary>
		public SnmpTrapDevice()
			: base()
		{
			const string MethodName = className + "::SnmpTrapDevice()";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, MethodName);
			return;
		}

		/// <summary>
		/// IRTDevice Copy Constructor.
		/// </summary>
		/// <param name="networkStreamInterfaceDevice">Master reference device.</param>
		public SnmpTrapDevice(INetworkStreamInterfaceDevice networkStreamInterfaceDevice)
			: base(networkStreamInterfaceDevice)
		{
			const string MethodName = className + "::SnmpTrapDevice(INetworkStreamInterfaceDevice)";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, MethodName);
			return;
		}

		/// <summary>
		/// Internet constructor.
		/// </summary>
		/// <param name="ipAddress">Device IP address.</param>
		/// <param name="port">Device port.</param>
		/// <param name="networkProtocolType">Network communication mode.</param>
		public SnmpTrapDevice(string ipAddress, int port, NetworkProtocolType networkProtocolType)
			: base(ipAddress, port, networkProtocolType)
		{
			const string MethodName = className + "::SnmpTrapDevice(String, int)";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, MethodName);
			return;
		}

		#endregion constructors

		#region public methods

		/// <summary>
		/// Load XML options settings for the instance parameters.
		/// </summary>
		public override void LoadOptionSettings()
		{
			const string MethodName = className + "::LoadOptionSettings";

			Debugging.TRACE_EVENT(TraceEventType.Error, 2, MethodName);
			throw new NotImplementedException(MethodName);
		}

		#endregion public methods

		#region private methods

		/// <summary>
		/// Send Trap packet
		/// </summary>
		/// <param name="packet">Packet to send containing the trap</param>
		protected void SendV1Trap(SnmpV1TrapPacket packet)
		{
			const string MethodName = className + "::SendV1Trap(SnmpV1TrapPacket)";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, MethodName);
			// The whole encoded message goes out in one write, from offset 0 to its full length.
			byte[] data = packet.encode();
			this.InterfaceSocket.Write(data, 0, data.Length);
		}

		/// <summary>
		/// Send SNMP V1 Trap
		/// </summary>
		/// <param name="community">Community for the trap packet to send</param>
		/// <param name="senderSysObjectID">Sender system OID identifier</param>
		/// <param name="senderIpAdress">Sender IP address</param>
		/// <param name="genericTrap">Generic trap ID</param>
		/// <param name="specificTrap">Specific trap ID</param>
		/// <param name="senderUpTime">Sender agent uptime TimeStamp</param>
		/// <param name="varList">Objects to send in the trap packet</param>
		protected void SendV1Trap(string community, Oid senderSysObjectID, IpAddress senderIpAdress,
							 int genericTrap, int specificTrap, UInt32 senderUpTime, VbCollection varList)
		{
			const string MethodName = className + "::SendV1Trap(string, Oid, IpAddress, Int32, Int32, UInt32, VbCollection)";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, MethodName);
			SnmpV1TrapPacket packet = new SnmpV1TrapPacket(community);
			packet.Pdu.Generic = genericTrap;
			packet.Pdu.Specific = specificTrap;
			// The IpAddress is converted to an OctetString so that its raw address bytes can be
			// copied into the agent address field of the v1 trap.
			packet.Pdu.AgentAddress.Set((byte[])((OctetString)senderIpAdress));
			packet.Pdu.TimeStamp = senderUpTime;
			// This appends every binding in varList to the PDU's own binding list.
			packet.Pdu.VbList.Add(varList);
			// In a v1 trap, the enterprise field carries the sender's sysObjectID.
			packet.Pdu.Enterprise.Set(senderSysObjectID);
			SendV1Trap(packet);
		}

		/// <summary>
		/// Send Trap packet as a version 2
		/// </summary>
		/// <param name="packet">Packet to send containing the trap</param>
		protected void SendV2Trap(SnmpV2Packet packet)
		{
			const string MethodName = className + "::SendV2Trap(SnmpV2Packet)";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, MethodName);
			// Only notification PDUs are sent. A packet of any other type throws before anything
			// is written to the socket.
			if (packet.Pdu.Type != PduType.V2Trap)
			{
				throw new SnmpInvalidPduTypeException("Invalid Pdu type.");
			}
			byte[] data = packet.encode();
			this.InterfaceSocket.Write(data, 0, data.Length);
		}

		/// <summary>
		/// Send SNMP V2 Trap
		/// </summary>
		/// <param name="community">Community for the trap packet to send</param>
		/// <param name="senderUpTime">Sender agent uptime TimeStamp</param>
		/// <param name="trapObjectID">Trap object id</param>
		/// <param name="varList">Objects to send in the trap packet</param>
		protected void SendV2Trap(string community, UInt32 senderUpTime, Oid trapObjectID, VbCollection varList)
		{
			const string MethodName = className + "::SendV2Trap(string, UInt32, Oid, VbCollection)";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, MethodName);
			// Build SNMP packet
			SnmpV2Packet packet = new SnmpV2Packet(community);
			// The type must be V2Trap, or the packet overload of SendV2Trap rejects it.
			packet.Pdu.Type = PduType.V2Trap;
			// trap object id
			packet.Pdu.TrapObjectID = trapObjectID;
			// sys up time
			packet.Pdu.TrapSysUpTime.Value = senderUpTime;
			// Objects
			packet.Pdu.SetVbList(varList);
			SendV2Trap(packet);
		}

		/// <summary>
		/// Send Trap packet as a version 3
		/// </summary>
		/// <param name="packet">Packet to send containing the trap</param>
		protected void SendV3Trap(SnmpV3Packet packet)
		{
			const string MethodName = className + "::SendV3Trap(SnmpV3Packet)";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, MethodName);
			// SNMPv3 notifications reuse the v2 trap PDU, so this check is the same as the one for
			// version 2.
			if (packet.Pdu.Type != PduType.V2Trap)
			{
				throw new SnmpInvalidPduTypeException("Invalid Pdu type.");
			}
			byte[] data = packet.encode();
			this.InterfaceSocket.Write(data, 0, data.Length);
		}

		/// <summary>
		/// Send SNMP V3 Trap without authentication and privacy
		/// </summary>
		protected void SendV3Trap(byte[] engineId, Int32 senderEngineBoots, Int32 senderEngineTime, string senderUserName,
							 UInt32 senderUpTime, Oid trapObjectID, VbCollection varList)
		{
			const string MethodName = className + "::SendV3Trap(byte[], Int32, Int32, string, UInt32, Oid, VbCollection, VbCollection)";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, MethodName);
			// Build SNMP packet
			SnmpV3Packet packet = new SnmpV3Packet();
			packet.Pdu.Type = PduType.V2Trap;
			// security protocol is noAuthNoPriv
			packet.NoAuthNoPriv(System.Text.Encoding.UTF8.GetBytes(senderUserName));
			// For a notification, the sender is the authoritative engine. The receiver must be
			// configured for this engine id.
			packet.SetEngineId(engineId);
			// Boots and time describe the sender's engine clock. With authentication, a receiver
			// outside its time window rejects the message.
			packet.SetEngineTime(senderEngineBoots, senderEngineTime);
			packet.ScopedPdu.TrapObjectID.Set(trapObjectID);
			packet.ScopedPdu.TrapSysUpTime.Value = senderUpTime;
			// Add objects
			packet.ScopedPdu.VbList.Add(varList);
			// A notification is unconfirmed, so the receiver is told not to answer with a Report.
			packet.MsgFlags.Reportable = false;
			SendV3Trap(packet);
		}

		/// <summary>
		/// Send SNMP V3 Trap with authentication and without privacy
		/// </summary>
		protected void SendV3Trap(byte[] engineId, Int32 senderEngineBoots, Int32 senderEngineTime, string senderUserName,
							 UInt32 senderUpTime, Oid trapObjectID, VbCollection varList,
							 AuthenticationDigests authDigest, byte[] authSecret)
		{
			const string MethodName = className + "::SendV3Trap(byte[], Int32, Int32, string, UInt32, Oid, VbCollection, VbCollection, AuthenticationDigests, byte[])";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, MethodName);
			// Build request scoped PDU
			SnmpV3Packet packet = new SnmpV3Packet();
			packet.Pdu.Type = PduType.V2Trap;
			// security protocol is AuthNoPriv
			packet.authNoPriv(System.Text.Encoding.UTF8.GetBytes(senderUserName), authSecret, authDigest);
			packet.SetEngineId(engineId);
			packet.SetEngineTime(senderEngineBoots, senderEngineTime);
			packet.ScopedPdu.TrapObjectID.Set(trapObjectID);
			packet.ScopedPdu.TrapSysUpTime.Value = senderUpTime;
			// Add objects
			packet.ScopedPdu.VbList.Add(varList);
			packet.MsgFlags.Reportable = false;
			SendV3Trap(packet);
		}

		/// <summary>
		/// Send SNMP V3 Trap with authentication and privacy
		/// </summary>
		protected void SendV3Trap(byte[] engineId, Int32 senderEngineBoots, Int32 senderEngineTime, string senderUserName,
							 UInt32 senderUpTime, Oid trapObjectID, VbCollection varList,
							 AuthenticationDigests authDigest, byte[] authSecret,
							 PrivacyProtocols privProtocol, byte[] privSecret)
		{
			const string MethodName = className + "::SendV3Trap(byte[], Int32, Int32, string, UInt32, Oid, VbCollection, AuthenticationDigests, byte[], PrivacyProtocols, byte[])";

			Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, MethodName);
			// Build request scoped PDU
			SnmpV3Packet packet = new SnmpV3Packet();
			packet.Pdu.Type = PduType.V2Trap;
			// security protocol is AuthPriv
			packet.authPriv(System.Text.Encoding.UTF8.GetBytes(senderUserName), authSecret, authDigest, privSecret, privProtocol);
			packet.SetEngineId(engineId);
			packet.SetEngineTime(senderEngineBoots, senderEngineTime);
			packet.ScopedPdu.TrapObjectID.Set(trapObjectID);
			packet.ScopedPdu.TrapSysUpTime.Value = senderUpTime;
			// Add objects
			packet.ScopedPdu.VbList.Add(varList);
			packet.MsgFlags.Reportable = false;
			SendV3Trap(packet);
		}

		#endregion private methods
	}
}
