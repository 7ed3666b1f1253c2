/*
 * Extracts a firmware version number from a MaxaBeam write-feedback reply and records whether it
 * came from a laser unit. The text before the termination sequence is kept in VersionString; its
 * prefix picks the branch, is stripped with Replace, and the rest is parsed as an
 * invariant-culture float. Replies matching neither prefix throw.
 */
using System;
using System.Diagnostics;
using System.Globalization;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace SpotlightLibrary.Protocol.MaxaBeam
{
    internal class WriteFeedbackVersionResponse : WriteFeedbackResponse
    {
        /// <summary>
        /// The type in the class name
        /// </summary>
        private const string className = "WriteFeedbackVersionResponse";

        public string VersionString { get; private set; }
        public float Version { get; private set; } // The numeric version value

        /// <summary>
        /// True only when the laser-prefix branch was taken.
        /// </summary>
        public bool IsLaser { get; private set; }

        #region constructor/destructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="response">The byte array with the response from the device</param>
        public WriteFeedbackVersionResponse(IDeviceMessage response) : base(response)
        {
            String functionName = "::WriteFeedbackVersionResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)(Debugging.Modules.TELVOTEC_PROTOCOL), className + functionName);

            // Defaults are set first so both properties have known values even when parsing fails.
            Version = 0;
            IsLaser = false;
            VersionString = Message.Remove(Message.IndexOf(TERMINATION_SEQUENCE));
            // This test runs first, so a reply containing both markers is treated as non-laser.
            // "Version 1.25" becomes "1.25" and parses to 1.25.
            if (VersionString.Contains("Version"))
            {
                float value = 0;
                // Replace removes every occurrence of the prefix, not only a leading one; a failed
                // parse leaves Version at 0 with a warning.
                bool parseResult = Single.TryParse(VersionString.Replace("Version ", ""), NumberStyles.Float, CultureInfo.InvariantCulture, out value);

                if (!parseResult)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)(Debugging.Modules.TELVOTEC_PROTOCOL), className + functionName + ": failed to parse float");
                }
                Version = value;
                IsLaser = false;
            }
            else if (VersionString.Contains("LRADLASER"))
            {
                float value = 0;
                // The laser prefix followed by 2.1 reduces to "2.1", giving Version 2.1 and
                // IsLaser true.
                bool parseResult = Single.TryParse(VersionString.Replace("LRADLASER,V", ""), NumberStyles.Float, CultureInfo.InvariantCulture, out value);

                if (!parseResult)
                {
                    Debugging.TRACE_EVENT(TraceEventType.Warning, (int)(Debugging.Modules.TELVOTEC_PROTOCOL), className + functionName + ": failed to parse float");
                }
                Version = value;
                IsLaser = true;
            }
            else
            {
                // Any other reply fails construction with a plain Exception carrying the escaped
                // Message.
                throw new System.Exception(className + functionName + ": Invalid version response: " + Message );
            }
        }

        #endregion // constructor/destructor

    } // end internal class WriteFeedbackVersionResponse : WriteFeedbackResponse //
} // end namespace SpotlightLibrary.Protocol.MaxaBeam //
