/*
 * Holds the reply to command code 73: two 32-bit drive detail status words, pan at offset 3 and
 * tilt at offset 7, each stored high byte first. The properties pack and unpack those words in
 * Data. GetPanDriveDetailStatus and GetTiltDriveDetailStatus wrap a word in a status type chosen
 * by the servo drive type passed in.
 */
using System.Diagnostics;

namespace PanTiltLibrary.Protocol.Telvotec
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class GetDriveDetailStatusResponse : MoxaResponse
    {
        private const string className = @"GetDriveDetailStatusResponse";

        private const byte COMMAND = 73;
        /// <summary>
        /// Each status word spans four bytes, so pan uses offsets 3 to 6 and tilt uses 7 to 10.
        /// That is 8 payload bytes in total.
        /// </summary>
        private const int indexOfPanDriveDetailStatus = 3;
        private const int indexOfTiltDriveDetailStatus = 7;

        public uint PanDriveDetailStatus //usint
        {
            get
            {
                // Assembles the word with the first byte most significant. For example, bytes 0x00
                // 0x01 0x02 0x03 give 0x00010203, which is 66051.
                return (
                        (uint)((uint)(Data[indexOfPanDriveDetailStatus + 0]) << 24) |
                        (uint)((uint)(Data[indexOfPanDriveDetailStatus + 1]) << 16) |
                        (uint)((uint)(Data[indexOfPanDriveDetailStatus + 2]) << 8) |
                        (uint)((uint)(Data[indexOfPanDriveDetailStatus + 3]))
                       );
            }

            set
            {
                // Splits the word back out high byte first. Each cast to byte keeps the low eight
                // bits left after the shift.
                Data[indexOfPanDriveDetailStatus + 0] = (byte)(value >> 0x18);
                Data[indexOfPanDriveDetailStatus + 1] = (byte)(value >> 0x10);
                Data[indexOfPanDriveDetailStatus + 2] = (byte)(value >> 8);
                Data[indexOfPanDriveDetailStatus + 3] = (byte)(value >> 0);

                this.UpdateDebugMessage();
            }
        }

        public uint TiltDriveDetailStatus //usint
        {
            get
            {
                return (
                        (uint)((uint)(Data[indexOfTiltDriveDetailStatus + 0]) << 24) |
                        (uint)((uint)(Data[indexOfTiltDriveDetailStatus + 1]) << 16) |
                        (uint)((uint)(Data[indexOfTiltDriveDetailStatus + 2]) << 8) |
                        (uint)((uint)(Data[indexOfTiltDriveDetailStatus + 3]))
                       );
            }

            set
            {
                Data[indexOfTiltDriveDetailStatus + 0] = (byte)(value >> 0x18);
                Data[indexOfTiltDriveDetailStatus + 1] = (byte)(value >> 0x10);
                Data[indexOfTiltDriveDetailStatus + 2] = (byte)(value >> 8);
                Data[indexOfTiltDriveDetailStatus + 3] = (byte)(value >> 0);

                this.UpdateDebugMessage();
            }
        }

        #region *** Constructors ***
        public GetDriveDetailStatusResponse(MoxaResponse response)
            : base(response, COMMAND)
        {
            string method = @"::GetDriveDetailStatusResponse";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, DATA_LENGTH, className + method);
        }

        /// <summary>
        /// Builds the reply locally with 8 payload bytes, one 32-bit word for each axis.
        /// </summary>
        public GetDriveDetailStatusResponse()
            : base(COMMAND, 8)
        {
            string method = @"::GetDriveDetailStatusResponse";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, DATA_LENGTH, className + method);

            this.UpdateDebugMessage();
        }
        #endregion

        /// <summary>
        /// Clearpath_SC drives get a ClearPathDriveDetailStatusType and Amc drives get an
        /// AmcDriveDetailStatusType. Any other drive type falls back to the base
        /// DriveDetailStatusType around the same raw pan word.
        /// </summary>
        public DriveDetailStatusType GetPanDriveDetailStatus(PanTiltLibrary.Devices.PanTiltServoDriveType panTiltServoDriveType)
        {
            string method = @"::GetPanDriveDetailStatus";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, DATA_LENGTH, className + method);

            if (panTiltServoDriveType == PanTiltLibrary.Devices.PanTiltServoDriveType.Clearpath_SC)
            {
                return new ClearPathDriveDetailStatusType(this.PanDriveDetailStatus);
            }
            else if (panTiltServoDriveType == PanTiltLibrary.Devices.PanTiltServoDriveType.Amc)
            {
                return new AmcDriveDetailStatusType(this.PanDriveDetailStatus);
            }
            return new DriveDetailStatusType(this.PanDriveDetailStatus);
        }

        /// <summary>
        /// Uses the same drive-type selection as the pan method, applied to the tilt word.
        /// </summary>
        public DriveDetailStatusType GetTiltDriveDetailStatus(PanTiltLibrary.Devices.PanTiltServoDriveType panTiltServoDriveType)
        {
            string method = @"::GetTiltDriveDetailStatus";
            CommonLibrary.Debugging.TRACE_EVENT(TraceEventType.Verbose, DATA_LENGTH, className + method);

            if (panTiltServoDriveType == PanTiltLibrary.Devices.PanTiltServoDriveType.Clearpath_SC)
            {
                return new ClearPathDriveDetailStatusType(this.TiltDriveDetailStatus);
            }
            else if (panTiltServoDriveType == PanTiltLibrary.Devices.PanTiltServoDriveType.Amc)
            {
                return new AmcDriveDetailStatusType(this.TiltDriveDetailStatus);
            }
            return new DriveDetailStatusType(this.TiltDriveDetailStatus);
        }
    }
}
