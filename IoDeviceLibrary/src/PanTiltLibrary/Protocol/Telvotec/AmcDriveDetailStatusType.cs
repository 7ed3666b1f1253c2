using System;

using CommonLibrary;

#region TELVOTEC
namespace PanTiltLibrary.Protocol.Telvotec
{
    /// <summary>
    /// Pan/Tilt Integrated Stepper Motor Drive Detail Status comes from the Pan/Tilt
    /// and Iris Status Polling messages in the serial communications protocol.
    /// The top byte from each two-byte pair is the most important byte.
    /// 
    /// The bottom seven (7) bits in the important byte is an enumerated value which 
    /// corresponds to one of the many error message strings outlined in the protocol.
    /// 
    /// A value of 00 in the bottom seven (7) bits for each pair means there are no errors
    /// and the driver should be in a "ready" state.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class AmcDriveDetailStatusType : DriveDetailStatusType
    {
        #region Constants

        /// <summary>
        /// Hides the base trace prefix so that trace output from this class carries its own name.
        /// </summary>
        private const string className = "AmcDriveDetailStatusType";

        /// <summary>
        /// Flags for drive type specific errors.
        /// </summary>
        [Flags]
        public new enum AmcDriveDetailFlags : uint
        {
            /// <summary>
            /// This enum value is 0x00040000, which is the base Feedback_loss bit. DriveOverspeed
            /// reads and writes 0x00080000 instead.
            /// </summary>
            Drive_overspeed = 0x00040000, // AMC specific

        }

        #endregion Constants


        #region Properties

        /// <summary>
        /// Uses bit 19 (0x00080000), which is directly above the common flags.
        /// </summary>
        public Boolean DriveOverspeed
        {
            get { return (RawDriveDetailStatus & 0x00080000u) == 0x00080000u; }
            set
            {
                if (value) { RawDriveDetailStatus |= 0x00080000u; }
                else RawDriveDetailStatus &= ~0x00080000u;
            }
        }

        /// <summary>
        /// Starts one bit higher than the base Unused, because bit 19 here is DriveOverspeed.
        /// </summary>
        public override uint Unused
        {
            get { return (RawDriveDetailStatus & 0xFFF00000) >> 20; }
            set { RawDriveDetailStatus |= 0xFFF00000 & (value << 20); }
        }

        /// <summary>
        /// In this special case, AMC error bits reside in the
        /// drive detail status *and* the common flags.
        /// </summary>
        public override Boolean HasError
        {
            get
            {
                // Low 20 bits: the 19 common flags plus DriveOverspeed. Any higher set bit is
                // ignored, so 0x00100000 alone gives false.
                uint bitwise = (RawDriveDetailStatus & 0x000FFFFF);
                if (0x00000000 == bitwise) { return false; }

                return true;
            }
        }

        #endregion Properties

        #region Methods


        /// <summary>
        /// Chains to the base parameterless constructor, so the raw status starts at 0.
        /// </summary>
        public AmcDriveDetailStatusType()
        {
            const string method = "::AmcDriveDetailStatusType()";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + method);

        }

        public AmcDriveDetailStatusType(uint statusBytes)
            : base(statusBytes)
        {
            const string method = "::AmcDriveDetailStatusType";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + method);

        }

        protected override void InitializeProperties()
        {
            const string method = "::initializeProperties";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + method);

            base.InitializeProperties();
        }

        #endregion Methods


    }
}
#endregion TELVOTEC
