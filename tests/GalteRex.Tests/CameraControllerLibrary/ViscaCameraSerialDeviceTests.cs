using System;
using System.Linq;
using CameraControllerLibrary.Devices;
using CameraControllerLibrary.Protocol.Visca;
using GalteRex.Tests.IoDeviceLibrary;
using Xunit;

namespace GalteRex.Tests.CameraControllerLibrary
{
    /// <summary>
    /// The VISCA camera over serial, whose serial port mono cannot open: ViscaCameraSerialDevice
    /// gets a TCP control port to the scripted camera peer on 127.0.0.1 instead, so its own VISCA
    /// code runs end to end.
    /// </summary>
    public class ViscaCameraSerialDeviceTests
    {
        [Fact]
        public void SerialCameraAnswersZoomInquiryAndTakesZoomAndFocus()
        {
            // Zoom position inquiry 81 09 04 47 FF is answered with 90 50 p p p p FF (5x optical).
            Func<byte[], byte[]> reply = packet =>
                ViscaCameraDeviceTests.isInquiry(packet, 0x04, ViscaZoomPositionInquiry.CAM_ZoomPosInq)
                    ? ViscaCameraDeviceTests.inquiryReply(ViscaCameraDeviceTests.nibbles(ZoomConstants.RAW_ZOOM_OPTICAL[4]))
                    : null;
            using (ViscaCameraDeviceTests.ScriptedCamera camera = new ViscaCameraDeviceTests.ScriptedCamera(reply))
            using (ViscaCameraSerialDevice device = new ViscaCameraSerialDevice())
            {
                device.StatusTimerInterval = 0;
                device.ResponseTimeoutTimerInterval = 200;
                device.ResponseTimeoutRetries = 0;
                device.InterfacePort = TestWait.TcpPortTo(camera.Port);
                device.Connect();

                device.QueryZoom();
                Assert.True(TestWait.Until(() => device.OpticalZoomFactor == 5), "zoom position not taken");

                device.OpticalZoomFactor = 10;
                byte[] zoom = ViscaCameraDeviceTests.zoomDirect(ZoomConstants.RAW_ZOOM_OPTICAL[9]);
                Assert.True(camera.WaitFor(packet => packet.SequenceEqual(zoom)), "no zoom direct packet");
                Assert.True(TestWait.Until(() => device.OpticalZoomFactor == 10), "zoom not taken");

                device.FocusFactor = 3;
                Assert.True(camera.WaitFor(packet => packet.Length == 9 && packet[1] == 0x01 && packet[3] == 0x48), "no focus direct packet");
                Assert.True(TestWait.Until(() => device.FocusFactor == 3), "focus not taken");
            }
        }
    }
}
