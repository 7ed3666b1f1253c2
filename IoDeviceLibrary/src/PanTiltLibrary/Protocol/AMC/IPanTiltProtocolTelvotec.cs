/*
 * Decodes two identity blocks of 352 bytes each into five text properties per object: ControlBoard
 * yields name, version, serial number, build date and build time, and Product yields part number,
 * version, serial number, build date and build time. Each class has a default constructor that
 * leaves every property empty and a parsing constructor that slices fields out of a byte array at
 * fixed offsets from startIndex. Each field is copied byte by byte, and bytes at or below 0x1F are
 * dropped, so NUL padding and control characters never reach the strings. The private setters mean
 * an instance is filled once in its constructor and not changed afterwards.
 */
using System;
using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace PanTiltLibrary.Protocol.AMC
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ControlBoard
    {
        private const string className = "ControlBoard";

        public string Name { get; private set; }
        public string Version { get; private set; }
        public string SerialNumber { get; private set; }
        public string BuildDate { get; private set; }
        public string BuildTime { get; private set; }

        /// <summary>
        /// Properties start as empty strings rather than null, so callers can read or concatenate
        /// them without a null check.
        /// </summary>
        public ControlBoard()
        {
            string methodName = "::ControlBoard";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.VERBOSE_TRACE, className + methodName);

            this.Name = string.Empty;
            this.Version = string.Empty;
            this.SerialNumber = string.Empty;
            this.BuildDate = string.Empty;
            this.BuildTime = string.Empty;
        }

        /// <summary>
        /// Fills the five fields from one block that begins at data[startIndex]; bytes 0 and 1 of
        /// the block are never read.
        /// </summary>
        public ControlBoard(byte[] data, int startIndex, int length)
        {
            string methodName = "::ControlBoard";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.VERBOSE_TRACE, className + methodName);

            // Only the length argument is checked, and it must equal 160 * 2 + 32 = 352. The array
            // itself is not measured, so an array shorter than startIndex + 162 fails inside the
            // loops with IndexOutOfRangeException.
            if (length != 160 * 2 + 32)
            {
                throw new ArgumentOutOfRangeException (className + methodName);
            }

            this.Name = string.Empty;
            // Name comes from block bytes 2 through 33, and each byte becomes the char with the
            // same code. For example, 'A', 'B' and then 30 zero bytes give "AB".
            int i = startIndex + 2;
            int end = startIndex + 2 + 32;
            while (i < end)
            {
                char c = (char)data[i++];
                if (c > 0x1F)
                {
                    this.Name += c;
                }
            }

            this.Version = string.Empty;
            // Version comes from block bytes 34 through 65, with the same filtering.
            i = startIndex + 34;
            end = startIndex + 34 + 32;
            while (i < end)
            {
                char c = (char)data[i++];
                if (c > 0x1F)
                {
                    this.Version += c;
                }
            }

            this.SerialNumber = string.Empty;
            // SerialNumber comes from block bytes 66 through 97.
            i = startIndex + 66;
            end = startIndex + 66 + 32;
            while (i < end)
            {
                char c = (char)data[i++];
                if (c > 0x1F)
                {
                    this.SerialNumber += c;
                }
            }

            this.BuildDate = string.Empty;
            // BuildDate spans 31 bytes, from 98 through 128, so byte 129 of the block is not read.
            i = startIndex + 98;
            end = startIndex + 98 + 31;
            while (i < end)
            {
                char c = (char)data[i++];
                if (c > 0x1F)
                {
                    this.BuildDate += c;
                }
            }

            this.BuildTime = string.Empty;

            // BuildTime comes from bytes 130 through 161, and nothing after byte 161 is read by
            // this constructor.
            i = startIndex + 130;
            end = startIndex + 130 + 32;
            while (i < end)
            {
                char c = (char)data[i++];
                if (c > 0x1F)
                {
                    this.BuildTime += c;
                }
            }
        }
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public class Product
    {
        private const string className = "Product";

        public string PartNumber { get; private set; }
        public string Version { get; private set; }
        public string SerialNumber { get; private set; }
        public string BuildDate { get; private set; }
        public string BuildTime { get; private set; }

        public Product()
        {
            string methodName = "::Product";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.VERBOSE_TRACE, className + methodName);

            this.PartNumber = string.Empty;
            this.Version = string.Empty;
            this.SerialNumber = string.Empty;
            this.BuildDate = string.Empty;
            this.BuildTime = string.Empty;
        }

        /// <summary>
        /// Uses the same 352-byte block size, written here as 176 * 2. Offsets are given as word
        /// indexes times two, and no field is read before byte 192.
        /// </summary>
        public Product (byte[] data, int startIndex, int length)
        {
            string methodName = "::Product";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.VERBOSE_TRACE, className + methodName);

            // As in ControlBoard, only the argument is checked; the array must really hold
            // startIndex + 352 bytes, since the last loop reads up to that point.
            if (length != 176 * 2)
            {
                throw new ArgumentOutOfRangeException(className + methodName);
            }

            this.PartNumber = string.Empty;
            // PartNumber comes from word 96, which is bytes 192 through 223, and bytes at or below
            // 0x1F are skipped.
            int i = startIndex + 96 * 2;
            int end = startIndex + 96 * 2 + 32;
            while (i < end)
            {
                char c = (char)data[i++];
                if (c > 0x1F)
                {
                    this.PartNumber += c;
                }
            }

            this.Version = string.Empty;
            // Version comes from word 112, which is bytes 224 through 255.
            i = startIndex + 112 * 2;
            end = startIndex + 112 * 2 + 32;
            while (i < end)
            {
                char c = (char)data[i++];
                if (c > 0x1F)
                {
                    this.Version += c;
                }
            }

            this.SerialNumber = string.Empty;
            // SerialNumber comes from word 128, which is bytes 256 through 287.
            i = startIndex + 128 * 2;
            end = startIndex + 128 * 2 + 32;
            while (i < end)
            {
                char c = (char)data[i++];
                if (c > 0x1F)
                {
                    this.SerialNumber += c;
                }
            }

            this.BuildDate = string.Empty;
            // BuildDate comes from word 144, which is bytes 288 through 319.
            i = startIndex + 144 * 2;
            end = startIndex + 144 * 2 + 32;
            while (i < end)
            {
                char c = (char)data[i++];
                if (c > 0x1F)
                {
                    this.BuildDate += c;
                }
            }

            this.BuildTime = string.Empty;
            // BuildTime comes from word 160, which is bytes 320 through 351, the last 32 bytes of
            // the block.
            i = startIndex + 160 * 2;
            end = startIndex + 160 * 2 + 32;
            while (i < end)
            {
                char c = (char)data[i++];
                if (c > 0x1F)
                {
                    this.BuildTime += c;
                }
            }
        }
    }
}
