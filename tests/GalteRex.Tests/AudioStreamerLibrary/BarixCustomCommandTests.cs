/*
 * Exercises the custom-firmware Barix commands against a simulated streamer over its TCP control
 * port. Each test builds a command by reflection from its class name and sends the command's
 * bytes. It then offers the growing reply back to the command until the command stops waiting.
 * Finally it checks two things: the command text the streamer recorded, and what the command
 * parsed or flagged.
 */
using System;
using System.Net.Sockets;
using System.Reflection;
using AudioStreamerLibrary.Protocol.Barix.Custom.Commands;
using Stubs.AudioStreamerLibrary;
using Xunit;

namespace GalteRex.Tests.AudioStreamerLibrary
{
    public class BarixCustomCommandTests
    {
        /// <summary>
        /// Resolves the class by name in the command assembly; with throwOnError set, a misspelled
        /// name throws TypeLoadException instead of returning null. NonPublic lets it reach
        /// non-public constructors, and arguments choose the constructor, so ("InactivityTimeout",
        /// 30) needs one that accepts a single int.
        /// </summary>
        private static BarixCommand_cmd create(string name, params object[] arguments)
        {
            Type type = typeof(BarixCommand_cmd).Assembly.GetType("AudioStreamerLibrary.Protocol.Barix.Custom.Commands." + name, true);
            return (BarixCommand_cmd)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, arguments, null);
        }

        /// <summary>
        /// GetProperty returns null for an unknown name, so a wrong name fails here with
        /// NullReferenceException; the value comes back boxed and is compared by object equality.
        /// </summary>
        private static object property(object command, string name)
        {
            return command.GetType().GetProperty(name).GetValue(command);
        }

        /// <summary>
        /// Sends the command over the TCP control port and offers the reply bytes to the command
        /// as the control interface does: all bytes so far, again after each read, until the
        /// command stops waiting.
        /// </summary>
        private static void exchange(BarixStreamerSimulator streamer, BarixCommand_cmd command)
        {
            using (TcpClient client = new TcpClient("127.0.0.1", streamer.ControlPort))
            {
                NetworkStream stream = client.GetStream();
                // A command that never stops waiting makes Read throw IOException after 3 s,
                // failing the test instead of hanging it.
                stream.ReadTimeout = 3000;
                stream.Write(command.Data, 0, command.DataLength);
                byte[] buffer = new byte[4096];
                int length = 0;
                int used = 0;
                do
                {
                    // Each read appends after the bytes already held, so the buffer always holds
                    // the whole reply so far.
                    length += stream.Read(buffer, length, buffer.Length - length);
                    // The full reply is offered from offset 0 every time; a result of 0 means the
                    // command could not use it yet, so the loop reads again.
                    used = command.CreateResponse(buffer, 0, length);
                }
                while (used == 0 || command.WaitingForResponse);
            }
        }

        /// <summary>
        /// Job: custom firmware commands: the config reply gives the network settings and the
        /// three priority stream destinations.
        /// </summary>
        [Fact]
        public void GetConfig_ReadsNetworkSettingsFromStreamer()
        {
            using (BarixStreamerSimulator streamer = new BarixStreamerSimulator())
            {
                BarixCommand_cmd command = create("GetConfig");
                exchange(streamer, command);
                // Commands[0] is the first command text the streamer received on its control port.
                Assert.Equal("config", streamer.Commands[0]);
                Assert.Equal("127.0.0.1", property(command, "IpAddress"));
                Assert.Equal("255.255.255.0", property(command, "Netmask"));
                Assert.Equal("barix", property(command, "DhcpHostName"));
                Assert.Equal(streamer.HttpPort, property(command, "WebServerPort"));
                // Url1 is expected as address and port joined by a colon, with no scheme.
                Assert.Equal("127.0.0.1:" + streamer.RtpPort, property(command, "Url1"));
                Assert.False(command.Error);
            }
        }

        /// <summary>
        /// Job: set the streamer's inactivity timeout: the firmware gets its "timeout" command.
        /// </summary>
        [Fact]
        public void InactivityTimeout_SendsTimeoutCommand()
        {
            using (BarixStreamerSimulator streamer = new BarixStreamerSimulator())
            {
                BarixCommand_cmd command = create("InactivityTimeout", 30);
                exchange(streamer, command);
                // The int 30 given to the constructor appears in the command text as "to=30".
                Assert.Equal("timeout to=30", streamer.Commands[0]);
            }
        }

        /// <summary>
        /// Covers both ways a command stops waiting: a played file is acknowledged, and a command
        /// the streamer does not know sets Error; either way exchange returns.
        /// </summary>
        [Fact]
        public void StartPlayback_EndsOnAckAndUnknownCommandEndsWithError()
        {
            using (BarixStreamerSimulator streamer = new BarixStreamerSimulator())
            {
                BarixCommand_cmd play = create("StartPlayback", "alert.mp3");
                exchange(streamer, play);
                Assert.Equal("alert.mp3", streamer.PlayingFile);
                Assert.False(play.WaitingForResponse);

                // The base command class is built directly with raw command text, which the
                // streamer does not recognise.
                BarixCommand_cmd unknown = new BarixCommand_cmd("nosuch");
                exchange(streamer, unknown);
                Assert.True(unknown.Error);
                Assert.False(unknown.WaitingForResponse);
            }
        }
    }
}
