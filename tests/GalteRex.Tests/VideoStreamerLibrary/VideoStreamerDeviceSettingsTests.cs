/*
 * Tests the video streamer device's settings in three ways. A device with display options off and
 * debug coordinates on is written to XML inside a root element and read back into a new device.
 * The same device is connected to a local TCP listener to check that the off options stay off. A
 * fresh device also takes its values from the library's option settings, which are changed for
 * that test and restored afterwards.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Xml;
using CommonLibrary.Devices;
using VideoStreamerLibrary.Devices;
using Xunit;
using VideoStreamerDataManager = VideoStreamerLibrary.DataManager;

namespace GalteRex.Tests.VideoStreamerLibrary
{
    /// <summary>
    /// The video streamer device's settings: written to and read from its XML form, and taken from
    /// the library's option settings.
    /// </summary>
    public class VideoStreamerDeviceSettingsTests
    {
        /// <summary>
        /// Builds the state that assertConfigured checks, so a change to one of these values needs
        /// the same change there.
        /// </summary>
        private static VideoStreamerDevice configuredDevice()
        {
            VideoStreamerDevice device = new VideoStreamerDevice();
            device.DeviceName = "Mast";
            device.DeviceDescription = "Mast camera";
            device.SetMaintainAspectRatioState(false);
            device.SetStretchToFitState(false);
            device.SetShowDebugCoordinatesState(true);
            device.SetRememberEachDeviceSettingsState(false);
            device.SetEnableStatusUpdatesState(false);
            return device;
        }

        private static void assertConfigured(VideoStreamerDevice device)
        {
            Assert.Equal("Mast", device.DeviceName);
            Assert.Equal("Mast camera", device.DeviceDescription);
            Assert.False(device.MaintainAspectRatio);
            Assert.False(device.StretchToFit);
            Assert.True(device.ShowDebugCoordinates);
            Assert.False(device.RememberEachDeviceSettings);
            Assert.False(device.EnableStatusUpdates);
        }

        [Fact]
        public void SettingsSurviveXmlAndRaiseTheRememberSettingEvent()
        {
            string xml;
            using (VideoStreamerDevice device = configuredDevice())
            using (StringWriter text = new StringWriter())
            {
                // Disposing the XmlWriter before text.ToString flushes its buffered output into
                // the StringWriter; read earlier, the string could be incomplete.
                using (XmlWriter writer = XmlWriter.Create(text))
                {
                    // Wrapping WriteXml's output in an element named after the class gives the
                    // text one root element for XmlReader to read.
                    writer.WriteStartElement(VideoStreamerDevice.className);
                    device.WriteXml(writer);
                    writer.WriteEndElement();
                }
                xml = text.ToString();
            }

            using (VideoStreamerDevice copy = new VideoStreamerDevice())
            {
                int rememberChanges = 0;
                // Counts how often ReadXml raises the event; exactly one raise is expected, even
                // though the value read back is false.
                copy.RememberEachDeviceSettingsChangedEvent += (sender, e) => rememberChanges++;
                copy.ReadXml(XmlReader.Create(new StringReader(xml)));

                assertConfigured(copy);
                Assert.Equal(1, rememberChanges);
            }
        }

        [Fact]
        public void DisplayOptionsTurnedOffStayOffWhenTheDeviceConnects()
        {
            // Port 0 lets the operating system pick a free port, which is then read back from
            // LocalEndpoint for the device.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                using (VideoStreamerDevice device = configuredDevice())
                {
                    device.RemoteIpAddress = "127.0.0.1";
                    device.RemotePort = ((IPEndPoint)listener.LocalEndpoint).Port;
                    device.Connect();

                    Assert.Equal(ConnectionStateType.Connected, device.ConnectionState);
                    Assert.False(device.MaintainAspectRatio);
                    Assert.False(device.StretchToFit);
                }
            }
            finally
            {
                // Stopping the listener in finally frees the port even when Connect or an
                // assertion throws.
                listener.Stop();
            }
        }

        [Fact]
        public void NewDeviceTakesTheOptionSettings()
        {
            // The settings are reached through a static Instance, so their current values are
            // saved here and restored in finally, keeping the changes from leaking into other
            // tests.
            VideoStreamerDataManager settings = VideoStreamerDataManager.Instance;
            int port = settings.SettingDefaultPort;
            bool showDebugCoordinates = settings.SettingShowDebugCoordinates;
            string description = settings.SettingDefaultDeviceDescription;
            try
            {
                settings.SettingDefaultPort = 8554;
                settings.SettingShowDebugCoordinates = true;
                settings.SettingDefaultDeviceDescription = "Bow camera";

                using (VideoStreamerDevice device = new VideoStreamerDevice())
                {
                    // The assertions show that the port, debug-coordinate flag and description all
                    // come from these settings.
                    device.LoadOptionSettings();

                    Assert.Equal(8554, device.RemotePort);
                    Assert.True(device.ShowDebugCoordinates);
                    Assert.Equal("Bow camera", device.DeviceDescription);
                }
            }
            finally
            {
                settings.SettingDefaultPort = port;
                settings.SettingShowDebugCoordinates = showDebugCoordinates;
                settings.SettingDefaultDeviceDescription = description;
            }
        }
    }
}
