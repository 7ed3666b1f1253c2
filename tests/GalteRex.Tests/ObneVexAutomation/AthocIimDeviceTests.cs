/*
 * Feeds CAP alerts, built as XML and wrapped in key-checked serial frames, to a subclass of the
 * device and records the events it raises. An address reads as prefix, kind and 1-based id: kind 1
 * names single sirens and kind 2 names groups, and only entries with the device's own prefix
 * count. The code element's first part picks the message and its second part picks the audio
 * source. Frames the device rejects raise no event, while References and Scope follow the last
 * alert received. The last test decodes a frame directly, with no device.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CommonLibrary.Devices;
using CommonLibrary.IO;
using CommonLibrary.Protocol.XML.CAP;
using ObneVex.Devices;
using ObneVex.Protocol.Athoc;
using Xunit;

namespace GalteRex.Tests.ObneVexAutomation
{
    /// <summary>
    /// AtHoc IIM (J28): CAP messages arrive on the serial port as keyed frames; the device turns
    /// them into ActivateAlert (which sirens, which message), EndAlert and HeartBeat. The serial
    /// port is not opened: the received bytes go to the device's own receive handler.
    /// </summary>
    public class AthocIimDeviceTests
    {
        /// <summary>
        /// The device and the frames share this key unless a test passes another one to frame,
        /// which makes the checksum fail.
        /// </summary>
        private const string Key = "athoc-key";

        /// <summary>
        /// Subclassing reaches the protected receive handler, so bytes go in as if the serial
        /// interface had reported them, with the device itself as sender.
        /// </summary>
        private class ReceivingAthocIimDevice : AthocIimDevice
        {
            public void Receive(byte[] data)
            {
                HandleInerfaceSerialUnsolicitedDataReceived(this, new UnsolicitedDataReceivedEventArgs(data, 0, data.Length));
            }

            /// <summary>
            /// The third argument is a stop index, not a count; with start 0, as in the overload
            /// above, the two are equal.
            /// </summary>
            public void Receive(byte[] buffer, int startIndex, int stopIndex)
            {
                HandleInerfaceSerialUnsolicitedDataReceived(this, new UnsolicitedDataReceivedEventArgs(buffer, startIndex, stopIndex));
            }
        }

        /// <summary>
        /// Builds a CAP 1.2 alert. A null addresses value leaves out the element, each code string
        /// becomes its own code element, and every alert carries the references value R1.
        /// </summary>
        private static Alert alert(string msgType, string identifier, string addresses, params string[] codes)
        {
            // The sent time is fixed, so the expected References strings can be written out in
            // full.
            string xml = "<alert xmlns=\"urn:oasis:names:tc:emergency:cap:1.2\">" +
                "<identifier>" + identifier + "</identifier><sender>ATHOC</sender><sent>2026-12-13T07:27:44+00:00</sent>" +
                "<status>Actual</status><msgType>" + msgType + "</msgType><scope>Private</scope>" +
                (addresses == null ? "" : "<addresses>" + addresses + "</addresses>");
            foreach (string code in codes)
            {
                xml += "<code>" + code + "</code>";
            }
            // A frame's alert carries at least one info block.
            return new Alert(xml + "<references>R1</references><info><event>Siren</event></info></alert>");
        }

        /// <summary>
        /// Activations are kept by their arguments, while EndAlert and HeartBeat are kept by their
        /// sender, because the tests check what the device passes as sender.
        /// </summary>
        private static ReceivingAthocIimDevice createDevice(List<ActivateAlertEventArgs> activated, List<object> ended, List<object> heartBeats)
        {
            ReceivingAthocIimDevice device = new ReceivingAthocIimDevice();
            device.Key = Key;
            device.ActivateAlert += (s, e) => activated.Add(e);
            device.EndAlert += (s, e) => ended.Add(s);
            device.HeartBeat += (s, e) => heartBeats.Add(s);
            return device;
        }

        private static byte[] frame(Alert alert, string key = Key)
        {
            // Only the first DataLength bytes of Data are copied, so the array handed to the
            // device ends where the frame ends.
            SerialFrame serialFrame = new SerialFrame(alert, Encoding.ASCII.GetBytes(key));
            byte[] data = new byte[serialFrame.DataLength];
            Array.Copy(serialFrame.Data, data, data.Length);
            return data;
        }

        [Fact]
        public void ReceivedAlertActivatesTheAddressedSirensWithItsMessage()
        {
            List<ActivateAlertEventArgs> activated = new List<ActivateAlertEventArgs>();
            List<object> ended = new List<object>(), heartBeats = new List<object>();
            using (ReceivingAthocIimDevice device = createDevice(activated, ended, heartBeats))
            {
                // Sirens 5 and 2 of this sender (1-based on the wire), another sender's siren
                // skipped; message 3.
                device.Receive(frame(alert("Alert", "A-1", "TELVOTEC,1,5 OTHER,1,7 TELVOTEC,1,2", "3,0")));

                ActivateAlertEventArgs e = Assert.Single(activated);
                // Kind 1 addresses name single sirens, so the activation is unicast.
                Assert.Equal(RoutingSchemeType.Unicast, e.RoutingScheme);
                // 5 becomes 4 and 2 becomes 1, in the order received. The other prefix's siren 7
                // adds nothing.
                Assert.Equal(new[] { 4, 1 }, e.TargetIds);
                // The first code part 3 is 1-based on the wire and comes out as 2; the second part
                // 0 selects the remote audio file below.
                Assert.Equal(2, e.MessageId);
                Assert.Equal(AthocAudioSourceType.REMOTE_AUDIO_FILE, e.AudioSource);
                // The reply refers to the received alert.
                Assert.Equal("ATHOC,A-1,2026-12-13T07:27:44+00:00", device.References);
                Assert.Equal("Private", device.Scope);
            }
        }

        [Fact]
        public void GroupsCancelAndHeartBeat()
        {
            List<ActivateAlertEventArgs> activated = new List<ActivateAlertEventArgs>();
            List<object> ended = new List<object>(), heartBeats = new List<object>();
            using (ReceivingAthocIimDevice device = createDevice(activated, ended, heartBeats))
            {
                // Group 3 and group 1: a multicast to both.
                device.Receive(frame(alert("Alert", "A-2", "TELVOTEC,2,3 TELVOTEC,2,1", "1,0")));
                Assert.Equal(RoutingSchemeType.Multicast, activated[0].RoutingScheme);
                // Group ids are 0-based like siren ids: 3 becomes 2 and 1 becomes 0, order kept.
                Assert.Equal(new[] { 2, 0 }, activated[0].TargetIds);

                // Group 0 is every siren.
                device.Receive(frame(alert("Alert", "A-3", "TELVOTEC,2,0", "1,0")));
                Assert.Equal(RoutingSchemeType.Broadcast, activated[1].RoutingScheme);

                // The heartbeat only reports itself.
                device.Receive(frame(alert("Alert", "HB", null)));
                // The heartbeat adds no third activation.
                Assert.Equal(2, activated.Count);
                // The HeartBeat event's sender is the alert's references value, not its
                // identifier.
                Assert.Equal("R1", Assert.Single(heartBeats));

                // A cancel ends the alert; its sender is the reference to the cancel message.
                device.Receive(frame(alert("Cancel", "C-1", null)));
                Assert.Equal("ATHOC,C-1,2026-12-13T07:27:44+00:00", Assert.Single(ended));
            }
        }

        [Fact]
        public void AnalogAudioFromTheResourceDescription()
        {
            List<ActivateAlertEventArgs> activated = new List<ActivateAlertEventArgs>();
            List<object> ended = new List<object>(), heartBeats = new List<object>();
            using (ReceivingAthocIimDevice device = createDevice(activated, ended, heartBeats))
            {
                // Code 0,1 asks for analog input with no message number. It only passes because of
                // the Analog Audio resource description set on the first info block; B-7 below has
                // none and is rejected.
                Alert analog = alert("Alert", "A-4", "TELVOTEC,1,1", "0,1");
                analog.Info[0].Resource = new[] { new Resource() { ResourceDesc = "Analog Audio" } };
                device.Receive(frame(analog));

                ActivateAlertEventArgs e = Assert.Single(activated);
                Assert.Equal(AthocAudioSourceType.ANALOG_AUDIO_INPUT, e.AudioSource);
                // No message is played for analog input, so MessageId is -1.
                Assert.Equal(-1, e.MessageId);
            }
        }

        [Fact]
        public void InvalidMessagesActivateNothing()
        {
            List<ActivateAlertEventArgs> activated = new List<ActivateAlertEventArgs>();
            List<object> ended = new List<object>(), heartBeats = new List<object>();
            using (ReceivingAthocIimDevice device = createDevice(activated, ended, heartBeats))
            {
                // A frame keyed with another key fails its checksum.
                device.Receive(frame(alert("Alert", "B-1", "TELVOTEC,1,1", "1,0"), "other-key"));
                // Individual sirens and groups can't be mixed.
                device.Receive(frame(alert("Alert", "B-2", "TELVOTEC,1,1 TELVOTEC,2,2", "1,0")));
                // Only other senders' sirens, or only invalid ids.
                device.Receive(frame(alert("Alert", "B-3", "OTHER,1,1", "1,0")));
                // Siren 0 has no 0-based id and x is not a number, so neither address yields a
                // target.
                device.Receive(frame(alert("Alert", "B-4", "TELVOTEC,1,0 TELVOTEC,1,x", "1,0")));
                // Message numbers start at 1; the code needs two parts; "0,1" needs analog audio.
                device.Receive(frame(alert("Alert", "B-5", "TELVOTEC,1,1", "0,0")));
                device.Receive(frame(alert("Alert", "B-6", "TELVOTEC,1,1", "1")));
                device.Receive(frame(alert("Alert", "B-7", "TELVOTEC,1,1", "0,1")));
                // A second part of 2 is neither 0, the remote file, nor 1, the analog input, so
                // the frame is rejected.
                device.Receive(frame(alert("Alert", "B-8", "TELVOTEC,1,1", "1,2")));
                // No code, unknown message type.
                device.Receive(frame(alert("Alert", "B-9", "TELVOTEC,1,1")));
                // Only Alert and Cancel message types are acted on in these tests.
                device.Receive(frame(alert("Update", "B-10", "TELVOTEC,1,1", "1,0")));

                // None of the ten frames, the wrongly keyed one included, raises any event.
                Assert.Empty(activated);
                Assert.Empty(ended);
                Assert.Empty(heartBeats);
                // The error replies still refer to the last message received.
                Assert.Equal("ATHOC,B-10,2026-12-13T07:27:44+00:00", device.References);
            }
        }

        [Fact]
        public void FrameFurtherIntoTheReceiveBufferActivatesItsSirens()
        {
            List<ActivateAlertEventArgs> activated = new List<ActivateAlertEventArgs>();
            List<object> ended = new List<object>(), heartBeats = new List<object>();
            using (ReceivingAthocIimDevice device = createDevice(activated, ended, heartBeats))
            {
                // The frame follows other received bytes in the buffer.
                byte[] data = frame(alert("Alert", "A-5", "TELVOTEC,1,3", "2,0"));
                // The first seven bytes stay zero, so the frame starts at index 7 of the buffer.
                byte[] buffer = new byte[7 + data.Length];
                Array.Copy(data, 0, buffer, 7, data.Length);
                // Start 7 and stop buffer.Length cover exactly the frame's bytes.
                device.Receive(buffer, 7, buffer.Length);

                ActivateAlertEventArgs e = Assert.Single(activated);
                // Siren 3 becomes 2 and message 2 becomes 1, as in the other tests.
                Assert.Equal(new[] { 2 }, e.TargetIds);
                Assert.Equal(1, e.MessageId);
            }
        }

        [Fact]
        public void ReceivedAlertTextKeepsItsAccentedLetters()
        {
            Alert accented = alert("Alert", "A-6", "TELVOTEC,1,1", "1,0");
            accented.Info[0].Event = "Évacuation générale";
            byte[] data = frame(accented);

            // The frame is decoded straight into a SerialFrame with the same key, so only the
            // frame's own encoding and decoding are tested. The key bytes are ASCII, but the alert
            // text must keep its non-ASCII letters.
            SerialFrame received = new SerialFrame(data, 0, data.Length, Encoding.ASCII.GetBytes(Key));

            Assert.Equal("Évacuation générale", received.Alert.Info[0].Event);
        }
    }
}
