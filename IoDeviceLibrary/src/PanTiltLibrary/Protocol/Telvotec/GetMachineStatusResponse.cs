/*
 * Wraps a pan-tilt reply that carries a 32-bit machine status word and exposes it as a
 * MachineStatusType. One constructor reinterprets a MoxaResponse that has already been received,
 * under the status command code. The other builds an empty reply, sized by a protocol constant,
 * whose status is then set through the property.
 */
using System.Diagnostics;
using CommonLibrary;

namespace PanTiltLibrary.Protocol.Telvotec
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class GetMachineStatusResponse : MoxaResponse
    {
        #region Constants and Readonly Fields

        private const string className = "GetMachineStatusResponse";

        private const byte COMMAND = (byte)Commands.GET_STATUS;

        /// <summary>
        /// The status word takes four data bytes, starting right after the start, length and
        /// command bytes.
        /// </summary>
        private const int indexOfMachineStatus = 3;

        #endregion

        #region Properties

        #region De/Serialized Properties

        public MachineStatusType MachineStatus
        { 
            get
            {
                // Bytes are read big-endian. For example, 00 00 01 02 at indexes 3 to 6 give
                // 0x00000102, which is 258, and MachineStatusType is built from that number.
                uint status = (uint)(Data[indexOfMachineStatus + 0] << 24) |
                              (uint)(Data[indexOfMachineStatus + 1] << 16) |
                              (uint)(Data[indexOfMachineStatus + 2] << 8 ) |
                              (uint)(Data[indexOfMachineStatus + 3]);
                return new MachineStatusType(status); 
            }
            set
            {
                // The setter writes the same big-endian order, most significant byte first, and
                // calls UpdateDebugMessage only after all four bytes are in place.
                Data[indexOfMachineStatus + 0] = (byte)(value.RawMachineStatus >> 24);
                Data[indexOfMachineStatus + 1] = (byte)(value.RawMachineStatus >> 16);
                Data[indexOfMachineStatus + 2] = (byte)(value.RawMachineStatus >> 8);
                Data[indexOfMachineStatus + 3] = (byte)(value.RawMachineStatus);

                UpdateDebugMessage();
            }
        }

        #endregion
        #endregion


        #region Constructors

        public GetMachineStatusResponse( MoxaResponse response )
            : base(response, COMMAND)
        {
            const string method = "::GetMachineStatusResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEST_METHOD, className + method);
        }
        public GetMachineStatusResponse()
            : base(COMMAND, (int)MoxaConstants.BYTE.INCREMENT_PAN_TILT_STATUS)
        {
            const string method = "::GetMachineStatusResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.TEST_METHOD, className + method);
            
            UpdateDebugMessage();
        }        
        
        #endregion
    }
}
