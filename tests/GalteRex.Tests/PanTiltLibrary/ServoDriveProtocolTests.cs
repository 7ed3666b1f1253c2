using System;
using PanTiltLibrary.Protocol.AMC.Responses;
using PanTiltLibrary.Protocol.ELMO.Responses;
using PanTiltLibrary.Protocol.Telvotec;
using Xunit;
using AmcDriveStatus = PanTiltLibrary.Protocol.AMC.Responses.DriveStatus;

namespace GalteRex.Tests.PanTiltLibrary
{
    /// <summary>
    /// Replies of the servo drives (AMC register reads, ELMO status words) and the Telvotec frames
    /// that carry them, read through the library's own response classes.
    /// </summary>
    public class ServoDriveProtocolTests
    {
        // AMC frame: control, status 1, status 2, count of 16-bit words, words low byte first.
        private static byte[] amcFrame(byte status1, params ushort[] words)
        {
            byte[] frame = new byte[4 + words.Length * 2];
            frame[0] = 0x01;
            frame[1] = status1;
            frame[3] = (byte)words.Length;
            for (int i = 0; i < words.Length; i++)
            {
                frame[4 + i * 2] = (byte)words[i];
                frame[5 + i * 2] = (byte)(words[i] >> 8);
            }
            return frame;
        }

        [Fact]
        public void AmcDriveHealthAndStatusRegistersAreRead()
        {
            byte[] health = amcFrame(AmcResponse.STS_COMMAND_COMPLETE, 0x1234, 0x0456, 0x0789, 0x0001);
            FeedbackHardwareDiagnostics diagnostics = new FeedbackHardwareDiagnostics(health, 0, health.Length);
            Assert.False(diagnostics.IsInvalid);
            Assert.Equal(0x1234, diagnostics.EncoderSine.Value);
            Assert.Equal(0x0456, diagnostics.EncoderCosine.Value);
            Assert.Equal(0x0789, diagnostics.EncoderHealth.Value);
            Assert.Equal(0x0001, diagnostics.AbsoluteEncoderFaultWord.Value);

            byte[] status = amcFrame(AmcResponse.STS_COMMAND_COMPLETE, 1, 2, 3, 4, 5, 6, 7);
            AmcDriveStatus driveStatus = new AmcDriveStatus(status, 0, status.Length);
            Assert.Equal(1, driveStatus.Registers.DriveBridgeStatus.Value);
            Assert.Equal(4, driveStatus.Registers.DriveSystemStatus1.Value);
            Assert.Equal(7, driveStatus.Registers.ActiveConfigurationStatus.Value);
        }

        [Fact]
        public void AmcRefusedShortOrMiscountedFrames()
        {
            byte[] refused = amcFrame(AmcResponse.STS_INVALID_COMMAND, 0x0001);
            Assert.True(new AmcResponse(refused, 0, refused.Length).IsInvalid);

            byte[] miscounted = amcFrame(AmcResponse.STS_COMMAND_COMPLETE, 0x0001, 0x0002);
            miscounted[3] = 3;
            Assert.Throws<ArgumentOutOfRangeException>(() => new AmcResponse(miscounted, 0, miscounted.Length));
            Assert.Throws<ArgumentOutOfRangeException>(() => new AmcResponse(new byte[] { 0x01, 0x01, 0x00 }, 0, 3));
        }

        [Fact]
        public void ElmoStatusRegisterAndMotorFailureAreDecoded()
        {
            string ok = new StatusRegister(0x00000010).ToString();
            Assert.StartsWith("Conditions OK", ok);
            Assert.Contains("Motor on (MO)", ok);
            Assert.StartsWith("Problem: Short circuit", new StatusRegister(0x00000007).ToString());
            Assert.NotEqual(new MotorFailure(0).ToString(), new MotorFailure(0x00000001).ToString());
        }

        [Fact]
        public void MoxaFramesAreCheckedAndReplyCodesTakenApart()
        {
            // A reply frame: ACK, length, command, data, end byte.
            byte[] reply = { 0x06, 0x07, GetPositionAndMoveStatusCommand.COMMAND, 0x01, 0xFF, 0x9C, 0x01, 0xF4, 0x03 };
            MoxaResponse response = new MoxaResponse(reply, 0, reply.Length);
            GetPositionAndMoveStatusResponse position = new GetPositionAndMoveStatusResponse(response);
            Assert.True(position.MoveStatus);
            Assert.Equal(-100, position.RawPan);
            Assert.Equal(-1.0f, position.CoordinatesFloat.Pan.Value);
            Assert.Equal(5.0f, position.CoordinatesFloat.Tilt.Value);

            // Another command's reply, a bad end byte and a wrong length byte are refused.
            Assert.Throws<ArgumentOutOfRangeException>(() => new JogResponse(response, new PhysicsLimitType()));
            byte[] badEnd = (byte[])reply.Clone();
            badEnd[8] = 0x04;
            Assert.Throws<ArgumentOutOfRangeException>(() => new MoxaResponse(badEnd, 0, badEnd.Length));

            // A NAK carries its error code in the first data byte.
            MoxaResponse nak = new MoxaResponse(new byte[] { 0x15, 0x03, 0x21, 0x75, 0x03 }, 0, 5);
            Assert.False(nak.IsAcknowledge);
            Assert.Equal("NAK, Soft limit", nak.ErrorCode);

            // The command waits for a whole frame: 0 until the last byte is there.
            JogCommand jog = new JogCommand(new JogType(-5, 7));
            Assert.Equal("020420FB0703", jog.Message);
            byte[] jogReply = { 0x06, 0x04, JogCommand.COMMAND, 0xFB, 0x07, 0x03 };
            Assert.Equal(0, jog.CreateResponse(jogReply, 0, 5));
            Assert.Equal(6, jog.CreateResponse(jogReply, 0, 6));
            Assert.Equal(-5, new JogResponse((MoxaResponse)jog.Response, new PhysicsLimitType()).Jog.Pan.Value);
        }

        [Fact]
        public void AccelerationPercentagesScaleByTheHeadsOwnMaxima()
        {
            // A head whose maxima are 200 and 100 °/sec² rather than the class defaults: half of
            // each is asked for.
            AccelerationLimitsType limits = new AccelerationLimitsType(0f, 200f, 0f, 100f);
            limits.SetPercentages(50, 50);
            Assert.Equal(125, limits.Pan.Value);
            Assert.Equal(100f, limits.PanAcceleration.Value);
            Assert.Equal(200f, limits.PanAcceleration.Maximum);
            Assert.Equal(50f, limits.TiltAcceleration.Value);
        }
    }
}
