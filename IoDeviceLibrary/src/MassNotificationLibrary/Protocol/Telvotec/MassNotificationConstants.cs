using System;
using System.Diagnostics;
using CommonLibrary.Protocol;
using System.Timers;
using CommonLibrary;
using System.Xml.Serialization;
using System.Xml.Schema;
using CommonLibrary.Protocol.JSON;
using System.Resources;

namespace MassNotificationLibrary.Protocol.Telvotec
{
    /// <summary>
    /// 
    /// </summary>       
    [System.Runtime.InteropServices.ComVisible(false)]
    public static class MassNotificationConstants
    {
        #region Private Constants

        /// <summary>
        /// The class name
        /// </summary>
        private const String className = "MassNotificationConstants";

        #endregion

        #region Public Constants

        /// <summary>
        /// The index of som within the buffer.
        /// </summary>
        public const Int32 INDEX_OF_SOM = 0;

        /// <summary>
        /// The index of command within the buffer.
        /// </summary>
        public const Int32 INDEX_OF_CMD = 1;

        /// <summary>
        /// The index of msl within the buffer.
        /// </summary>
        public const Int32 INDEX_OF_MSL = 2;        

        /// <summary>
        /// The index of command data within the buffer.
        /// </summary>
        public const Int32 INDEX_OF_CMD_DATA = 4;

        /// <summary>
        /// The message length minimum
        /// </summary>
        public const Int32 MESSAGE_LENGTH_MINIMUM = 5; //3 bytes (SOM,CMD,MSL) + 1 CMD_DATA + 1 CHECKSUM.

        /// <summary>
        /// The message length maximum
        /// </summary>
        public const Int32 MESSAGE_LENGTH_MAXIMUM = 2500;

        // Constants used by the Continuum Protocol
        public const Byte START_OF_MESSAGE = 0x02; // start of message

        /// <summary>
        /// The header length (SOM, CMD, MSL): the payload starts at INDEX_OF_CMD_DATA.
        /// </summary>
        public const Int32 HEADER_LENGTH = INDEX_OF_CMD_DATA;

        /// <summary>
        /// The checksum length (one trailing byte).
        /// </summary>
        public const Int32 CHECKSUM_LENGTH = 1;

        // Acknowledge bytes carried in the payload of encapsulated (pan-tilt) replies
        public const Byte ACK = 0x06;
        public const Byte NAK = 0x15;

        // Limit latitude, longitude, and heading to 6 decimal digits to avoid memory overrun
        public const Int32 LAT_LONG_HEADING_SCALE = 1000000;

        // Limit elevation to 2 decimal digits to avoid memory overrun
        public const Int32 ELEVATION_SCALE = 100; 

        #endregion

        #region Public Static Functions

        /// <summary>
        /// Calculates the checksum.
        /// </summary>
        /// <param name="dataBuffer">The data buffer.</param>
        /// <param name="startIndex">The start index.</param>
        /// <param name="stopIndex">The stop index.</param>
        /// <returns></returns>
        public static Byte CalculateChecksum(Byte[] dataBuffer, Int32 startIndex, Int32 stopIndex)
        {
		    const String methodName = "::CalculateCrc";
	
            CommonLibrary.Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, CommonLibrary.Debugging.TraceEventType_Proliferation, className + methodName);
		
            // An empty range, where startIndex is not less than stopIndex, returns 0.
            Byte checksum = 0;
            // The stop index is exclusive. The sum wraps modulo 256, so for example bytes 0xFF and
            // 0x02 give 0x01.
            for (Int32 i = startIndex; i < stopIndex; i++)
            {
                checksum += dataBuffer[i];
            }
            return checksum;
	    }

        #endregion
    }
}
