/*
 * Connects a network VISCA camera device to a local scripted peer and hosts the message console
 * control in a form on the shared UI thread. Once connected, the test types a hex command and
 * clicks Send, then waits until the console holds both a sent line (">> ") and a reply line ("<<
 * "). It also checks that a paused console drops appended text. The device is made off the UI
 * thread, then closed and disposed in finally after the form is gone.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using CameraControllerLibrary.Devices;
using GalteRex.Tests.IoDeviceLibrary;
using global::CommonControls.UserControls;
using Xunit;

namespace GalteRex.Tests.CommonControls
{
    /// <summary>
    /// The message console of a control device: what the console sends and what the device
    /// answers appear as console lines.
    /// </summary>
    [Collection("CommonControls UI")]
    public class MessageConsoleTests
    {
        /// <summary>
        /// A VISCA camera on 127.0.0.1 that answers every packet with ACK and completion.
        /// </summary>
        private sealed class Camera : ScriptedPeer
        {
            public Camera()
            {
                Start();
            }

            /// <summary>
            /// Reads the stream byte by byte and skips every byte until a 0xFF, the end of a
            /// packet; for each one it writes the fixed two-message answer. It stops when ReadByte
            /// returns -1 at end of stream.
            /// </summary>
            protected override void Serve(NetworkStream stream)
            {
                int value;
                while ((value = stream.ReadByte()) >= 0)
                {
                    if (value != 0xFF) continue;
                    byte[] answer = { 0x90, 0x41, 0xFF, 0x90, 0x51, 0xFF };
                    stream.Write(answer, 0, answer.Length);
                }
            }
        }

        /// <summary>
        /// Searches all descendants and takes the first match; a missing name throws
        /// IndexOutOfRangeException, which fails the test.
        /// </summary>
        private static T find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true)[0];
        }

        [Fact]
        public void SentCommandsAndRepliesAppearInTheConsole()
        {
            using (Camera camera = new Camera())
            {
                ViscaCameraNetworkDevice device = new ViscaCameraNetworkDevice();
                device.StatusTimerInterval = 0;
                device.ResponseTimeoutRetries = 0;
                device.RemoteIpAddress = "127.0.0.1";
                device.RemotePort = camera.Port;
                try
                {
                    UiThread.Run(() =>
                    {
                        using (Form form = new Form())
                        using (ControlDeviceUserControlMessageConsole console = new ControlDeviceUserControlMessageConsole())
                        {
                            console.Dock = DockStyle.Fill;
                            form.Controls.Add(console);
                            form.Show();
                            console.Device = device;
                            // Assigning a device writes a device-change line into the console at
                            // once.
                            Assert.Contains("!!! Device Change: ", console.Text);

                            device.Connect();
                            Button send = find<Button>(console, "ButtonSend");
                            // Polled, because the connection and the enabling of the command box
                            // take effect only as messages are pumped.
                            Assert.True(UiThread.Poll(() => !device.NotConnected && find<TextBox>(console, "TextBoxSendCommand").Enabled), "not connected");

                            find<TextBox>(console, "TextBoxSendCommand").Text = "8101040702FF";
                            Assert.True(send.Enabled);
                            send.PerformClick();
                            // The failure message is the console text, so a timeout shows what did
                            // appear.
                            Assert.True(UiThread.Poll(() => console.Text.Contains(">> ") && console.Text.Contains("<< ")), console.Text);

                            console.Paused = true;
                            int length = console.Text.Length;
                            // While paused, appended text is discarded, so the length must stay
                            // the same.
                            console.AppendText("dropped");
                            Assert.Equal(length, console.Text.Length);
                        }
                    });
                }
                finally
                {
                    // Runs whether the UI body passed or failed, so the peer's socket is released
                    // before the camera is disposed.
                    device.Close("test");
                    device.Dispose();
                }
            }
        }
    }
}
