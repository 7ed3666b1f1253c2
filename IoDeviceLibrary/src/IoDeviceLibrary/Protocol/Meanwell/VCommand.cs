/*
 * Sends the V command, optionally followed by flag text, and takes the first 'V' byte found in
 * incoming data as the complete reply.
 */
using System.Diagnostics;

using CommonLibrary;
using CommonLibrary.Protocol;

namespace IoDeviceLibrary.Protocol.Meanwell
{
    class VCommand : MeanwellCommand
    {
        const string
        className = "VCommand";

        #region Constructors

        /// <summary>
        /// flags is appended directly after 'V', so VCommand("1") sends "V1" followed by the
        /// carriage return.
        /// </summary>
        public VCommand(string flags = "") :
            base(V_COMMAND + flags)
        {
            const string
            METHOD = "::VCommand";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose, Debugging.BASIC_LEVEL,
                className + METHOD
                );

            WaitingForResponse = true;
        }

        #endregion // Constructors

        #region Override Methods

        public override int CreateResponse(byte[] dataBuffer, int startIndex, int dataLength)
        {
            const string
            METHOD = "::CreateResponse";

            Debugging.TRACE_EVENT(
                TraceEventType.Verbose, Debugging.BASIC_LEVEL,
                className + METHOD
                );

            // An empty or negative length consumes nothing.
            if (dataLength < 1)
                return 0;

            int
            currentIndex = startIndex,
            endIndex = startIndex + dataLength;

            while (currentIndex < endIndex)
            {
                // Bytes before the 'V' are skipped, and every byte through the 'V'
                // is reported as consumed.
                if (dataBuffer[currentIndex] == V_COMMAND)
                {
                    // The Response holds only the single 'V' byte, and the wait ends.
                    Response = new DeviceMessage(dataBuffer, currentIndex, 1);
                    WaitingForResponse = false;

                    // Returns the count consumed: with startIndex 5 and 'V' at index 7 it returns
                    // 3.
                    return currentIndex - startIndex + 1;
                }

                currentIndex++;
            }

            // No 'V' yet: nothing is consumed and the command keeps waiting.
            return 0;
        }

        #endregion // Overide Methods

        #region Constants

        public const char
        V_COMMAND = 'V';

        #endregion // Constants
    }
}
