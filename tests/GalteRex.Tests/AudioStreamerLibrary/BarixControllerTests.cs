using System;
using System.Linq;
using System.Reflection;
using AudioStreamerLibrary.Devices;
using AudioStreamerLibrary.Protocol.Barix.Custom;
using AudioStreamerLibrary.Protocol.Barix.SipClient.Responses;
using GalteRex.Tests.IoDeviceLibrary;
using Stubs.AudioStreamerLibrary;
using Xunit;

namespace GalteRex.Tests.AudioStreamerLibrary
{
    public class BarixControllerTests
    {
        // The controllers are internal; BarixStreamingDevice creates them, as here: first the
        // generic controller that finds the firmware, then the firmware's controller from it.
        private static T create<T>(string name, params object[] arguments)
        {
            Type type = typeof(IAudioControllerDevice).Assembly.GetType("AudioStreamerLibrary.Devices." + name, true);
            return (T)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, arguments, null);
        }

        /// <summary>
        /// Job: control a Barix streamer: on connect the controller sends the discover command over
        /// TCP and takes the firmware, name and MAC address from the EXSTREAMER reply.
        /// </summary>
        [Theory]
        [InlineData("TELVOTEC Custom Firmware", ExstreamerFirmwareType.TELVOTEC_Custom_Firmware)]
        [InlineData("Streaming Client", ExstreamerFirmwareType.Streaming_Client_Firmware)]
        [InlineData("Exstreamer", ExstreamerFirmwareType.Standard_Firmware)]
        public void Connect_DiscoversFirmware(string firmwareType, ExstreamerFirmwareType expected)
        {
            using (BarixStreamerSimulator streamer = new BarixStreamerSimulator { FirmwareType = firmwareType, DhcpHostName = "speaker7" })
            {
                IAudioControllerDevice controller = create<IAudioControllerDevice>("BarixControlDevice");
                try
                {
                    controller.Connect("127.0.0.1", streamer.ControlPort);
                    Assert.True(TestWait.Until(() => controller.StartupComplete));
                    Assert.Equal("c=65535", streamer.Commands[0]);
                    Assert.Equal(expected, controller.ExstreamerFirmware);
                    Assert.Equal("speaker7", controller.DeviceName);
                    Assert.Equal("0008E1010203", controller.MacAddress);
                    Assert.Equal("01.07", controller.DeviceVersion);
                }
                finally
                {
                    controller.Dispose();
                }
            }
        }

        /// <summary>
        /// Job: custom firmware commands through the controller: startup reads the configuration
        /// and the digital inputs; playback and outputs are set with the firmware's commands.
        /// </summary>
        [Fact]
        public void CustomFirmware_StartupAndCommands()
        {
            using (BarixStreamerSimulator streamer = new BarixStreamerSimulator { Inputs = 0x01 })
            {
                IAudioControllerDevice found = create<IAudioControllerDevice>("BarixControlDevice");
                found.GetType().GetProperty("ExstreamerFirmware").SetValue(found, ExstreamerFirmwareType.TELVOTEC_Custom_Firmware);
                IBarixControllerCustomTelvotecFirmware controller = create<IBarixControllerCustomTelvotecFirmware>("BarixControllerCustomTelvotecFirmware", found);
                try
                {
                    controller.Connect("127.0.0.1", streamer.ControlPort);
                    Assert.True(TestWait.Until(() => controller.StartupComplete && controller.PIO11));
                    Assert.Equal("config", streamer.Commands[0]);
                    Assert.Equal("barix", controller.ConfigureData.DhcpHostName);
                    Assert.False(controller.PIO17);

                    controller.SetDigitalOutput(BarixCustomFirmwareDigitalOutput.PIO30, true);
                    Assert.True(TestWait.Until(() => controller.PIO30));
                    Assert.Equal(0x02, streamer.Outputs);

                    controller.StartPlayback("alert.mp3");
                    controller.ShowStatus();
                    Assert.True(TestWait.Until(() => controller.Status == BarixCustomFirmwareStatus.playing_local_file));
                    Assert.Equal("alert.mp3", streamer.PlayingFile);
                }
                finally
                {
                    controller.Dispose();
                    found.Dispose();
                }
            }
        }

        /// <summary>
        /// Job: control a streamer with the standard firmware: the controller reads the volume
        /// file on startup and a new volume percentage goes out as the device's volume step.
        /// </summary>
        [Fact]
        public void StandardFirmware_ReadsAndSetsVolume()
        {
            using (BarixStreamerSimulator streamer = new BarixStreamerSimulator { FirmwareType = "Exstreamer" })
            {
                streamer.SetVolume(12);
                IAudioControllerDevice found = create<IAudioControllerDevice>("BarixControlDevice");
                found.GetType().GetProperty("ExstreamerFirmware").SetValue(found, ExstreamerFirmwareType.Standard_Firmware);
                IAudioControllerDevice controller = create<IAudioControllerDevice>("BarixControllerStandardFirmware", found);
                try
                {
                    controller.Connect("127.0.0.1", streamer.ControlPort);
                    Assert.True(TestWait.Until(() => controller.StartupComplete && controller.VolumePercentage == 60));

                    controller.VolumePercentage = 40;
                    Assert.True(TestWait.Until(() => streamer.Volume == 8));
                    Assert.Contains("v=8&L=volume.ack", streamer.Commands);
                }
                finally
                {
                    controller.Dispose();
                    found.Dispose();
                }
            }
        }

        /// <summary>
        /// Job: read the loudness setting of a streamer with the standard firmware: the query only
        /// asks for the loudness file and changes nothing on the device.
        /// </summary>
        [Fact]
        public void StandardFirmware_QueryLoudnessOnlyAsks()
        {
            using (BarixStreamerSimulator streamer = new BarixStreamerSimulator { FirmwareType = "Exstreamer" })
            {
                IAudioControllerDevice found = create<IAudioControllerDevice>("BarixControlDevice");
                found.GetType().GetProperty("ExstreamerFirmware").SetValue(found, ExstreamerFirmwareType.Standard_Firmware);
                IAudioControllerDevice controller = create<IAudioControllerDevice>("BarixControllerStandardFirmware", found);
                try
                {
                    controller.Connect("127.0.0.1", streamer.ControlPort);
                    Assert.True(TestWait.Until(() => controller.StartupComplete));

                    controller.GetType().GetMethod("QueryLoudness").Invoke(controller, null);
                    Assert.True(TestWait.Until(() => streamer.Commands.Any(command => command.Contains("L=loudness.ack"))));
                    Assert.DoesNotContain(streamer.Commands, command => command.Contains("c=10"));
                }
                finally
                {
                    controller.Dispose();
                    found.Dispose();
                }
            }
        }

        /// <summary>
        /// Job: control a streamer with the streaming client firmware: on startup the controller
        /// discovers the device and reads the volume, extension, buffer, device and configuration
        /// files; the configuration
        /// gives the device name, addresses and stream sources.
        /// </summary>
        [Fact]
        public void StreamingClient_ReadsConfiguration()
        {
            using (BarixStreamerSimulator streamer = new BarixStreamerSimulator { DhcpHostName = "hall", Url2 = "rtp://127.0.0.1:4042" })
            {
                streamer.SetVolume(10);
                IAudioControllerDevice found = create<IAudioControllerDevice>("BarixControlDevice");
                found.GetType().GetProperty("ExstreamerFirmware").SetValue(found, ExstreamerFirmwareType.TELVOTEC_Streaming_Client_Firmware);
                IBarixControllerStreamingClient controller = create<IBarixControllerStreamingClient>("BarixControllerStreamingClient", found);
                try
                {
                    controller.Connect("127.0.0.1", streamer.ControlPort);
                    Assert.True(TestWait.Until(() => controller.StartupComplete));
                    Assert.Equal(new[] { "c=65535", "L=volume.ack", "L=lradextensions.ack", "L=buffer.ack", "L=deviceinfo.ack", "L=config.ack" }, streamer.Commands.Take(6));
                    Assert.Equal("hall", controller.DeviceName);
                    Assert.Equal("127.0.0.254", controller.ConfigureData.IpGatewayAddress);
                    Assert.Equal("rtp://127.0.0.1:4042", controller.StreamSources[1]);
                }
                finally
                {
                    controller.Dispose();
                    found.Dispose();
                }
            }
        }

        /// <summary>
        /// Job: control a streamer with the SIP client firmware: the SIP controller, made from a
        /// controller that knows the firmware, asks for the device status and takes the
        /// registration and I/O state from the reply.
        /// </summary>
        [Fact]
        public void SipClient_ConnectReadsStatus()
        {
            using (BarixStreamerSimulator streamer = new BarixStreamerSimulator { Inputs = 0x05, Relays = 0x01 })
            {
                IAudioControllerDevice found = create<IAudioControllerDevice>("BarixControlDevice");
                found.GetType().GetProperty("ExstreamerFirmware").SetValue(found, ExstreamerFirmwareType.SIP_Client_Firmware);
                IBarixControllerSipClient controller = create<IBarixControllerSipClient>("BarixControllerSipClient", found);
                try
                {
                    controller.Connect("127.0.0.1", streamer.ControlPort);
                    Assert.True(TestWait.Until(() => controller.StartupComplete));
                    Assert.Equal("getstatus", streamer.Commands[0]);
                    Assert.Equal("1001", controller.UserId);
                    Assert.Equal(BarixSipClientResponse.ConnectionStateType.registered, controller.SipConnectionState);
                    Assert.Equal(0x05, controller.Inputs);
                    Assert.Equal(0x01, controller.Relays);
                }
                finally
                {
                    controller.Dispose();
                    found.Dispose();
                }
            }
        }
    }
}
