/*
 * Exercises the HTTP clients of both Barix firmware variants against a simulated streamer's HTTP
 * port. Each client is built by reflection from its internal type name and pointed at 127.0.0.1.
 * The tests then call GetStatusPage or UpdateConfiguration. Requests complete in the background,
 * so the tests wait before asserting: on PropertyChanged, or until a key appears in the settings
 * the streamer stored. UpdateConfiguration returns true only when something differs and is sent.
 */
using System;
using System.ComponentModel;
using System.Threading;
using AudioStreamerLibrary.Devices;
using CommonLibrary.Devices;
using GalteRex.Tests.IoDeviceLibrary;
using Stubs.AudioStreamerLibrary;
using Xunit;

namespace GalteRex.Tests.AudioStreamerLibrary
{
    public class BarixHttpClientTests
    {
        // The firmware clients are internal; the controllers create them by name, as here.
        private static IBarixHttpClientDevice create(string name, BarixStreamerSimulator streamer)
        {
            // throwOnError is true, so a wrong type name throws rather than yielding null.
            Type type = typeof(IBarixHttpClientDevice).Assembly.GetType("AudioStreamerLibrary.Devices." + name, true);
            // The true argument allows a non-public parameterless constructor.
            IBarixHttpClientDevice client = (IBarixHttpClientDevice)Activator.CreateInstance(type, true);
            // The end point is set before any request is made, since every request goes to it.
            client.RemoteEndPoint.AddressString = "127.0.0.1";
            client.RemoteEndPoint.Port = streamer.HttpPort;
            return client;
        }

        /// <summary>
        /// Job: control a streamer with the streaming client firmware: read its status page, then
        /// change one stream source; only the changed URL is written.
        /// </summary>
        [Fact]
        public void StreamingClient_ReadsStatusPageAndWritesChangedUrl()
        {
            using (BarixStreamerSimulator streamer = new BarixStreamerSimulator())
            using (IBarixHttpClientDevice client = create("BarixHttpClientStreamingClient", streamer))
            {
                // PropertyChanged can be raised off the test thread, so the count is raised with
                // Interlocked and read by the polling lambda.
                int changes = 0;
                client.PropertyChanged += (sender, e) => Interlocked.Increment(ref changes);
                client.GetStatusPage();
                // Any property change is taken as the status page having been parsed; the asserts
                // below then read the parsed values.
                Assert.True(TestWait.Until(() => changes > 0));
                Assert.Equal("127.0.0.1", client.OwnIpAddress);
                Assert.Equal("255.255.255.0", client.Netmask);
                Assert.Equal("127.0.0.254", client.IpGatewayAddress);
                Assert.Equal("barix", client.DhcpHostName);
                Assert.Equal("rtp://127.0.0.1:4040", client.Url1);

                // Url1 and Url3 are passed back unchanged and only the second URL differs, so S800
                // must be written while S700 stays absent; true means a change was sent.
                Assert.True(client.UpdateConfiguration(client.Url1, "rtp://127.0.0.1:4042", client.Url3));
                Assert.True(TestWait.Until(() => streamer.Settings.ContainsKey("S800")));
                Assert.Equal("rtp://127.0.0.1:4042", streamer.Settings["S800"]);
                Assert.False(streamer.Settings.ContainsKey("S700"));

                // Nothing differs: nothing is sent and no reset follows.
                Assert.False(client.UpdateConfiguration(client.Url1, client.Url2, client.Url3));
            }
        }

        /// <summary>
        /// Job: control a streamer with the standard firmware over HTTP: the network settings that
        /// differ are written as the firmware's setup pairs.
        /// </summary>
        [Fact]
        public void StandardFirmware_WritesChangedNetworkSettings()
        {
            using (BarixStreamerSimulator streamer = new BarixStreamerSimulator())
            using (IBarixHttpClientDevice client = create("BarixHttpClientStandardFirmware", streamer))
            {
                Assert.True(client.UpdateConfiguration("127.0.0.9", "255.255.0.0", "speaker1", "127.0.0.1", AddressConfigurationType.Static));
                // I0 holds the new address; the test waits for it before reading the other keys.
                Assert.True(TestWait.Until(() => streamer.Settings.ContainsKey("I0")));
                Assert.Equal("speaker1", streamer.Settings["S98"]);
                Assert.Equal("255", streamer.Settings["N8B1"]);
                Assert.Equal("0", streamer.Settings["N8B2"]);
                Assert.Equal("127.0.0.1", streamer.Settings["I4"]);
                Assert.Equal("127.0.0.9", streamer.Settings["I0"]);
            }
        }

        /// <summary>
        /// Job: set a stream source whose URL has its own query: the device gets the whole URL.
        /// </summary>
        [Theory]
        [InlineData("BarixHttpClientStreamingClient")]
        [InlineData("BarixHttpClientStandardFirmware")]
        public void UpdateConfiguration_UrlWithQuery_ArrivesWhole(string firmware)
        {
            using (BarixStreamerSimulator streamer = new BarixStreamerSimulator())
            using (IBarixHttpClientDevice client = create(firmware, streamer))
            {
                // The URL's own ? and & must not cut the value short: S800 must equal the full
                // string.
                string url = "http://127.0.0.1:8000/live?id=1&fmt=mp3";
                // Both firmware clients write the second URL under the same S800 key.
                Assert.True(client.UpdateConfiguration(string.Empty, url, string.Empty));
                Assert.True(TestWait.Until(() => streamer.Settings.ContainsKey("S800")));
                Assert.Equal(url, streamer.Settings["S800"]);
            }
        }

        /// <summary>
        /// Bad input must throw before any request goes out. "127.0.0" has only three parts, giving
        /// ArgumentException. The name is 21 characters, over the 15 allowed, giving
        /// ArgumentOutOfRangeException even with DHCP chosen.
        /// </summary>
        [Fact]
        public void UpdateConfiguration_InvalidAddress_ThrowsBeforeSending()
        {
            using (BarixStreamerSimulator streamer = new BarixStreamerSimulator())
            using (IBarixHttpClientDevice client = create("BarixHttpClientStandardFirmware", streamer))
            {
                Assert.Throws<ArgumentException>(() => client.UpdateConfiguration("127.0.0", "255.255.0.0", "speaker1", "127.0.0.1", AddressConfigurationType.Static));
                Assert.Throws<ArgumentOutOfRangeException>(() => client.UpdateConfiguration("127.0.0.9", "255.255.0.0", "a-name-longer-than-15", "127.0.0.1", AddressConfigurationType.DHCP));
                // Gives any request that did go out time to arrive, so the empty Settings check is
                // meaningful.
                Thread.Sleep(100);
                Assert.Empty(streamer.Settings);
            }
        }
    }
}
