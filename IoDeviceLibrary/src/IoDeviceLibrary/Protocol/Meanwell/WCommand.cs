/*
 * Builds the W command, whose binary payload is either a MeanwellInverterConfigurationType
 * serialized by GetData or raw bytes, and recognizes its reply. Both public constructors pass the
 * bytes to MeanwellCommand, which demands a trailing carriage return, and both log a hex dump.
 * CreateResponse accepts a reply only once the text from startIndex through a carriage return
 * contains "Download-1", then wraps it in a WResponse. UpdateProperties repopulates Data and
 * Message from a buffer. The public static arrays hold fixed W payloads.
 */
using System;
using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace IoDeviceLibrary.Protocol.Meanwell
{
    class WCommand : MeanwellCommand
    {
        const string
        className = "WCommand";

        /// <summary>
        /// Assigned by the byte-array and protected constructors.
        /// </summary>
        public MeanwellInverterConfigurationType
        InverterSettings
        {
            get;
            protected set;
        }

        #region Constructors

        /// <summary>
        /// Serializes inverterSettings with GetData(W_COMMAND) twice, once for the buffer and once
        /// for its length, so both calls must yield arrays of the same length; the bytes must end
        /// in a carriage return or the base constructor throws.
        /// </summary>
        public WCommand(
            MeanwellInverterConfigurationType
            inverterSettings
            ) :
            base(
            inverterSettings.GetData(W_COMMAND),
            0, inverterSettings.GetData(W_COMMAND).Length
            )
        {
            const string
            METHOD = "::WCommand";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose, Debugging.BASIC_LEVEL,
                className + METHOD
                );

            string
            hexDump = string.Empty;

            // Logs each data byte as two hex digits and a space, e.g. 0x05 0x0D gives "05 0D ".
            for (int i = 0; i < DataLength; i++)
            {
                hexDump += Data[i].ToString("X02") + " ";
            }

            Debugging.TRACE_EVENT(
                TraceEventType.Critical, Debugging.DETAILED_LEVEL,
                "WCommand: " + hexDump
                );

        }

        /// <summary>
        /// Parses a complete W payload; the base constructor checks the trailing carriage return
        /// before the first-byte check here runs.
        /// </summary>
        public WCommand(byte[] data) :
            base(data, 0, data.Length)
        {
            const string
            METHOD = "::WCommand";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose, Debugging.BASIC_LEVEL,
                className + METHOD
                );

            // A payload not starting with W_COMMAND throws ArgumentException showing its first
            // byte in hex.
            if (data[0] != W_COMMAND)
            {
                throw new ArgumentException(
                    "First byte not 'W': " + data[0].ToString("X02")
                    );
            }

            // Decodes the whole array, terminator included, into InverterSettings.
            InverterSettings = new MeanwellInverterConfigurationType(data, false);
            string
            hexDump = string.Empty;

            for (int i = 0; i < DataLength; i++)
            {
                hexDump += Data[i].ToString("X02") + " ";
            }

            Debugging.TRACE_EVENT(
                TraceEventType.Critical, Debugging.DETAILED_LEVEL,
                "WCommand: " + hexDump
                );
        }

        #endregion // Constructors

        #region Override Methods

        /// <summary>
        /// Scans for carriage returns and, at each one, tests the text from startIndex through it
        /// as a reply; returns the position just past the accepted carriage return, or 0 if none
        /// qualifies.
        /// </summary>
        public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
        {
            const string
            METHOD = "::CreateResponse";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose, Debugging.BASIC_LEVEL,
                className + METHOD
                );

            try
            {
                int
                currentIndex = startIndex,
                endIndex = startIndex + dataLength;

                while (currentIndex < endIndex)
                {
                    // currentIndex is advanced before the check, so a carriage return at index 12
                    // leaves it at 13.
                    if (IsEndOfResponseIndex(dataBuffer[currentIndex++]))
                    {
                        // Each candidate starts at startIndex, so later carriage returns give
                        // longer candidates that include the earlier lines.
                        Response = new DeviceMessage(dataBuffer, startIndex, currentIndex - startIndex);
                        if (Response == null)
                        {
                            Debugging.TRACE_EVENT(
                                TraceEventType.Warning, Debugging.IMPORTANT_LEVEL,
                                className + METHOD + ": Response == null"
                                );
                        }
                        else if (string.IsNullOrEmpty(Response.Message))
                        {
                            Debugging.TRACE_EVENT(
                                TraceEventType.Warning, Debugging.IMPORTANT_LEVEL,
                                className + METHOD + ": Response.Message == null"
                                );
                        }
                        else if (Response.Message.Contains("Download-1"))
                        {
                            // Only text containing "Download-1" ends the wait; Response is
                            // rewrapped as a WResponse, which reads the firmware serial number
                            // from it.
                            Response = new WResponse(Response);
                            WaitingForResponse = false;

                            // Returns currentIndex, the buffer position after the carriage return;
                            // with startIndex 0 and the carriage return at 12 this is 13.
                            return currentIndex;
                        }
                    }
                }
            }
            catch (System.Exception exception)
            {
                // Restores the waiting state before rethrowing so the command can take more input.
                WaitingForResponse = true;
                throw exception;
            }
            // Candidates without the marker leave Response set to the last one built and
            // WaitingForResponse unchanged.
            return 0;
        }

        #endregion // Overide Methods

        #region Constructors

        /// <summary>
        /// For subclasses: starts with no Data and a default InverterSettings.
        /// </summary>
        protected WCommand() :
            base()
        {
            const string
            METHOD = "::WCommand";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose, Debugging.BASIC_LEVEL,
                className + METHOD
                );

            InverterSettings = new MeanwellInverterConfigurationType();
        }

        #endregion // Constructors

        #region Methods

        /// <summary>
        /// Replaces Data and Message with dataLength bytes copied from dataBuffer starting at
        /// startIndex.
        /// </summary>
        protected override
        void
        UpdateProperties(
            byte[] dataBuffer,
            int startIndex, int dataLength
            )
        {
            const string
            METHOD = "::UpdateProperties(byte[], int, int)";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose, Debugging.BASIC_LEVEL,
                className + METHOD
                );

            if (dataBuffer == null)
            {
                throw new ArgumentNullException(
                    className + METHOD +
                    ": Invalid dataBuffer"
                    );
            }
            // A zero or negative length throws before any state is reset.
            if (dataLength <= 0)
            {
                throw new ArgumentOutOfRangeException(
                    className + METHOD +
                    ": Invalid data length: " + dataLength.ToString()
                    );
            }

            // InitializeProperties runs first; through MeanwellCommand it sets IsString before the
            // loop reads it.
            InitializeProperties();

            DataLength = dataLength;

            Data = new byte[DataLength];
            Message = string.Empty;

            // Copies one byte per pass while startIndex advances, so startIndex + dataLength must
            // lie within dataBuffer or an IndexOutOfRangeException is thrown part way through.
            for (int i = 0; i < DataLength;)
            {
                Data[i] = dataBuffer[startIndex++];

                // Text mode uses the same rendering as createCommand; otherwise every byte becomes
                // two hex digits, so 0x41 0x0D gives "410D".
                if (IsString)
                {
                    if (Data[i] == CARRIAGE_RETURN)
                    {
                        Message += "\\r";
                    }
                    else if (Data[i] < FIRST_ASCII)
                    {
                        Message += Data[i].ToString("X02");
                    }
                    else
                    {
                        Message += ((char)Data[i]).ToString();
                    }
                }
                else
                {
                    Message += Data[i].ToString("X02");
                }

                i++;
            }
        }

        #endregion // Methods

        #region Constants

        /// <summary>
        /// Every W payload must start with this byte, and it is also passed to GetData.
        /// </summary>
        public const char
        W_COMMAND = 'W';

        /// <summary>
        /// These arrays are public, static and mutable, so a change to one affects every later use
        /// in the process.
        /// </summary>
        public static byte[]
        DEFAULT_TN_3000_212 = new byte[]
        {
            87,7,0,3,49,52,46,51,32,49,51,46,51,32,49,49,46,51,32,49,48,46,48,32,49,49,46,48,32,
            77,69,65,78,87,69,76,76,32,32,32,76,79,67,45,49,50,51,52,53,54,55,56,57,48,32,32,32,
            32,32,32,82,69,86,58,49,46,49,48,32,32,84,78,45,51,48,48,48,45,50,49,50,32,32,32,48,
            32,48,52,47,48,50,47,50,48,49,48,
            1,2,13
        };
        public static byte[]
        DEFAULT_TN_3000_112 = new byte[]
        {
            87,5,0,0,49,52,46,51,32,49,51,46,51,32,49,49,46,51,32,49,48,46,53,32,49,49,46,48,32,
            77,69,65,78,87,69,76,76,32,32,32,76,79,67,45,49,50,51,52,53,54,55,56,57,48,32,32,32,
            32,32,32,82,69,86,58,49,46,49,48,32,32,84,78,45,51,48,48,48,45,49,49,50,32,32,32,48,
            32,48,52,47,48,50,47,50,48,49,48,
            241,154,13
        };
        public static byte[]
        DEFAULT_TN_1500_112 = new byte[]
        {
            87,5,0,0,49,52,46,51,32,49,51,46,51,32,49,49,46,51,32,49,48,46,53,32,49,49,46,48,32,
            77,69,65,78,87,69,76,76,32,32,32,76,79,67,45,49,50,51,52,53,54,55,56,57,48,32,32,32,
            32,32,32,82,69,86,58,49,46,50,52,32,32,84,78,45,49,53,48,48,45,49,49,50,32,32,32,48,
            32,48,54,47,50,51,47,50,48,48,55,
            241,154,13
        };

        #endregion // Constants
    }
}
