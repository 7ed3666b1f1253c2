/*
 * Holds the details reported by an APB board, extending the shared board details with an amplifier
 * power flag. An instance is built from a live device, from individual values, or empty for
 * deserialization. The empty path resets every property through initializeProperties, and the
 * equality check compares the base fields before comparing AmpPower.
 */
using System.Diagnostics;
using System.Xml.Serialization;

using CommonLibrary;
using CommonLibrary.Devices;
using CommonLibrary.Protocol;
using IoDeviceLibrary.Devices.Teensy.Apb;
using IoDeviceLibrary.Devices.Teensy.Shared;

namespace ObneVex.Protocol.Teensy.BaseClasses
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ApbBoardDetailsType : NxtBoardDetailsType
    {
        private const string className = "ApbTeensyDetailsType";

        /// <summary>
        /// XmlIgnore keeps AmpPower out of XML, so a deserialized instance keeps the false set by
        /// the parameterless constructor.
        /// </summary>
        [XmlIgnore]
        public bool AmpPower { get; set; }

        public ApbBoardDetailsType(ApbDevice device) : base(device)
        {
            string strName = @"::ApbTeensyDetailsType()";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + strName);
            // With no device there is nothing to copy, so the flag defaults to off.
            if (device != null)
            {
                AmpPower = device.AmpPower;
            }
            else
            {
                AmpPower = false;
            }
        }

        public ApbBoardDetailsType()
        {
            string strName = @"::ApbTeensyDetailsType()";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + strName);
            // This runs the override below, which resets the base properties first and then clears
            // AmpPower.
            this.initializeProperties();
        }

        protected override void initializeProperties()
        {
            base.initializeProperties();
            AmpPower = false;
        }

        public ApbBoardDetailsType(OperationalStatusType status, byte fwVerMajor, byte fwVerMinor, byte fwVerRevision, byte fwVerBuild, ConnectionStateType connectionState, byte serialPort, double vdcIn, bool ampPower)
        {
            this.Status = status;
            this.FwVerMajor = fwVerMajor;
            this.FwVerMinor = fwVerMinor;
            this.FwVerRevision = fwVerRevision;
            this.FwVerBuild = fwVerBuild;
            this.FwVersion = fwVerMajor.ToString() + "." + fwVerMinor.ToString() + "." + fwVerRevision.ToString() + "." + fwVerBuild.ToString();
            this.ConnectionState = connectionState;
            this.SerialPort = serialPort;
            this.VdcIn = (Voltage)vdcIn;
            this.AmpPower = ampPower;
        }

        protected override bool equals(NxtBoardDetailsType a, NxtBoardDetailsType b)
        {
            string strName = @"::ApbTeensyDetailsTypeequals";

            Debugging.TRACE_EVENT(TraceEventType.Verbose, 16, className + strName);
            bool retVal;
            // The shared fields are checked first, so a mismatch there returns false before any
            // type test.
            if (base.equals(a, b) == false)
                return false;

            // A plain NxtBoardDetailsType never equals an APB one, even when every shared field
            // matches.
            if (!(a is ApbBoardDetailsType) || !(b is ApbBoardDetailsType))
            {
                retVal = false;
            }
            else
            {
                ApbBoardDetailsType _a = a as ApbBoardDetailsType;
                ApbBoardDetailsType _b = b as ApbBoardDetailsType;

                if (_a.AmpPower != _b.AmpPower)
                    return false;
                retVal = true;
            }

            return retVal;
        }
    }
}
