using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using global::IoDeviceLibrary.Devices.Teensy.Apb;
using global::IoDeviceLibrary.Devices.Teensy.TeensyCommon;
using global::IoDeviceLibrary.Devices.Teensy.Utils.TeensyFlashUtility;
using Stubs.IoDeviceLibrary;
using Xunit;
using DataManager = global::IoDeviceLibrary.DataManager;
using TeensyFirmwareBoardType = global::IoDeviceLibrary.Devices.Teensy.Utils.TeensyFlashUtility.Enums.TeensyFirmwareBoardType;

namespace GalteRex.Tests.IoDeviceLibrary
{
    public class TeensyFirmwareTests
    {
        /// <summary>Firmware image and its metadata, as the resources of the program hold them.</summary>
        private class FirmwareReader : IFirmwareReader
        {
            /// <summary>
            /// The version the metadata reports, chosen per test.
            /// </summary>
            private readonly string version;

            public FirmwareReader(string version)
            {
                this.version = version;
            }

            public TeensyFirmwareMetadata GetFirmwareMetadata(TeensyFirmwareBoardType boardType)
            {
                // The metadata is built as JSON text holding only a version; "2.2.0", for example,
                // gives {"version":"2.2.0"}.
                return TeensyFirmwareMetadata.FromString("{\"version\":\"" + version + "\"}");
            }

            public byte[] GetFirmwareBinary(TeensyFirmwareBoardType boardType)
            {
                // The image is a single Intel HEX end-of-file record, enough for the updater to
                // write out and hand on.
                return Encoding.ASCII.GetBytes(":00000001FF");
            }
        }

        /// <summary>The TyCmd stand-in, stubs/IoDeviceLibrary/tycmd.sh, found above the test assembly.</summary>
        private static string tyCmdStandIn()
        {
            // Walks up from the test assembly's base directory, one parent at a time, until a
            // stubs/IoDeviceLibrary/tycmd.sh exists there, so the lookup does not depend on how
            // deep the build output sits.
            for (DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string path = Path.Combine(dir.FullName, "stubs", "IoDeviceLibrary", "tycmd.sh");
                if (File.Exists(path)) return path;
            }
            // Reaching the file system root without a match ends the search with this exception.
            throw new FileNotFoundException("stubs/IoDeviceLibrary/tycmd.sh");
        }

        /// <summary>
        /// A newer image (2.2.0) needs an update; the installed version (2.1.0) and an older one
        /// (2.0.9) do not.
        /// </summary>
        [Theory]
        [InlineData("2.2.0", true)]
        [InlineData("2.1.0", false)]
        [InlineData("2.0.9", false)]
        public void VersionCheckWantsAnUpdateOnlyForNewerFirmware(string firmwareVersion, bool updateRequired)
        {
            // The setting's policy 1 is "update if newer"; the board (stand-in) runs 2.1.0.
            using (var standIn = new TeensyBoardStandIn("apb"))
            using (var board = new ApbNetworkDevice(1))
            {
                board.RemoteIpAddress = "127.0.0.1";
                board.RemotePort = standIn.Port;
                board.Connect();
                // The check compares against the version the board has read, so the test waits
                // until VersionInfo holds 2.1.0.
                Assert.True(TestWait.Until(() => board.StartupComplete && board.VersionInfo != null && board.VersionInfo.Version == "2.1.0"));

                var progress = new List<FlashProgressEventArgs>();
                var utility = new TeensyFlashUtility(new FirmwareReader(firmwareVersion));
                utility.FlashProgressChanged += (sender, e) => progress.Add(e);
                // Progress is read straight after this call returns, so the test relies on the
                // events having been raised by then.
                utility.UpdateBoards(new List<TeensyDevice> { board }, false, true);

                // Exactly one event is expected in every case, the finished version check, so no
                // flashing stage may follow even when an update is required.
                FlashProgressEventArgs check = Assert.Single(progress);
                Assert.Equal(FlashProgressEventArgs.FlashStageType.VersionCheckFinished, check.Stage);
                Assert.Equal(updateRequired, check.UpdateRequired);
                Assert.Equal("2.1.0", check.InstalledVersion);
                Assert.Equal(firmwareVersion, check.LatestVersion);
                // The check also leaves the image's version on the board as
                // FirmwareRequiredVersion.
                Assert.Equal(firmwareVersion, board.FirmwareRequiredVersion);
            }
        }

        [Fact]
        public void UpdaterHandsTheFirmwareFileToTheFlashingToolForTheBoardsPort()
        {
            // The board's serial port is named but never opened (mono cannot open it); the
            // updater closes the board, writes the image to a .hex file, starts the tool named in
            // the setting and removes the file afterwards.
            string log = Path.GetTempFileName();
            // The shared DataManager setting is saved so that finally can put it back for other
            // tests.
            string toolPath = DataManager.Instance.SettingTyCmdPath;
            DataManager.Instance.SettingTyCmdPath = tyCmdStandIn();
            Environment.SetEnvironmentVariable("TYCMD_STANDIN_LOG", log);
            try
            {
                using (var board = new ApbSerialDevice(1) { PortName = "/dev/ttyACM7" })
                {
                    var firmware = new TeensyFirmware(TeensyFirmwareBoardType.FW_BOARD_APB, new FirmwareReader("2.2.0"));
                    // The one-record image together with its metadata counts as valid firmware.
                    Assert.True(firmware.IsValid);

                    new TyCmdTeensyUpdater().UpdateFirmware(board, firmware);

                    string[] lines = File.ReadAllLines(log);
                    Assert.Equal(2, lines.Length);
                    // The tool is called as "upload -B @" plus the port name, followed by the path
                    // of the written hex file.
                    Assert.StartsWith("upload -B @/dev/ttyACM7 ", lines[0]);
                    string hexFile = lines[0].Substring("upload -B @/dev/ttyACM7 ".Length);
                    Assert.EndsWith(".hex", hexFile);
                    Assert.Equal(":00000001FF", lines[1]);
                    // The hex file is gone once the updater returns, and the board no longer
                    // reports an update in progress.
                    Assert.False(File.Exists(hexFile));
                    Assert.False(board.FirmwareIsUpdating);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("TYCMD_STANDIN_LOG", null);
                DataManager.Instance.SettingTyCmdPath = toolPath;
                File.Delete(log);
            }
        }
    }
}
