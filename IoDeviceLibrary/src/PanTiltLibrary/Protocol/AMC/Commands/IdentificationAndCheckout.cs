/*
 * Builds read request frames for identification data: a product block at index 0x8C, firmware
 * information at 0x8D, and five 32-byte power-board fields at index 0xD8. Every class passes the
 * read command, the power-board ones as the literal 1, which equals CMD_READ. Each Data array is
 * therefore just the four header bytes, and the base constructor also builds the hex Message. The
 * byte length is halved into the data-word header byte, and AmcCommand.CreateResponse later waits
 * for the returned word count times two plus four bytes.
 */
using System.Diagnostics;
using CommonLibrary;

namespace PanTiltLibrary.Protocol.AMC.Commands
{
    /// <summary>
    /// Command to get the product information block from the PanTilt device.
    /// </summary>
    internal class ProductInformation : AmcCommand
    {
        private const string className = nameof(ProductInformation);

        /// <summary>
        /// The command index
        /// </summary>
        public const byte INDEX = 0x8C;

        /// <summary>
        /// The command offset
        /// </summary>
        public const int OFFSET = 0;

        /// <summary>
        /// The length of the command
        /// </summary>
        public const int LENGTH = 352;


        /// <summary>
        /// Initializes a new instance of the <see cref="ProductInformation" /> class.
        /// </summary>
        public ProductInformation() : base(CMD_READ, INDEX, OFFSET, LENGTH)
        {
            // With LENGTH 352 the header asks for 176 words (0xB0), giving the frame 01 8C 00 B0.
            // The word count is cast to one byte, so a length of 512 or more would wrap.
            string methodName = "::ProductInformation";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName);
        }
    } // end of class ProductInformation


    internal class FirmwareInformation : AmcCommand
    {
        /// <summary>
        /// The trace label differs from the class name.
        /// </summary>
        private const string className = "AmcGetFirmwareInformation";

        public const byte INDEX = 0x8D;

        public const byte OFFSET_FirmwareVersion = 0;

        public const byte OFFSET_BootloaderVersion = 0x10;

        public const byte OFFSET_FpgaImageVersion = 0x20;

        /// <summary>
        /// 96 bytes halves to 48 words (0x30), so the request frame is 01 8D 00 30, starting at
        /// OFFSET_FirmwareVersion.
        /// </summary>
        public const int LENGTH = 96;

        public FirmwareInformation() : base(CMD_READ, INDEX, OFFSET_FirmwareVersion, LENGTH)
        {
            string methodName = "::AmcGetFirmwareInformation";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName);
        }
    } // end of class FirmwareInformation


    internal abstract class PowerBoardInformation : AmcCommand
    {
        private const string className = nameof(PowerBoardInformation);

        public const byte INDEX = 0xD8;

        /// <summary>
        /// Fixes index 0xD8 and passes command, offset and length straight through, so each
        /// subclass chooses all three.
        /// </summary>
        public PowerBoardInformation(byte command, byte offset, int length)
            : base(command, INDEX, offset, length)
        {
            string methodName = "::PowerBoardInformation";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName);
        }
    } // end of PowerBoardInformation


    internal class PowerBoardName : PowerBoardInformation
    {
        private const string className = nameof(PowerBoardName);

        public const byte OFFSET = 0x01;

        /// <summary>
        /// 32 bytes becomes 16 words, giving the frame 01 D8 01 10.
        /// </summary>
        public const int LENGTH = 32;

        /// <summary>
        /// The literal 1 is CMD_READ, so only the four header bytes are allocated.
        /// </summary>
        public PowerBoardName() : base(1, OFFSET, LENGTH)
        {
            string methodName = "::PowerBoardName";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName);
        }
    } // end of PowerBoardName


    internal class PowerBoardVersion : PowerBoardInformation
    {
        private const string className = nameof(PowerBoardVersion);

        /// <summary>
        /// Sixteen past the name offset; the frame is 01 D8 11 10.
        /// </summary>
        public const byte OFFSET = 0x11;

        public const int LENGTH = 32;

        public PowerBoardVersion() : base(1, OFFSET, LENGTH)
        {
            string methodName = "::PowerBoardVersion";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName);
        }
    } // end of PowerBoardVersion


    internal class PowerBoardSerialNumber : PowerBoardInformation
    {
        private const string className = nameof(PowerBoardSerialNumber);

        /// <summary>
        /// The frame is 01 D8 21 10.
        /// </summary>
        public const byte OFFSET = 0x21;

        public const int LENGTH = 32;

        public PowerBoardSerialNumber() : base(1, OFFSET, LENGTH)
        {
            string methodName = "::PowerBoardSerialNumber";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName);
        }
    } // end of PowerBoardSerialNumber


    internal class PowerBoardBuildDate : PowerBoardInformation
    {
        private const string className = nameof(PowerBoardBuildDate);

        /// <summary>
        /// The frame is 01 D8 31 10.
        /// </summary>
        public const byte OFFSET = 0x31;

        public const int LENGTH = 32;

        public PowerBoardBuildDate() : base(1, OFFSET, LENGTH)
        {
            string methodName = "::PowerBoardBuildDate";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName);
        }
    } // end of PowerBoardBuildDate


    internal class PowerBoardBuildTime : PowerBoardInformation
    {
        private const string className = nameof(PowerBoardBuildTime);

        /// <summary>
        /// The frame is 01 D8 41 10; the five offsets step by 0x10.
        /// </summary>
        public const byte OFFSET = 0x41;

        public const int LENGTH = 32;

        public PowerBoardBuildTime() : base(1, OFFSET, LENGTH)
        {
            string methodName = "::PowerBoardBuildTime";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOG_INSTRUMENTATION, className + methodName);
        }
    } // end of PowerBoardBuildTime
}
