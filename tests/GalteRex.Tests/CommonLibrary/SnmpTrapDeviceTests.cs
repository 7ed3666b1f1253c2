/*
 * Sends v1, v2c and v3 traps from an SNMP trap device to a UDP socket that the test owns on the
 * loopback address, then decodes each received datagram with SnmpSharpNet and checks its fields.
 * The constructor binds the receiver first and points the device at that socket's port, so every
 * receive reads the trap its own test just sent. A nested subclass makes the device's protected
 * send methods callable. A send that never happens shows up as a SocketException when the receive
 * times out.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using SnmpSharpNet;
using Xunit;

namespace GalteRex.Tests.CommonLibrary
{
    /// <summary>
    /// The SNMP trap device sends traps over UDP to a receiver on 127.0.0.1 (the test's socket),
    /// which decodes them.
    /// </summary>
    public class SnmpTrapDeviceTests : IDisposable
    {
        /// <summary>Makes the device's protected send methods reachable, as a derived device would.</summary>
        private class TrapSender : SnmpTrapDevice
        {
            /// <summary>
            /// The protocol is fixed to UDP to match the UdpClient that reads the traps.
            /// </summary>
            public TrapSender(string ipAddress, int port) : base(ipAddress, port, NetworkProtocolType.UDP) { }

            public void V1(string community, Oid enterprise, IpAddress agent, int generic, int specific, uint upTime, VbCollection list)
            {
                SendV1Trap(community, enterprise, agent, generic, specific, upTime, list);
            }

            public void V2(string community, uint upTime, Oid trapOid, VbCollection list)
            {
                SendV2Trap(community, upTime, trapOid, list);
            }

            /// <summary>
            /// Takes a packet the caller has built, so a test can hand in a packet whose PDU type
            /// is not a trap.
            /// </summary>
            public void V2(SnmpV2Packet packet)
            {
                SendV2Trap(packet);
            }

            /// <summary>
            /// Passes every USM parameter through unchanged: engine ID, boots, time, user name,
            /// digest, privacy protocol and both secrets.
            /// </summary>
            public void V3(byte[] engineId, int boots, int time, string user, uint upTime, Oid trapOid, VbCollection list,
                AuthenticationDigests digest, byte[] authSecret, PrivacyProtocols privacy, byte[] privSecret)
            {
                SendV3Trap(engineId, boots, time, user, upTime, trapOid, list, digest, authSecret, privacy, privSecret);
            }
        }

        private readonly UdpClient receiver;
        private readonly TrapSender device;

        public SnmpTrapDeviceTests()
        {
            // Port 0 lets the operating system pick a free port, which is read back on the next
            // lines and given to the device.
            receiver = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            // Without a timeout, Receive would block forever when nothing arrives. With 3000 ms, a
            // lost trap fails the test with a SocketException.
            receiver.Client.ReceiveTimeout = 3000;
            int port = ((IPEndPoint)receiver.Client.LocalEndPoint).Port;
            device = new TrapSender("127.0.0.1", port);
            device.Connect();
        }

        public void Dispose()
        {
            // The device is closed and disposed before the receiving socket goes away.
            device.Close("test done");
            device.Dispose();
            receiver.Close();
        }

        private byte[] receive()
        {
            IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
            // Receive overwrites from with the sender's address and returns exactly one datagram.
            return receiver.Receive(ref from);
        }

        /// <summary>
        /// Builds two varbinds, a string and a negative integer. -129 lies just below the one-byte
        /// signed range, so BER needs two content bytes for it.
        /// </summary>
        private static VbCollection objects()
        {
            VbCollection list = new VbCollection();
            list.Add(new Oid("1.3.6.1.4.1.8072.2.3.2.1"), new OctetString("door open"));
            list.Add(new Oid("1.3.6.1.4.1.8072.2.3.2.2"), new Integer32(-129));
            return list;
        }

        [Fact]
        public void V2TrapArrivesAndDecodes()
        {
            Oid trapOid = new Oid("1.3.6.1.4.1.8072.2.3.0.1");
            device.V2("site-a", 4200, trapOid, objects());

            byte[] data = receive();
            // SEQUENCE, version 1 (v2c), community "site-a", then the SNMPv2-Trap PDU (0xA7).
            Assert.Equal(0x30, data[0]);
            // These are the bytes from offset 2 on: INTEGER, length 1, value 1 (v2c), then OCTET
            // STRING, length 6, the six community characters, then the trap PDU tag. Offset 2
            // skips the outer SEQUENCE tag and a one-byte length, which is only right while the
            // whole message stays under 128 bytes.
            byte[] head = { 0x02, 0x01, 0x01, 0x04, 0x06, (byte)'s', (byte)'i', (byte)'t', (byte)'e', (byte)'-', (byte)'a', 0xA7 };
            Assert.Equal(head, new ArraySegment<byte>(data, 2, head.Length));

            // GetProtocolVersion reads only the version field, which is what decides the packet
            // class used to decode.
            Assert.Equal(SnmpVersion.Ver2, SnmpPacket.GetProtocolVersion(data, data.Length));
            SnmpV2Packet packet = new SnmpV2Packet();
            packet.decode(data, data.Length);
            Assert.Equal("site-a", packet.Community.ToString());
            Assert.Equal(PduType.V2Trap, packet.Pdu.Type);
            Assert.Equal(trapOid, packet.Pdu.TrapObjectID);
            Assert.Equal(4200u, packet.Pdu.TrapSysUpTime.Value);
            // The count of 2 shows that uptime and trap OID are not part of VbList. The list holds
            // just the two objects that were sent.
            Assert.Equal(2, packet.Pdu.VbList.Count);
            Assert.Equal("door open", packet.Pdu.VbList[0].Value.ToString());
            Assert.Equal(-129, ((Integer32)packet.Pdu.VbList[1].Value).Value);
        }

        [Fact]
        public void V1TrapCarriesEnterpriseAgentAndTrapNumbers()
        {
            // Generic trap 6 is enterpriseSpecific in SNMPv1, the case where the specific number
            // 17 applies. 99 is the timestamp.
            device.V1("public", new Oid("1.3.6.1.4.1.8072.3.2.10"), new IpAddress("10.1.2.3"), 6, 17, 99, objects());

            byte[] data = receive();
            Assert.Equal(SnmpVersion.Ver1, SnmpPacket.GetProtocolVersion(data, data.Length));
            SnmpV1TrapPacket packet = new SnmpV1TrapPacket();
            packet.decode(data, data.Length);
            Assert.Equal("public", packet.Community.ToString());
            Assert.Equal("1.3.6.1.4.1.8072.3.2.10", packet.Pdu.Enterprise.ToString());
            Assert.Equal("10.1.2.3", packet.Pdu.AgentAddress.ToString());
            Assert.Equal(6, packet.Pdu.Generic);
            Assert.Equal(17, packet.Pdu.Specific);
            Assert.Equal(99u, packet.Pdu.TimeStamp);
            Assert.Equal(2, packet.Pdu.VbList.Count);
        }

        [Fact]
        public void PacketThatIsNoV2TrapIsRefusedBeforeSending()
        {
            SnmpV2Packet packet = new SnmpV2Packet("public");
            packet.Pdu.Type = PduType.Get;

            // The device rejects a Get PDU by throwing, before anything goes onto the wire.
            Assert.Throws<SnmpInvalidPduTypeException>(() => device.V2(packet));

            // Here a timeout is the expected outcome, so it is shortened to keep the test quick.
            receiver.Client.ReceiveTimeout = 300;
            Assert.Throws<SocketException>(() => receive());
        }

        [Fact]
        public void V3TrapIsAuthenticatedAndEncrypted()
        {
            AuthenticationDigests digest = AuthenticationDigests.SHA1;
            PrivacyProtocols privacy = PrivacyProtocols.AES128;
            byte[] engineId = { 0x80, 0x00, 0x1F, 0x88, 0x04, 0x67, 0x61, 0x6C };
            byte[] authSecret = Encoding.UTF8.GetBytes("auth-secret");
            byte[] privSecret = Encoding.UTF8.GetBytes("priv-secret");
            Oid trapOid = new Oid("1.3.6.1.6.3.1.1.5.3");
            // Engine boots 5, engine time 1234 and uptime 777 are each checked again after
            // decoding.
            device.V3(engineId, 5, 1234, "operator", 777, trapOid, objects(), digest, authSecret, privacy, privSecret);

            byte[] data = receive();
            Assert.Equal(SnmpVersion.Ver3, SnmpPacket.GetProtocolVersion(data, data.Length));
            // The scoped PDU travels encrypted: its text is not in the datagram.
            Assert.DoesNotContain("door open", Encoding.ASCII.GetString(data));

            SnmpV3Packet packet = new SnmpV3Packet();
            // The user's secrets and algorithms must be set before decode, so the packet can check
            // the digest and decrypt the scoped PDU.
            packet.authPriv(Encoding.UTF8.GetBytes("operator"), authSecret, digest, privSecret, privacy);
            packet.decode(data, data.Length);
            Assert.Equal("operator", packet.USM.SecurityName.ToString());
            Assert.Equal(5, packet.USM.EngineBoots);
            Assert.Equal(1234, packet.USM.EngineTime);
            // Traps are unconfirmed, so the reportable flag is expected to be clear.
            Assert.False(packet.MsgFlags.Reportable);
            Assert.Equal(trapOid, packet.ScopedPdu.TrapObjectID);
            Assert.Equal(777u, packet.ScopedPdu.TrapSysUpTime.Value);
            Assert.Equal("door open", packet.ScopedPdu.VbList[0].Value.ToString());

            // A receiver with another authentication secret rejects the message.
            SnmpV3Packet wrong = new SnmpV3Packet();
            // The privacy secret is the same and only the authentication secret differs, so the
            // failure comes from the digest check.
            wrong.authPriv(Encoding.UTF8.GetBytes("operator"), Encoding.UTF8.GetBytes("other-secret"), digest, privSecret, privacy);
            Assert.Throws<SnmpAuthenticationException>(() => wrong.decode(data, data.Length));
        }
    }
}
