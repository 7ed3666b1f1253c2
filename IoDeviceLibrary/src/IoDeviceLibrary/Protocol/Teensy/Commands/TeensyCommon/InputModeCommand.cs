/*
 * Selects the audio input mode. The same enum-to-token mapping exists twice, and the two switches
 * must stay in step. The static getCommandString builds a full "apb inputMode <token>" string for
 * the base constructor. The CommandParams getter yields the same token as a one-item list that
 * follows CommandName "inputmode". For example, INPUTMODE_FS_UNBAL gives "apb inputMode fs" to the
 * base and ["fs"] as params. Because getCommandString runs inside the base initializer, an unknown
 * mode throws during construction, before InputMode is ever assigned. The reply is wrapped in a
 * NullResponse.
 */
using CommonLibrary;
using CommonLibrary.Protocol;
using IoDeviceLibrary.Protocol.Teensy.Responses.TeensyCommon;
using System.Collections.Generic;
using System.Diagnostics;


namespace IoDeviceLibrary.Protocol.Teensy.Commands.TeensyCommon


{
    class InputModeCommand : TeensyCommand
    {
        private const string className = "InputModeCommand";

        /// <summary>
        /// The base call is evaluated before this body runs, so a mode that getCommandString cannot
        /// map fails construction here.
        /// </summary>
        public InputModeCommand(Responses.TeensyCommon.Enums.InputModeParameterType inputMode)
            : base(getCommandString(inputMode))
        {
            string currentMethod = "::InputModeCommand";
            Debugging.TRACE_EVENT(TraceEventType.Verbose, (uint)Events.ID.TEENSY_PROTOCOL_COMMAND, className + currentMethod);

            // Assigned only after the base constructor has already received the string built from
            // the same argument.
            InputMode = inputMode;
        }

        public Responses.TeensyCommon.Enums.InputModeParameterType InputMode { get; private set; }

        protected override string CommandName
        {
            get { return "inputmode"; }
        }

        protected override List<string> CommandParams
        {
            get
            {
                // Must list the same modes with the same tokens as getCommandString; a mismatch
                // would give the base string and the params different values. Note that
                // INPUTMODE_FS_UNBAL maps to plain "fs", not "fs_unbal".
                switch (InputMode)
                {
                    case Responses.TeensyCommon.Enums.InputModeParameterType.INPUTMODE_FS_USB:
                        return new List<string> { "fs_usb" };
                    case Responses.TeensyCommon.Enums.InputModeParameterType.INPUTMODE_FS_UNBAL:
                        return new List<string> { "fs" };
                    case Responses.TeensyCommon.Enums.InputModeParameterType.INPUTMODE_USB:
                        return new List<string> { "usb" };
                    case Responses.TeensyCommon.Enums.InputModeParameterType.INPUTMODE_SINE:
                        return new List<string> { "sine" };
                    case Responses.TeensyCommon.Enums.InputModeParameterType.INPUTMODE_MUTE:
                        return new List<string> { "mute" };
                    case Responses.TeensyCommon.Enums.InputModeParameterType.INPUTMODE_SD:
                        return new List<string> { "sd" };
                    case Responses.TeensyCommon.Enums.InputModeParameterType.INPUTMODE_FS_SD:
                        return new List<string> { "fs_sd" };
                    case Responses.TeensyCommon.Enums.InputModeParameterType.INPUTMODE_FS_BAL:
                        return new List<string> { "fs_bal" };
                    case Responses.TeensyCommon.Enums.InputModeParameterType.INPUTMODE_STREAMING:
                        return new List<string> { "streaming" };
                }

                throw new System.ArgumentOutOfRangeException("Unknown inputMode: " + InputMode.ToString());
            }
        }

        /// <summary>
        /// Static because a constructor initializer cannot touch instance members, and this is
        /// called from the base(...) initializer.
        /// </summary>
        private static string getCommandString(Responses.TeensyCommon.Enums.InputModeParameterType inputMode)
        {
            // The trailing space separates the fixed prefix from the mode token that is appended
            // below.
            string baseCommand = "apb inputMode ";

            switch (inputMode)
            {
                case Responses.TeensyCommon.Enums.InputModeParameterType.INPUTMODE_FS_USB:
                    return baseCommand + "fs_usb";
                case Responses.TeensyCommon.Enums.InputModeParameterType.INPUTMODE_FS_UNBAL:
                    return baseCommand + "fs";
                case Responses.TeensyCommon.Enums.InputModeParameterType.INPUTMODE_USB:
                    return baseCommand + "usb";
                case Responses.TeensyCommon.Enums.InputModeParameterType.INPUTMODE_SINE:
                    return baseCommand + "sine";
                case Responses.TeensyCommon.Enums.InputModeParameterType.INPUTMODE_MUTE:
                    return baseCommand + "mute";
                case Responses.TeensyCommon.Enums.InputModeParameterType.INPUTMODE_SD:
                    return baseCommand + "sd";
                case Responses.TeensyCommon.Enums.InputModeParameterType.INPUTMODE_FS_SD:
                    return baseCommand + "fs_sd";
                case Responses.TeensyCommon.Enums.InputModeParameterType.INPUTMODE_FS_BAL:
                    return baseCommand + "fs_bal";
                case Responses.TeensyCommon.Enums.InputModeParameterType.INPUTMODE_STREAMING:
                    return baseCommand + "streaming";
            }

            throw new System.ArgumentOutOfRangeException("Unknown inputMode: " + inputMode.ToString());
        }

        protected override IDeviceMessage ParseResponse(string responseMessage)
        {
            return new NullResponse(responseMessage);
        }
    }
}
