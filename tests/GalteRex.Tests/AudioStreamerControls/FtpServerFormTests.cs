/*
 * Drives the FTP server form on the UI thread against a simulated Barix streamer. It checks that
 * OK stores the entered server in the settings, sends it to the streamer as a server command, and
 * lets the progress window close on its own. The settings the form writes are read first, then put
 * back and saved in the finally block. One stopwatch is shared: inside the UI callback it times
 * the timer's 10 s limit on the progress window, and afterwards it times the 3 s wait for the
 * controller to report the server back.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using AudioStreamerControls.Forms;
using AudioStreamerControls.UserControls.Network;
using AudioStreamerLibrary.Devices;
using CommonControls.Forms;
using GalteRex.Tests.AudioStreamerLibrary;
using GalteRex.Tests.CommonControls;
using Stubs.AudioStreamerLibrary;
using Xunit;
using Settings = AudioStreamerControls.Properties.Settings;

namespace GalteRex.Tests.AudioStreamerControls
{
    /// <summary>
    /// Tests in one xUnit collection never run in parallel with each other, which these need
    /// because they share the UI thread helper and the settings singletons.
    /// </summary>
    [Collection("CommonControls UI")]
    public class FtpServerFormTests
    {
        /// <summary>
        /// Job: the FTP server settings form: OK saves the server the user entered and sends it to
        /// the custom-firmware streamer (its "server" command), which takes it and reports it back;
        /// the progress window closes by itself once the streamer reports the server back.
        /// </summary>
        [Fact]
        public void FtpServerForm_Ok_SavesAndSendsServer()
        {
            // Kept so the finally block can restore every setting this test changes.
            string localDirectory = Settings.Default.SettingLocalFtpServerDirectory;
            string url = Settings.Default.SettingFtpServerUrl;
            string user = Settings.Default.SettingFtpServerUserName;
            string password = Settings.Default.SettingFtpServerPassword;
            string folder = Settings.Default.SettingFtpServerFolder;
            using (BarixStreamerSimulator speaker = new BarixStreamerSimulator())
            {
                BarixStreamingDevice streamer = new BarixStreamingDevice();
                try
                {
                    // Points the local FTP directory at the temp folder for this run; it is
                    // restored in finally.
                    Settings.Default.SettingLocalFtpServerDirectory = System.IO.Path.GetTempPath();
                    TestAudio.Connect(streamer, speaker);
                    Stopwatch clock = new Stopwatch();
                    // The send path under test is the custom-firmware controller's, so the test
                    // stops here if the connected streamer reports another firmware.
                    Assert.True(streamer.AudioController is IBarixControllerCustomTelvotecFirmware);

                    bool progressClosedByTest = false;
                    UiThread.Run(() =>
                    {
                        using (AudioStreamerFormFtpServer form = new AudioStreamerFormFtpServer())
                        using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer())
                        {
                            form.AudioStreamer = streamer;
                            form.Show();
                            // Find with true searches nested controls; indexing [0] throws if the
                            // control is not there.
                            BarixUserControlFtpServer server = (BarixUserControlFtpServer)form.Controls.Find("barixUserControlFtpServer", true)[0];
                            server.Url = "127.0.0.1";
                            server.UserName = "audio";
                            server.Password = "secret";
                            server.Folder = "tones";

                            // OK blocks in the progress window; nobody closes it unless it is still up after 10 s.
                            timer.Interval = 20;
                            // A Windows Forms timer ticks on the UI thread, and it still ticks
                            // while the modal progress window runs its own message loop inside
                            // PerformClick.
                            timer.Tick += (sender, e) =>
                            {
                                DialogProgress progress = Application.OpenForms.OfType<DialogProgress>().FirstOrDefault();
                                if (progress != null && clock.ElapsedMilliseconds > 10000)
                                {
                                    progressClosedByTest = true;
                                    progress.Close();
                                }
                            };
                            clock.Restart();
                            timer.Start();
                            ((Button)form.Controls.Find("buttonOk", true)[0]).PerformClick();
                            // Reached only once the progress window has closed and PerformClick
                            // has returned.
                            timer.Stop();
                        }
                    });

                    Assert.False(progressClosedByTest, "the progress window stayed up after the streamer reported the server back");
                    Assert.Equal("url=127.0.0.1,user=audio,pass=secret,folder=tones", speaker.FtpServer);
                    // The streamer took the server: its controller reports it back.
                    IBarixControllerCustomTelvotecFirmware controller = (IBarixControllerCustomTelvotecFirmware)streamer.AudioController;
                    clock.Restart();
                    // The controller learns the server from the streamer's reply in the
                    // background, so this polls every 10 ms for at most 3 s; on timeout the
                    // asserts below see the old value and fail.
                    while (controller.BarixFtpServer.Url != "127.0.0.1" && clock.ElapsedMilliseconds < 3000)
                    {
                        Thread.Sleep(10);
                    }
                    BarixFtpServerType reported = controller.BarixFtpServer;
                    Assert.Equal("127.0.0.1", reported.Url);
                    Assert.Equal("tones", reported.Folder);
                    Assert.Contains("server url=127.0.0.1,user=audio,pass=secret,folder=tones", speaker.Commands);
                    Assert.Equal("127.0.0.1", Settings.Default.SettingFtpServerUrl);
                    Assert.Equal("audio", Settings.Default.SettingFtpServerUserName);
                    Assert.Equal("tones", Settings.Default.SettingFtpServerFolder);
                }
                finally
                {
                    // Disposed inside the simulator's using block, so the streamer is closed
                    // before the simulator stops.
                    streamer.Dispose();
                    Settings.Default.SettingLocalFtpServerDirectory = localDirectory;
                    Settings.Default.SettingFtpServerUrl = url;
                    Settings.Default.SettingFtpServerUserName = user;
                    Settings.Default.SettingFtpServerPassword = password;
                    Settings.Default.SettingFtpServerFolder = folder;
                    // Persists the restored values so later runs start from the user's own
                    // settings.
                    Settings.Default.Save();
                }
            }
        }
    }
}
