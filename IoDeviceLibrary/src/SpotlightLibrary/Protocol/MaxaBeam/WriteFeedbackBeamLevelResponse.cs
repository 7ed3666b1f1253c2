/*
 * Turns a MaxaBeam write-feedback reply into a SpotlightStateType by comparing the whole decoded
 * text with each state name followed by the termination sequence. The base constructors have
 * already copied the bytes, checked the trailing carriage return and line feed, and built Message,
 * so this class only matches text. Matching is exact and case-sensitive, and any reply that fits
 * no state makes construction fail.
 */
using System;
using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace SpotlightLibrary.Protocol.MaxaBeam
{
	/// <summary>
	/// The response from the device to the WriteBeamLevelCommand
	/// </summary>
	internal class WriteFeedbackBeamLevelResponse : WriteFeedbackResponse
	{
		/// <summary>
		///  The type in the class name
		/// </summary>
		private const string className = "WriteFeedbackBeamLevelResponse";

		/// <summary>
		/// Set only in the constructor; when construction succeeds it holds one of the six states
		/// tested below.
		/// </summary>
		public SpotlightStateType BeamLevel { get; private set; } // The beam level notified from SL command

        #region constructor/destructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="response">The byte array with the response from the device</param>
        public WriteFeedbackBeamLevelResponse(IDeviceMessage response) : base(response)
        {
            String functionName = "::WriteFeedbackBeamLevelResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)(Debugging.Modules.TELVOTEC_PROTOCOL), className + functionName);
            // Message holds the escaped text built by MaxaBeamResponse. A reply reading High plus
            // the termination sequence selects High; the states are tried in order and the first
            // exact match wins.
            if (Message.Equals(SpotlightStateType.Off.ToString() + MaxaBeamResponse.TERMINATION_SEQUENCE))
            {
                BeamLevel = SpotlightStateType.Off;
            }
            else if (Message.Equals(SpotlightStateType.OffLowVoltage.ToString() + MaxaBeamResponse.TERMINATION_SEQUENCE))
            {
                BeamLevel = SpotlightStateType.OffLowVoltage;
            }
            else if (Message.Equals(SpotlightStateType.Low.ToString() + MaxaBeamResponse.TERMINATION_SEQUENCE))
            {
                BeamLevel = SpotlightStateType.Low;
            }
            else if (Message.Equals(SpotlightStateType.Normal.ToString() + MaxaBeamResponse.TERMINATION_SEQUENCE))
            {
                BeamLevel = SpotlightStateType.Normal;
            }
            else if (Message.Equals(SpotlightStateType.High.ToString() + MaxaBeamResponse.TERMINATION_SEQUENCE))
            {
                BeamLevel = SpotlightStateType.High;
            }
            else if (Message.Equals(SpotlightStateType.Strobe.ToString() + MaxaBeamResponse.TERMINATION_SEQUENCE))
            {
                BeamLevel = SpotlightStateType.Strobe;
            }
            else
            {
                // Extra spaces, different case or any other text all end here, and the exception
                // stops the object from being created.
                throw new ArgumentOutOfRangeException("Invalid Write Feedback Beam Level Response: " + Message);
            }
        }
        #endregion // constructor/destructor



    } // end internal class WriteFeedbackBeamLevelResponse : WriteFeedbackResponse //
} // end namespace SpotlightLibrary.Protocol.MaxaBeam //
