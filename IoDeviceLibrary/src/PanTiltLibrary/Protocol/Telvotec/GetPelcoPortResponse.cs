namespace PanTiltLibrary.Protocol.Telvotec
{
    using System.Diagnostics;
    using CommonLibrary;

    /// <summary>
    /// 
    /// Return the current active PELCO  serial port
    ///            0 = COM 1 port is active
    ///            1 = COM 2 port is active
    ///         
    /// x93 get_pelco_port_response
    ///  x03 currently active PELCO  serial port
    /// 
    /// To get response with no errors, return status = 0
    /// 
    /// If response error, no encode more parameters.
    /// 
    /// ToString is overridden to store debug vars.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class GetPelcoPortResponse : MoxaResponse
    {
        /// <summary>
        /// Reply to get Pelco port (0x93). Byte 3 holds the active port, where 0 means COM 1 and 1
        /// means COM 2.
        /// </summary>
        private const string className = "GetPelcoPortResponse";

        /// <summary>
        /// Pelco port command type.
        /// </summary>
        private const byte COMMAND = 0x93;

        /// <summary>
        /// Index in the response data for pelco port.
        /// </summary>
        private const int indexOfPelcoPort = 3;

        /// <summary>
        /// Set/Get the read pelco port raw value.
        /// </summary>
        public int PelcoPort
        {
            // The byte is returned unsigned, in the range 0-255.
            get { return this.Data[indexOfPelcoPort]; }

            set
            {
                // Only the low byte is kept. For example, 256 is stored as 0 and -1 as 255.
                this.Data[indexOfPelcoPort] = (byte)value;
                this.UpdateDebugMessage();
            }
        }

        /// <summary>
        /// Initializes a new instance of the GetPelcoPortResponse class.
        /// </summary>
        public GetPelcoPortResponse(MoxaResponse response)
            : base(response, GetPelcoPortResponse.COMMAND)
        {
            // Wraps a received response for command 0x93. The port byte is read on demand by
            // PelcoPort.
            const string methodName = "::GetPelcoPortResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOCATION_INFO, className + methodName);
        }

        /// <summary>
        /// Initializes a new instance of the GetPelcoPortResponse class.
        /// </summary>
        public GetPelcoPortResponse()
            : base(GetPelcoPortResponse.COMMAND, 1)
        {
            // A data length of 1 reserves the single port byte. It starts at 0, which is the COM 1
            // value.
            const string methodName = "::GetPelcoPortResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOCATION_INFO, className + methodName);

            this.UpdateDebugMessage();
        }
    }
}
