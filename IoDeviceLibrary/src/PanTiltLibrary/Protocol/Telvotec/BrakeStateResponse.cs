namespace PanTiltLibrary.Protocol.Telvotec
{
    using System.Diagnostics;
    using CommonLibrary;

    /// <summary>
    /// 2 break_state_response
    /// 3 break_state, 1= Brake is on
    /// To get response with no errors, return status = 0
    /// 
    /// If response error, no encode more parameters.
    /// 
    /// ToString is overridden to store debug vars.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class BrakeStateResponse : MoxaResponse
    {
        /// <summary>
        /// Reply to the brake state command (0x67), with one data byte where 1 means the brake is
        /// on.
        /// </summary>
        private const string className = "BrakeStateResponse";

        /// <summary>
        /// Brake state command.
        /// </summary>
        public const byte COMMAND = 0x67;

        /// <summary>
        /// Length of response data. Length - 2 for MessageLength field
        /// </summary>
        public const int COMMAND_DATA_LENGTH = 1;

        /// <summary>
        /// Brake state value.
        /// </summary>
        public bool State
        {
            // State is set by the bool constructor, or decoded from the data byte when wrapping
            // a received response.
            get;
            private set;
        }

        /// <summary>
        /// Initializes a new instance of the BrakeStateResponse class.
        /// </summary>
        public BrakeStateResponse(MoxaResponse response)
            : base(response, BrakeStateResponse.COMMAND)
        {
            // The received data byte is decoded into State here.
            const string methodName = "::BrakeStateResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOCATION_INFO, className + methodName);

            this.State = this.Data[COMMAND_DATA_INDEX] == 0x01;
        }

        /// <summary>
        /// Initializes a new instance of the BrakeStateResponse class.
        /// </summary>
        public BrakeStateResponse(bool state)
            : base(BrakeStateResponse.COMMAND, BrakeStateResponse.COMMAND_DATA_LENGTH)
        {
            const string methodName = "::BrakeStateResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOCATION_INFO, className + methodName);

            // The byte written below mirrors State: 0x01 for engaged, 0x00 for released, at
            // COMMAND_DATA_INDEX.
            this.State = state;

            if (this.State)
            {
                this.Data[COMMAND_DATA_INDEX] = 0x01;
            }
            else
            {
                this.Data[COMMAND_DATA_INDEX] = 0x00;
            }

            this.UpdateDebugMessage();
        }
    }
}
