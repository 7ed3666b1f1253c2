/*
 * Builds and recognises a jog message whose command byte, 0x20, sits at data position 2, followed
 * by signed pan and tilt speeds at positions 3 and 4. Building from a jog value writes both speed
 * bytes and then calls CreateMessageString. Wrapping a received message only checks the command
 * byte; the speeds are read from Data when asked for.
 */
using System;

using CommonLibrary;
using CommonLibrary.Protocol;

#region TELVOTEC
namespace PanTiltLibrary.Protocol.Telvotec
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class JogCommand : MoxaCommand
    {
        #region Constants

        private const string className = "JogCommand";

        private const int indexOfPanSpeed = 3;
        private const int indexOfTiltSpeed = 4;

        public const byte COMMAND = 0x20;
        public const int COMMAND_DATA_LENGTH = 2;

        #endregion Constants

        #region Properties

        #region Data Access
        /// <summary>
        /// PanSpeed (0x03)
        /// -128...127
        /// </summary>
        public Int32 PanSpeed
        {
            // Reads the byte back as signed, so 0xF6 becomes -10.
            get { return (sbyte)Data[indexOfPanSpeed]; }
            // Keeps only the low eight bits of the value. For example, -10 is stored as 0xF6,
            // while 200, outside the signed range, is stored as 0xC8 and reads back as -56.
            protected set { Data[indexOfPanSpeed] = unchecked((byte)((sbyte)value)); }
        }

        /// <summary>
        /// TiltSpeed (0x04)
        /// -128...127
        /// </summary>
        public Int32 TiltSpeed
        {
            get { return (sbyte)Data[indexOfTiltSpeed]; }
            protected set { Data[indexOfTiltSpeed] = unchecked((byte)((sbyte)value)); }
        }

        #endregion Data Access


        #endregion Properties

        #region Methods
        public JogCommand(JogType jog)
            : base(COMMAND, COMMAND_DATA_LENGTH)
        {
            const string method = "::JogCommand";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + method);

            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Information, 8, className + method + ": jog: " + jog.ToString());

            // Both speed bytes are written before CreateMessageString runs.
            PanSpeed = (int)jog.Pan;
            TiltSpeed = (int)jog.Tilt;

            CreateMessageString();
        }

        public JogCommand(IDeviceMessage message)
            : base(message)
        {
            const string method = "::JogCommand(IDeviceMessage)";
            Debugging.TRACE_EVENT(System.Diagnostics.TraceEventType.Verbose, 16, className + method);

            // Any other byte at position 2 throws a FormatException.
            if (!(Data[2] == COMMAND))
            {
                throw new FormatException(className + method);
            }
        }

        #endregion Methods
    }
}
#endregion TELVOTEC
