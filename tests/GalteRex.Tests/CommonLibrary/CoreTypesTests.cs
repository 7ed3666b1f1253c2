using System;
using CommonLibrary.BaseTypes;
using CommonLibrary.Protocol;
using CommonLibrary.Protocol.JSON;
using Xunit;

namespace GalteRex.Tests.CommonLibrary
{
    /// <summary>
    /// Error paths of the core types the devices rest on: constrained numbers refuse values out of
    /// their bounds, a device command's reply ends at its end byte across the ring buffer's end,
    /// invalid JSON reads as nothing, and a sample aggregator cleared early reports what it holds.
    /// </summary>
    public class CoreTypesTests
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
        public void SampleAggregatorClearReportsThePartialWindow()
        {
            global::CommonLibrary.SampleAggregatorType aggregator = new global::CommonLibrary.SampleAggregatorType();
            aggregator.NotificationCount = 4;
            global::CommonLibrary.MaxSampleEventArgs reported = null;
            aggregator.MaximumCalculated += (sender, e) => reported = e;

            aggregator.Add(-0.25f);
            aggregator.Add(0.5f);
            Assert.Null(reported);
            aggregator.Clear();

            Assert.Equal(-0.25f, reported.MinSample);
            Assert.Equal(0.5f, reported.MaxSample);
        }

        [Theory]
        [InlineData("{\"a\":1")]
        [InlineData("[1,2")]
        [InlineData("{\"a\":tru}")]
        [InlineData("\"unterminated")]
        public void JsonRefusesInvalidText(string json)
        {
            Assert.Null(Json.JsonDecode(json));
        }
    }
}
