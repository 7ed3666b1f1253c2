using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using CommonLibrary;
using CommonLibrary.Protocol;

namespace SpotlightLibrary.Protocol.MaxaBeam
{
    /// <summary>
    /// The response from the device to a MaxaBeam Command.
    /// </summary>
    [ComVisible(false)]
    public class MaxaBeamResponse : DeviceMessage
    {
        /// <summary>
        /// The class name
        /// </summary>
        private const string className = "MaxaBeamResponse";

        #region protected fields
        /// <summary>
        /// The character used to terminate a valid MaxaBeam command
        /// </summary>
        protected const char CARRIAGE_RETURN = '\r';

        /// <summary>
        /// The character used to terminate a valid MaxaBeam command
        /// </summary>
        protected const char LINE_FEED = '\n';

        /// <summary>
        /// The minimum valid data length for a valid MaxaBeam command
        /// </summary>
        protected const int MINIMUM_DATA_LENGTH = 2;


        /// <summary>
        /// The index to the carriage return byte
        /// </summary>
        private int IndexOfCarriageReturn;

        /// <summary>
        /// The index to the line feed byte
        /// </summary>
        private int IndexOfLineFeed;
        #endregion // protected fields



        #region private constants
        /// <summary>
        /// String indicating that there has been an invalid response from command
        /// </summary>
        private const string INVALID_RESPONSE = "Invalid";

        /// <summary>
        /// Part of MaxaBeam response after any successful command.
        /// </summary>
        private const String INITIAL_RESPONSE = "SL";
        #endregion // private constants

        #region protected properties
        /// <summary>
        /// The carriage return character
        /// </summary>
        protected char CarriageReturn
        {
            get { return (char)Data[IndexOfCarriageReturn]; }
            set { Data[IndexOfCarriageReturn] = (Byte)value; }
        }
        
        /// <summary>
        /// The line feed character
        /// </summary>
        protected char LineFeed
        {
            get { return (char)Data[IndexOfLineFeed]; }
            set { Data[IndexOfLineFeed] = (Byte)value; }
        }
        #endregion // protected properties


        #region constructor/destructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="response">The byte array with the response from the device</param>
        public MaxaBeamResponse(IDeviceMessage response)
        {
            
            String functionName = "::MaxaBeamResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (int)(Debugging.Modules.TELVOTEC_PROTOCOL), className + functionName);
           
            // This is checked before the length, so a null buffer is reported as null rather than
            // as a bad length.
            if (response.Data == null)
            {
                throw new ArgumentNullException("Invalid data");
            }

            // At least two bytes are required, because the last two must be CR and LF; this also
            // keeps both indexes below at zero or above.
            if (response.DataLength < MINIMUM_DATA_LENGTH)
            {
                throw new ArgumentOutOfRangeException("Invalid data length: " + response.DataLength);
            }

            DataLength = response.DataLength;

            // The terminator is expected at the very end: for length 6, LF is at index 5 and CR at
            // index 4.
            IndexOfLineFeed = (DataLength - 1);
            IndexOfCarriageReturn = (IndexOfLineFeed - 1);

            Data = new byte[DataLength];
            string tempMessage = string.Empty;
            // The bytes are copied into a buffer this object owns. Message shows CR and LF as the
            // escapes \r and \n, so TERMINATION_SEQUENCE must match that escaped form.
            for (int i = 0; i < DataLength; i++)
            {
                Data[i] = response.Data[i];
                char c = (char)response.Data[i];
                if (c == CARRIAGE_RETURN)
                {
                    tempMessage += "\\r";
                }
                else if (c ==  LINE_FEED)
                {
                    tempMessage += "\\n";
                }
                else
                {
                    tempMessage += c.ToString();
                }
            }
            Message = tempMessage;
            // The check runs after the copy, because CarriageReturn reads from the copied Data.
            if (CarriageReturn != CARRIAGE_RETURN)
            {
                throw new ArgumentException("No Carriage Return");
            }

            if (LineFeed != LINE_FEED)
            {
                throw new ArgumentException("No Line Feed");
            }
        }


        #region public properties
        /// <summary>
        /// The string terminatino sequence representing a carriage return line feed
        /// </summary>
        protected static String TERMINATION_SEQUENCE = MaxaBeamConstants.TERMINATION_SEQUENCE;
        #endregion  // public properties




        /// <summary>
        /// To be overriden by derived classes
        /// </summary>
        protected override void InitializeProperties()
        {
            base.InitializeProperties();
            // Responses are marked as text after the base defaults have been set.
            IsString = true;
        } // end InitializeProperties

        #endregion // constructor/destructor


        
        
    } // end public class MaxaBeamResponse : DeviceMessage //
} // end namespace SpotlightLibrary.Protocol.MaxaBeam //
