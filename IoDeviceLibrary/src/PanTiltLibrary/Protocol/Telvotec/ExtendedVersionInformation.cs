/*
 * Holds seven strings: a Ptss software version, plus firmware version, config version and serial
 * number for a pan drive and for a tilt drive. Objects are created empty, from seven strings, or
 * as a copy of another instance, and the private setters keep them unchanged afterwards. ToString
 * joins the fields with commas and drops the serial numbers when both are missing. Both Equals
 * overloads filter out null and foreign types, then hand over to the private equals helper, which
 * compares all seven strings.
 */
using System;
using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace PanTiltLibrary.Protocol.Telvotec
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ExtendedVersionInformation
    {
        private const string className = "ExtendedVersionInformation";

        public string PtssSoftwareVersion { get; private set; }
        public string PanDriveFirmwareVersion { get; private set; }
        public string PanDriveConfigVersion { get; private set; }
        public string PanDriveSerialNumber { get; private set; }
        public string TiltDriveFirmwareVersion { get; private set; }
        public string TiltDriveConfigVersion { get; private set; }
        public string TiltDriveSerialNumber { get; private set; }

        /// <summary>
        /// Every field starts as an empty string, not null, so ToString prints only separators and
        /// two empty instances compare equal.
        /// </summary>
        public ExtendedVersionInformation()
        {
            string methodName = "::ExtendedVersionInformation()";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.VERBOSE_TRACE, className + methodName);

            this.PtssSoftwareVersion = string.Empty;
            this.PanDriveFirmwareVersion = string.Empty;
            this.PanDriveConfigVersion = string.Empty;
            this.PanDriveSerialNumber = string.Empty;
            this.TiltDriveFirmwareVersion = string.Empty;
            this.TiltDriveConfigVersion = string.Empty;
            this.TiltDriveSerialNumber = string.Empty;
        }

        /// <summary>
        /// Stores the arguments as given. A null argument stays null: ToString concatenates it as
        /// empty text, but equals treats null and "" as different values.
        /// </summary>
        public ExtendedVersionInformation(
            string ptssSoftwareVersion,
            string panDriveFirmwareVersion, string panDriveConfigVersion, string panDriveSerialNumber,
            string tiltDriveFirmwareVersion, string tiltDriveConfigVersion, string tiltDriveSerialNumber)
        {
            string methodName = "::ExtendedVersionInformation";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.VERBOSE_TRACE, className + methodName);

            this.PtssSoftwareVersion = ptssSoftwareVersion;
            this.PanDriveFirmwareVersion = panDriveFirmwareVersion;
            this.PanDriveConfigVersion = panDriveConfigVersion;
            this.PanDriveSerialNumber = panDriveSerialNumber;
            this.TiltDriveFirmwareVersion = tiltDriveFirmwareVersion;
            this.TiltDriveConfigVersion = tiltDriveConfigVersion;
            this.TiltDriveSerialNumber = tiltDriveSerialNumber;
        }

        /// <summary>
        /// Copies the seven property values of e. Passing null throws NullReferenceException at the
        /// first property read.
        /// </summary>
        public ExtendedVersionInformation(ExtendedVersionInformation e)
        {
            string methodName = "::ExtendedVersionInformation(ExtendedVersionInformation)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.VERBOSE_TRACE, className + methodName);

            PtssSoftwareVersion = e.PtssSoftwareVersion;
            PanDriveFirmwareVersion = e.PanDriveFirmwareVersion;
            PanDriveConfigVersion = e.PanDriveConfigVersion;
            PanDriveSerialNumber = e.PanDriveSerialNumber;
            TiltDriveFirmwareVersion = e.TiltDriveFirmwareVersion;
            TiltDriveConfigVersion = e.TiltDriveConfigVersion;
            TiltDriveSerialNumber = e.TiltDriveSerialNumber;
        }

        public override string ToString()
        {
            string methodName = "::ToString";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.VERBOSE_TRACE, className + methodName);

            // The short form applies only when both serial numbers are null or empty, for example
            // "1.2, 3.0, 7, 3.0, 7". If just one serial is missing, the long form is used and that
            // slot prints empty.
            if (string.IsNullOrEmpty (PanDriveSerialNumber) && string.IsNullOrEmpty (TiltDriveSerialNumber))
            {
                return
                    this.PtssSoftwareVersion +
                    ", " + this.PanDriveFirmwareVersion +
                    ", " + this.PanDriveConfigVersion +
                    ", " + this.TiltDriveFirmwareVersion +
                    ", " + this.TiltDriveConfigVersion;
            }

            // Long form with all seven fields in the order: Ptss, pan drive firmware, config and
            // serial, then tilt drive firmware, config and serial.
            return
                this.PtssSoftwareVersion +
                ", " + this.PanDriveFirmwareVersion +
                ", " + this.PanDriveConfigVersion +
                ", " + this.PanDriveSerialNumber +
                "," + this.TiltDriveFirmwareVersion +
                ", " + this.TiltDriveConfigVersion +
                ", " + this.TiltDriveSerialNumber;
        }

        /// <summary>
        /// Object overload used by object.Equals and by collections. Because the cast uses 'as',
        /// instances of subclasses also pass and are compared on the seven fields.
        /// </summary>
        public override bool Equals(Object obj)
        {
            string methodName = "::Equals(Object)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.VERBOSE_TRACE, className + methodName);

            // If parameter is null, return false.
            if (obj == null)
            {
                return false;
            }

            // If parameter cannot be cast to ExtendedVersionInformation, return false.
            ExtendedVersionInformation e = obj as ExtendedVersionInformation;
            if (e == null)
            {
                return false;
            }

            // Return true if the fields match.
            return equals(this, e);
        }

        /// <summary>
        /// Typed overload; it is virtual so subclasses can override it. Null returns false before
        /// the field comparison runs.
        /// </summary>
        public virtual bool Equals (ExtendedVersionInformation value)
        {
            string methodName = "::Equals(ExtendedVersionInformation)";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.VERBOSE_TRACE, className + methodName);

            // If parameter is null, return false.
            if (value == null)
            {
                return false;
            }

            ExtendedVersionInformation e = value;
            if (e == null)
            {
                return false;
            }

            // Return true if the fields match.
            return equals(this, e);
        }

        public override int GetHashCode()
        {
            string methodName = "::GetHashCode";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.VERBOSE_TRACE, className + methodName);

            return base.GetHashCode();
        }

        /// <summary>
        /// Here a is always this, since both callers pass it, so the null branches matter only for
        /// b. Strings are compared with string's ordinal, case-sensitive equality, so "1.0" and
        /// "1.00" differ.
        /// </summary>
        private bool equals(ExtendedVersionInformation a, ExtendedVersionInformation b)
        {
            string methodName = "::equals";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.VERBOSE_TRACE, className + methodName);

            // If both are null, return true.
            if (a == null && b == null)
            {
                return true;
            }
            if ((a == null) || (b == null))
            {
                return false;
            }
            // The first field that differs returns false. The order of the checks changes only
            // which field stops the comparison, never the result.
            if (a.PanDriveConfigVersion != b.PanDriveConfigVersion)
            {
                return false;
            }
            if (a.PanDriveFirmwareVersion != b.PanDriveFirmwareVersion)
            {
                return false;
            }
            if (a.PanDriveSerialNumber != b.PanDriveSerialNumber)
            {
                return false;
            }
            if (a.PtssSoftwareVersion != b.PtssSoftwareVersion)
            {
                return false;
            }
            if (a.TiltDriveConfigVersion != b.TiltDriveConfigVersion)
            {
                return false;
            }
            if (a.TiltDriveFirmwareVersion != b.TiltDriveFirmwareVersion)
            {
                return false;
            }
            if (a.TiltDriveSerialNumber != b.TiltDriveSerialNumber)
            {
                return false;
            }
            return true;
        }
    }
}
