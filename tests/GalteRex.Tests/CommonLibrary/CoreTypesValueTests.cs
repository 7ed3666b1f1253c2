using System;
using System.Collections;
using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Protocol;
using Xunit;

namespace GalteRex.Tests.CommonLibrary
{
    /// <summary>
    /// Rules of the value types: constrained numbers, bit masks, device command framing and the
    /// IPv4 arithmetic.
    /// </summary>
    public class CoreTypesValueTests
    {
        [Fact]
        public void ConstrainedNumbersKeepTheirBounds()
        {
            Assert.Equal(-10, (int)new ConstrainedIntegerType(-10, -10, 10));
            Assert.Equal(10, (int)new ConstrainedIntegerType(10, -10, 10));
            Assert.Throws<OverflowException>(() => new ConstrainedIntegerType(11, -10, 10));
            Assert.Throws<OverflowException>(() => new ConstrainedFloatType(-0.5f, 0f, 1f));

            ConstrainedIntegerType value = new ConstrainedIntegerType(5, 0, 250);
            Assert.Throws<OverflowException>(() => value.Value = 251);
            Assert.Equal(5, value.Value);
            Assert.NotEqual(new ConstrainedIntegerType(5, 0, 250), new ConstrainedIntegerType(5, 0, 100));
        }

        [Fact]
        public void BitMasksReadAndWriteSingleBits()
        {
            BitMask32 mask = (BitMask32)0x80000001u;
            Assert.True(mask[0]);
            Assert.False(mask[1]);
            Assert.True(mask[31]);
            mask[31] = false;
            mask[2] = true;
            Assert.Equal(0x00000005u, (uint)mask);
            Assert.Throws<ArgumentOutOfRangeException>(() => mask[32]);

            BitMask16 amps = new BitMask16(0);
            amps.FromArrayList(new ArrayList { true, false, true, "not a bit" });
            Assert.Equal((ushort)0x0005, (ushort)amps);
            Assert.Equal(new object[] { true, false, true }, amps.ToArrayList(3).ToArray());
        }

        private class LineCommand : DeviceCommand
        {
            public LineCommand(string text) : base(text, false) { }
            public override bool IsEndOfResponseIndex(byte responseByte) { return responseByte == '\n'; }
        }

        [Fact]
        public void CommandResponseEndsAtItsEndByteAndWrapsTheRingBuffer()
        {
            LineCommand command = new LineCommand("get\r\n");
            byte[] partial = { (byte)'O', (byte)'K' };
            Assert.Equal(0, command.CreateResponse(partial, 0, 2));
            Assert.True(command.WaitingForResponse);

            // ring buffer: "OK\r" at the end, "\n" and the next reply at the start
            byte[] ring = { (byte)'\n', (byte)'X', (byte)'O', (byte)'K', (byte)'\r' };
            Assert.Equal(4, command.CreateResponse(ring, 2, 4));
            Assert.False(command.WaitingForResponse);
            Assert.Equal("OK\r\n", command.Response.Message);

            command.Reset();
            Assert.True(command.WaitingForResponse);
            Assert.Null(command.Response);
        }

        [Fact]
        public void Ipv4MaskArithmetic()
        {
            Assert.Equal("255.255.240.0", CommonUtilities.GetSubMaskFromMaskNumber(20));
            Assert.Equal(20, CommonUtilities.ConvertSubnetMask2Int("255.255.240.0"));
            Assert.Throws<ArgumentException>(() => CommonUtilities.ConvertSubnetMask2Int("255.0.255.0"));
            Assert.Equal("192.168.16.0", CommonUtilities.GetNetworkAddress("192.168.20.7", 20));
            Assert.Equal("192.168.31.255", CommonUtilities.GetBroadcastAddress("192.168.20.7", 20));
            Assert.False(CommonUtilities.IsValidIpVersion4Address("192.168.1.256"));
            Assert.Equal(new byte[] { 0x81, 0x01, 0xFF }, CommonUtilities.HexTextToBytes("81 01 ff"));
        }
    }
}
