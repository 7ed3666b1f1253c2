/*
 * Tests the protocol's frame classes directly in memory, with no sockets. Each test builds a
 * command or response with one constructor, takes its bytes, and parses them back through the
 * constructor that takes a byte span or a parsed MassNotificationCommand or
 * MassNotificationResponse. The tests cover the checksum and length fields, rejection of damaged
 * frames, the NAK error text, finding a reply in a shared buffer, and round trips of status,
 * discovery, satellite configuration and combined status, including XML and JSON. The aliases at
 * the top choose between same-named command and response types.
 */
using System;
using MassNotificationLibrary.Protocol.Telvotec;
using MassNotificationLibrary.Protocol.Telvotec.Commands;
using MassNotificationLibrary.Protocol.Telvotec.Responses;
using Xunit;
using GetAvailabilityStatistics = MassNotificationLibrary.Protocol.Telvotec.Commands.GetAvailabilityStatistics;
using GetCombinedStatusResponse = MassNotificationLibrary.Protocol.Telvotec.Responses.GetCombinedStatus;
using GetStatus = MassNotificationLibrary.Protocol.Telvotec.Commands.GetStatus;
using GetStatusDetailsResponse = MassNotificationLibrary.Protocol.Telvotec.Responses.GetStatusDetails;
using GetStatusResponse = MassNotificationLibrary.Protocol.Telvotec.Responses.GetStatus;
using SetVolume = MassNotificationLibrary.Protocol.Telvotec.Commands.SetVolume;
using GetSatelliteTerminalConfiguration = MassNotificationLibrary.Protocol.Telvotec.Commands.GetSatelliteTerminalConfiguration;
using SatelliteConfigurationResponse = MassNotificationLibrary.Protocol.Telvotec.Responses.GetSatelliteTerminalConfiguration;

namespace GalteRex.Tests.MassNotificationLibrary
{
    /// <summary>
    /// Framing of the mass notification protocol: start byte, command, little-endian length,
    /// payload, checksum (sum of the bytes before it, modulo 256).
    /// </summary>
    public class MassNotificationProtocolTests
    {
        [Fact]
        public void ChecksumWrapsAndFramesRoundTrip()
        {
            // 0xFF + 0x02 = 0x101; modulo 256 this leaves 0x01.
            Assert.Equal(0x01, MassNotificationConstants.CalculateChecksum(new byte[] { 0xFF, 0x02 }, 0, 2));

            SetVolume command = new SetVolume(-10);
            // Six bytes: start, command, two length bytes, one payload byte and the checksum.
            Assert.Equal(6, command.DataLength);
            Assert.Equal(MassNotificationConstants.START_OF_MESSAGE, command.Data[0]);
            Assert.Equal(SetVolume.COMMAND, command.Data[1]);
            // The length is little-endian (low byte at index 2) and counts the whole frame, header
            // and checksum included.
            Assert.Equal(6, command.Data[2] | (command.Data[3] << 8));
            // The checksum covers the five bytes before it, indices 0 to 4.
            Assert.Equal(MassNotificationConstants.CalculateChecksum(command.Data, 0, 5), command.Checksum);
            // The attenuation must come back as -10 after passing through its single payload byte.
            Assert.Equal(-10, new SetVolume(command).Attenuation);

            byte[] request = new GetAvailabilityStatistics(2).Data;
            // The command is rebuilt from a generic parsed command, the route the receiving side
            // takes.
            Assert.Equal(2, new GetAvailabilityStatistics(new MassNotificationCommand(request, 0, request.Length)).ClientIndex);
        }

        [Fact]
        public void DamagedOrForeignFramesAreRejected()
        {
            // A clone is changed so the command's own Data is left as built.
            byte[] frame = (byte[])new GetStatus().Data.Clone();
            // One changed byte makes the checksum mismatch, so parsing throws FormatException.
            frame[4]++;
            Assert.Throws<FormatException>(() => new MassNotificationCommand(frame, 0, frame.Length));

            // A five-byte span of a GetStatus command frame is not a status details reply, and the
            // response parser rejects it with ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(() => new GetStatusDetailsResponse(new MassNotificationResponse(new GetStatus().Data, 0, 5), false));

            byte[] response = new NotAcknowledgeResponse(GetStatus.COMMAND, ErrorCodeType.INV_VOLUME).Data;
            // Changing the last byte, the checksum, makes the response parser throw
            // ArgumentOutOfRangeException, where the command parser above throws FormatException.
            response[response.Length - 1]++;
            Assert.Throws<ArgumentOutOfRangeException>(() => new MassNotificationResponse(response, 0, response.Length));
        }

        [Fact]
        public void NakNamesTheRefusedCommandAndTheError()
        {
            NotAcknowledgeResponse nak = new NotAcknowledgeResponse(SetVolume.COMMAND, ErrorCodeType.INV_VOLUME);
            MassNotificationResponse parsed = new MassNotificationResponse(nak.Data, 0, nak.DataLength);
            Assert.True(parsed.IsNak);
            Assert.Equal(SetVolume.COMMAND, parsed.CommandCode);
            // The text joins "NAK", the refused command's name with its hex code, and the error's
            // description with its hex code.
            Assert.Equal("NAK, SetVolume (0x30), Attenuation value supplied is invalid (0xE6)", parsed.ErrorCode);
        }

        [Fact]
        public void StatusSurvivesTheAcknowledgement()
        {
            // Flags 0x03 read back as audio active and mute enabled, and faults 0x20 as the data
            // acquisition module fault.
            StatusType status = new StatusType(0x03, 0x00000020, -30, 50, 0);
            GetStatusResponse response = new GetStatusResponse(status);
            // A built status reply has the fixed LENGTH.
            Assert.Equal(GetStatusResponse.LENGTH, response.DataLength);
            GetStatusResponse parsed = new GetStatusResponse(response.Data, 0, response.DataLength);
            Assert.True(parsed.Status.StatusFlags.AudioActive);
            Assert.True(parsed.Status.StatusFlags.MuteEnable);
            Assert.Equal(-30, parsed.Status.Attenuation);
            Assert.Equal(50, parsed.Status.EndpointVolume);
            Assert.True(parsed.Status.DeviceFaults.DataAcquisitionModule);
        }

        [Fact]
        public void CommandFindsItsReplyBehindAnotherFrame()
        {
            byte[] other = new NotAcknowledgeResponse(SetVolume.COMMAND, ErrorCodeType.INV_VOLUME).Data;
            byte[] reply = new GetStatusResponse(new StatusType(0x03, 0, -30, 50, 0)).Data;
            byte[] buffer = new byte[other.Length + reply.Length];
            other.CopyTo(buffer, 0);
            reply.CopyTo(buffer, other.Length);

            GetStatus command = new GetStatus();
            // The leading NAK for SetVolume is skipped. The expected return value is reply.Length,
            // the size of the GetStatus reply, not the whole buffer.
            Assert.Equal(reply.Length, command.CreateResponse(buffer, 0, buffer.Length));
            Assert.Equal(GetStatus.COMMAND, ((MassNotificationResponse)command.Response).CommandCode);
        }

        [Fact]
        public void CombinedStatusKeepsBatteryVoltageAndUpperAmplifierFaults()
        {
            // 0x0200 sets bit 9, in the upper byte of the amplifier mask, which must survive the
            // round trip.
            StatusDetailsType details = new StatusDetailsType { BatteryCharge = 80, AmplifierStatus = (global::CommonLibrary.BaseTypes.BitMask16)(ushort)0x0200 };
            global::IoDeviceLibrary.Protocol.PowerModuleDetailedStatusType power = new global::IoDeviceLibrary.Protocol.PowerModuleDetailedStatusType { BatteryVoltage = 24.5 };
            GetCombinedStatusResponse reply = new GetCombinedStatusResponse(new StatusType(0x03, 0, -30, 50, 0), details, power, new SatelliteTerminalDetailedStatusType(), 0);

            // Parsing takes a StatusDetailsType; an empty one is passed, so AmpsFaulted must come
            // from the reply bytes.
            GetCombinedStatusResponse parsed = new GetCombinedStatusResponse(new MassNotificationResponse(reply.Data, 0, reply.DataLength), new StatusDetailsType());
            Assert.Equal(24.5, parsed.CombinedStatus.PowerModuleBatteryVoltage);
            Assert.Equal(0x0200, (ushort)parsed.CombinedStatus.AmpsFaulted);
        }

        [Fact]
        public void DiscoveryReplyWithUndottedFirmwareReadsBack()
        {
            // The firmware is sent as "0102" with no dot and should read back as "01.02".
            DiscoveryResponse sent = new DiscoveryResponse("00:11:22:33:44:55", "127.0.0.1", "unit", "0102", DiscoveryDeviceType.Ixvilix_EDGE_600);
            DiscoveryResponse parsed = new DiscoveryResponse(System.Net.IPAddress.Loopback, sent.Data, sent.Data.Length);
            Assert.Equal("01.02", parsed.FirmwareVersion);
            Assert.Equal("unit", parsed.DeviceName);
        }

        [Fact]
        public void EndpointListWithAStrayByteIsReadToItsEnd()
        {
            byte[] frame = { MassNotificationConstants.START_OF_MESSAGE, SetAudioStreamEndpoints.COMMAND, 14, 0, 0, 127, 0, 0, 1, 0x90, 0x1F, 0, 0, 0 };
            // The checksum fills the last byte and is computed over the 13 bytes before it; the
            // length field says 14.
            frame[13] = MassNotificationConstants.CalculateChecksum(frame, 0, 13);
            MassNotificationCommand received = new MassNotificationCommand(frame, 0, frame.Length);

            // Parsing runs on a task with a 5-second wait, so a parse that never ends fails the
            // test instead of hanging it.
            System.Threading.Tasks.Task<SetAudioStreamEndpoints> parse = System.Threading.Tasks.Task.Run(() => new SetAudioStreamEndpoints(received));
            Assert.True(parse.Wait(5000));
            Assert.Equal(8080, parse.Result.AudioStreamEndpoints[0].Port);
        }

        [Fact]
        public void CredentialsAndConnectBytesTravelInTheirOwnPayload()
        {
            Credentials command = new Credentials { CredentialsData = 3 };
            // Each single field must come back through its own payload after the frame is parsed.
            Credentials parsed = new Credentials(new MassNotificationCommand(command.Data, 0, command.DataLength));
            Assert.Equal(3, parsed.CredentialsData);

            Connect connect = new Connect { ConnectData = 5 };
            Assert.Equal(5, new Connect(new MassNotificationCommand(connect.Data, 0, connect.DataLength)).ConnectData);
        }

        [Fact]
        public void SatelliteConfigurationWithoutWifiStringsReadsBack()
        {
            SatelliteTerminalConfigurationType configuration = new SatelliteTerminalConfigurationType { PdpAddress = System.Net.IPAddress.Loopback, SwVersion = "1.2,3.4", WifiSsid = "net", WifiPassword = "secret" };
            // With IncludeLongSwVersion the Wi-Fi strings are not sent and read back empty, while
            // the version, comma included, comes back whole.
            SatelliteConfigurationResponse reply = new SatelliteConfigurationResponse(configuration, GetSatelliteTerminalConfiguration.ConfigurationFlagsType.IncludeLongSwVersion);

            SatelliteConfigurationResponse parsed = new SatelliteConfigurationResponse(new MassNotificationResponse(reply.Data, 0, reply.DataLength));
            Assert.Equal("1.2,3.4", parsed.SwVersion);
            Assert.Equal("", parsed.WifiSsid);
            Assert.Equal("", parsed.WifiPassword);
        }

        [Fact]
        public void SatelliteWifiNamesWithSpacesReadBackWhole()
        {
            SatelliteTerminalConfigurationType configuration = new SatelliteTerminalConfigurationType { PdpAddress = System.Net.IPAddress.Loopback, SwVersion = "3.4", WifiSsid = "field net", WifiPassword = "open sesame" };
            // GetAll sends the Wi-Fi strings too; the expected values keep their inner spaces.
            SatelliteConfigurationResponse reply = new SatelliteConfigurationResponse(configuration, GetSatelliteTerminalConfiguration.ConfigurationFlagsType.GetAll);

            SatelliteConfigurationResponse parsed = new SatelliteConfigurationResponse(new MassNotificationResponse(reply.Data, 0, reply.DataLength));
            Assert.Equal("field net", parsed.Configuration.WifiSsid);
            Assert.Equal("open sesame", parsed.Configuration.WifiPassword);
        }

        [Fact]
        public void CombinedStatusReadsPowerModuleFaultsFromXml()
        {
            CombinedStatusType status = new CombinedStatusType();
            // Fault flag names are given as comma-and-space separated text in the
            // PowerModFaultDetail element.
            using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(new System.IO.StringReader("<CombinedStatus><PowerModFaultDetail>Power_Off, Charger_Com</PowerModFaultDetail></CombinedStatus>")))
            {
                status.ReadXml(reader);
            }
            Assert.True(status.PowerModuleFaultDetail.PowerOff);
            Assert.True(status.PowerModuleFaultDetail.ChargerCom);
        }

        [Fact]
        public void CombinedStatusSurvivesJson()
        {
            CombinedStatusType sent = new CombinedStatusType
            {
                PowerModuleFaultDetail = new global::IoDeviceLibrary.Protocol.PowerModuleFaultsType(0x0001),
                PowerModuleBatteryVoltage = 24.5,
                SatelliteStatus = global::CommonLibrary.Protocol.OperationalStatusType.ACTIVE,
                SatelliteState = LoginStateType.Online,
                SatelliteFaultDetail = SatelliteTerminalFaultFlagsValueType.Gps_Not_Locked,
                SatelliteRssi = -61.5
            };
            CombinedStatusType read = new CombinedStatusType();
            // Stringify output is read back through ParseJson into a new instance, and every set
            // field is compared below.
            read.ParseJson(sent.Stringify());

            // The raw faults come back as 1, the value the fault type was built from.
            Assert.Equal(1u, read.PowerModuleFaultDetail.FaultsRaw);
            Assert.Equal(24.5, read.PowerModuleBatteryVoltage);
            Assert.Equal(global::CommonLibrary.Protocol.OperationalStatusType.ACTIVE, read.SatelliteStatus);
            Assert.Equal(LoginStateType.Online, read.SatelliteState);
            Assert.Equal(SatelliteTerminalFaultFlagsValueType.Gps_Not_Locked, read.SatelliteFaultDetail);
            Assert.Equal(-61.5, read.SatelliteRssi);
        }
    }
}
