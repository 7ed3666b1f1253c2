/*
 * Builds the board's "alarm" command. The show/clear choice and the alarm kind are turned into the
 * parameter list that the TeensyCommand base puts into the JSON payload. The constructor stores
 * both choices, and CommandParams maps them to text each time it is read. ParseResponse wraps the
 * reply once the base has received a complete JSON object.
 */
namespace IoDeviceLibrary.Protocol.Teensy.Commands.Apb
{
    using CommonLibrary;
    using IoDeviceLibrary.Protocol.Teensy.Commands.TeensyCommon;
    using IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon;
    using System.Collections.Generic;
    using System.Diagnostics;

    internal class ApbAlarmCommand : TeensyCommand
    {
        private const string className = nameof(ApbAlarmCommand);

        /// <summary>
        /// Set only by the constructor, and read by both CommandParams and ParseResponse.
        /// </summary>
        private ApbAlarmParameterType AlarmType { get; set; }
        private ApbAlarmCommandParamterType AlarmCommand { get; set; }
        
        protected override string CommandName
        {
            get { return "alarm";  }
        }

        /// <summary>
        /// Calls the parameterless base constructor, so no CLI data is kept and the protocol
        /// setting is not read.
        /// </summary>
        public ApbAlarmCommand(ApbAlarmCommandParamterType alarmCommand, ApbAlarmParameterType alarmType)
            : base()
		{
			const string mn = "::" + className;
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + mn);

			AlarmCommand = alarmCommand;
			AlarmType = alarmType;
		}

		/// <summary>
		/// The number and order of parameters depend on both choices. For example, show with
		/// AMP_FAULT gives ["amp_fault"], show with ALL gives ["show"], and clear with TEMP_ALARM
		/// gives ["clear","temp_alarm"].
		/// </summary>
		protected override List<string> CommandParams
		{
			get
			{
				// Set from the alarm type in the switch below.
				string alarmArg = ""; // amp_fault, amp_clip, temp_warning, temp_alarm, temp_delta, vin10, vin20, vin60, vin_delta, all
                string commandArg = ""; // clear, show

                // commandArg is only sent for clear, or for show with ALL. For a single shown
                // alarm it is worked out but dropped.
                switch (AlarmCommand)
				{
					case ApbAlarmCommandParamterType.ALARM_SHOW:
						commandArg = "show";
						break;
					case ApbAlarmCommandParamterType.ALARM_CLEAR:
						commandArg = "clear";
						break;
				}
				// A value that matches no case leaves alarmArg empty, and it is still placed in
				// the list.
				switch (AlarmType)
				{
					case ApbAlarmParameterType.AMP_FAULT:
						alarmArg = "amp_fault";
						break;
					case ApbAlarmParameterType.AMP_CLIP:
						// The doubled semicolon is an empty statement and has no effect.
						alarmArg = "amp_clip"; ;
						break;
					case ApbAlarmParameterType.TEMP_WARNING:
						alarmArg = "temp_warning";
						break;
					case ApbAlarmParameterType.TEMP_ALARM:
						alarmArg = "temp_alarm";
						break;
					case ApbAlarmParameterType.TEMP_DELTA:
						alarmArg = "temp_delta";
						break;
					case ApbAlarmParameterType.VIN_10:
						alarmArg = "vin10";
						break;
					case ApbAlarmParameterType.VIN_20:
						alarmArg = "vin20";
						break;
					case ApbAlarmParameterType.VIN_60:
						alarmArg = "vin60";
						break;
					case ApbAlarmParameterType.VIN_DELTA:
						alarmArg = "vin_delta";
						break;
					case ApbAlarmParameterType.ALL:
						alarmArg = "all";
						break;
				} 

                // alarm show only take 1 parameter. clear alarm takes 2 parameters. 
                if (AlarmCommand == ApbAlarmCommandParamterType.ALARM_SHOW)
                {
                    // show single alarm, or all alarms
                    if (AlarmType != ApbAlarmParameterType.ALL)
                        return new List<string>() { alarmArg };
                    else
                        return new List<string>() { commandArg };
                }
                else
                {
                    // clear alarm - commandarg goes first
                return new List<string>() { commandArg, alarmArg };
                }

            }
        }

		/// <summary>
		/// Called by TeensyCommand.CreateResponse after the reply parses as JSON. The returned
		/// object then goes through the CRC check in that method.
		/// </summary>
		protected override CommonLibrary.Protocol.IDeviceMessage ParseResponse(string responseMessage)
		{
			const string mn = "::ParseResponse";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, className + mn);

			// Every branch returns a NullResponse, so the reply content is never parsed whatever
			// the alarm or command.
			switch (AlarmCommand)
			{
				case ApbAlarmCommandParamterType.ALARM_CLEAR:
					return new NullResponse(responseMessage);
				case ApbAlarmCommandParamterType.ALARM_SHOW:
					if (AlarmType == ApbAlarmParameterType.ALL)
						return new NullResponse(responseMessage);
					return new NullResponse(responseMessage);
			}

			return new NullResponse(responseMessage);
		}
        
    }
}
