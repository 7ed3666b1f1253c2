namespace PanTiltLibrary.Protocol.Telvotec
{
    using System.Diagnostics;
    using CommonLibrary;

    /// <summary>
    /// 2 motor_state_response
    /// 3 motor_state, 1= Motor is on
    /// To get response with no errors, return status = 0
    /// 
    /// If response error, no encode more parameters.
    /// 
    /// ToString is overridden to store debug vars.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class MotorStateResponse : MoxaResponse
    {
        /// <summary>
        /// Reply to the motor state command (0x66), with one data byte where 1 means the motor is
        /// on.
        /// </summary>
        private const string className = "MotorStateResponse";

        /// <summary>
        /// Motor state command.
        /// </summary>
        public const byte COMMAND = 0x66;

        /// <summary>
        /// Length of response data. Length - 2 for MessageLength field
        /// </summary>
        public const int COMMAND_DATA_LENGTH = 1;

        /// <summary>
        /// Motor state value.
        /// </summary>
        public bool State
        {
            // State is set by the bool constructor, or decoded from the data byte when wrapping a
            // received response.
            get;
            private set;
        }

        /// <summary>
        /// Initializes a new instance of the MotorStateResponse class.
        /// </summary>
        public MotorStateResponse(MoxaResponse response)
            : base(response, MotorStateResponse.COMMAND)
        {
            // The received data byte is decoded into State here.
            const string methodName = "::MotorStateResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOCATION_INFO, className + methodName);

            this.State = this.Data[COMMAND_DATA_INDEX] == 0x01;
        }

        /// <summary>
        /// Initializes a new instance of the MotorStateResponse class.
        /// </summary>
        public MotorStateResponse(bool state)
            : base(MotorStateResponse.COMMAND, MotorStateResponse.COMMAND_DATA_LENGTH)
        {
            const string methodName = "::MotorStateResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, Debugging.LOCATION_INFO, className + methodName);

            // The byte written below mirrors State: 0x01 for on, 0x00 for off, at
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
