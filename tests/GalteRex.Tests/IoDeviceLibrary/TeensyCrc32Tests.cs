/*
 * Checks the Teensy Crc32 against the standard check value and an empty input, and that an int
 * outside a byte's range is refused with ApplicationException.
 */
using System;
using System.Text;
using IoDeviceLibrary.Protocol.Teensy.Common;
using Xunit;

namespace GalteRex.Tests.IoDeviceLibrary
{
    public class TeensyCrc32Tests
    {
        [Fact]
        public void ChecksumOfTeensyFrameMatchesCrc32CheckValue()
        {
            // "123456789" is the standard check input of the reflected CRC-32.
            Assert.Equal(0xCBF43926u, new Crc32().Get(Encoding.ASCII.GetBytes("123456789")));
            // An empty input gives 0, because the all-ones initial value and the all-ones final
            // XOR cancel.
            Assert.Equal(0u, new Crc32().Get(new byte[0]));
        }

        [Fact]
        public void ValueThatIsNoByteIsRefused()
        {
            Assert.Throws<ApplicationException>(() => new Crc32().Get(new[] { 1, 256 }));
        }
    }
}
